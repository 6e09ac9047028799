// The pieces both round scenes (TutorialScene, GameScene) use: the tile prefab and its effects, the
// board with its controller, input and arrows, the score controller with its panels, and the toasts.
// Also the small helpers the scene builders share (Ui) and the host-side components that make cloned
// buttons, picture-only toasts, progress bars and toggles usable from the commands (TapName,
// SpriteCaption, ProgressCaption, ToggleCaption, ToggleOnTap).
using UnityEngine;
using static Build;

public static class Board
{
    static GameObject _wordTile;
    static GameObject _newTileEffect;
    static GameObject[] _clearEffects;
    static GameObject _arrow;

    /// <summary>A tile: background, letter, points, and the multiplier and attachment badges.</summary>
    public static GameObject WordTilePrefab()
    {
        if (_wordTile != null)
            return _wordTile;
        _wordTile = Prefab("WordTile", typeof(WordTileObject));
        var tile = _wordTile.GetComponent<WordTileObject>();
        tile.AlphabetTextMesh.transform.localPosition = new Vector3(0f, 0f, -0.1f);
        tile.PointsTextMesh.transform.localPosition = new Vector3(70f, -70f, -0.1f);
        tile.MultiplierSprite.transform.localPosition = new Vector3(-70f, 70f, -0.2f);
        tile.AttachmentSprite.transform.localPosition = new Vector3(70f, 70f, -0.2f);
        tile.MultiplierSpriteGO = tile.MultiplierSprite.gameObject;
        tile.AttachmentSpriteGO = tile.AttachmentSprite.gameObject;
        return _wordTile;
    }

    /// <summary>One clearing effect per multiplier, 1 to 5.</summary>
    public static GameObject[] ClearTileEffectPrefabs()
    {
        if (_clearEffects != null && _clearEffects[0] != null)
            return _clearEffects;
        _clearEffects = new GameObject[5];
        for (int i = 0; i < _clearEffects.Length; i++)
            _clearEffects[i] = Prefab("ClearTileEffect" + (i + 1), typeof(ParticleEffectHandler));
        return _clearEffects;
    }

    public static GameObject NewTileEffectPrefab()
    {
        if (_newTileEffect == null)
            _newTileEffect = Prefab("NewTileEffect", typeof(ParticleEffectHandler));
        return _newTileEffect;
    }

    /// <summary>The arrow drawn between two traced tiles.</summary>
    public static GameObject ArrowPrefab()
    {
        if (_arrow == null)
            _arrow = Prefab("Arrow", typeof(tk2dSprite));
        return _arrow;
    }

    /// <summary>
    /// The TileBoard at <paramref name="position"/> (its bottom centre), TileBoardController,
    /// TileboardInputController and ArrowDrawingController, with isTutorial set before their Awake.
    /// The main camera must exist already (the input controller reads it in Awake); outside the
    /// tutorial so must TimeController.
    /// </summary>
    public static TileBoardController Create(Vector3 position, bool isTutorial)
    {
        TileBoard board = Add<TileBoard>(Go("TileBoard"));
        board.transform.position = position;

        GameObject go = Go("TileBoardController", null, false);
        var controller = go.AddComponent<TileBoardController>();
        controller.isTutorial = isTutorial;
        controller.TileBoardInstance = board;
        controller.WordTilePrefab = WordTilePrefab();
        controller.ClearTileEffectPrefabs = ClearTileEffectPrefabs();
        controller.AnimateInNewTileEffectPrefab = NewTileEffectPrefab();
        go.SetActive(true);

        go = Go("TileboardInputController", null, false);
        var input = go.AddComponent<TileboardInputController>();
        input.isTutorial = isTutorial;
        input.BaseConnectingSound = GameResources.Clip("connectTile");
        go.SetActive(true);

        // After the input controller: its Awake subscribes to the input events.
        go = Go("ArrowDrawingController", null, false);
        go.AddComponent<ArrowDrawingController>().ArrowPrefab = ArrowPrefab();
        go.SetActive(true);
        return controller;
    }

    /// <summary>
    /// ScoreController with the score label at <paramref name="scorePosition"/> and the word being
    /// traced, with its points board, at <paramref name="wordPosition"/>.
    /// </summary>
    public static ScoreController CreateScore(Vector3 scorePosition, Vector3 wordPosition)
    {
        GameObject go = Go("ScorePanel", null, false);
        go.transform.position = scorePosition;
        var scorePanel = go.AddComponent<UIScorePanel>();
        scorePanel.labelCurrent = Text(go.transform, "Score", "0");
        scorePanel.soundAdd = GameResources.Clip("scoreAdd");
        go.SetActive(true);

        go = Go("WordChainPanel");
        go.transform.position = wordPosition;
        var wordPanel = go.AddComponent<UIWordChainPanel>();
        wordPanel.WordChain = Text(go.transform, "WordChain", "");
        wordPanel.PointsBoard = Go("PointsBoard", go.transform, false);
        wordPanel.Points = Text(wordPanel.PointsBoard.transform, "Points", "");

        GameObject addition = Prefab("ScoreAddition");
        Text(addition.transform, "ScoreAddition", "");

        go = Go("ScoreController", null, false);
        var score = go.AddComponent<ScoreController>();
        score.ScorePanel = scorePanel;
        score.WordChainPanel = wordPanel;
        score.ScoreAdditionTextMeshPrefab = addition;
        score.ScorePointAudio = GameResources.Clip("scorePoint");
        go.SetActive(true);
        return score;
    }

    /// <summary>ToastController with its toast prefab (one sprite), set before its Awake.</summary>
    public static ToastController CreateToasts()
    {
        GameObject go = Go("ToastController", null, false);
        var toasts = go.AddComponent<ToastController>();
        GameObject toast = Prefab("Toast", typeof(tk2dSprite));
        var caption = toast.AddComponent<SpriteCaption>();
        caption.Sprite = toast.GetComponent<tk2dSprite>();
        caption.Prefix = "toast";
        caption.Caption = Text(toast.transform, "Toast", "");
        toasts.ToastPrefab = toast;
        toasts.SpelliciousAudio = GameResources.Clip("spellicious");
        toasts.SpelltasticAudio = GameResources.Clip("spelltastic");
        toasts.SpellerificAudio = GameResources.Clip("spellerific");
        go.SetActive(true);
        return toasts;
    }
}

/// <summary>Small layout helpers for the scene builders; positions are local to the parent.</summary>
public static class Ui
{
    /// <summary>A plain object at a local position.</summary>
    public static GameObject Node(string name, Transform parent, float x, float y, bool active = true)
    {
        GameObject go = Go(name, parent, active);
        go.transform.localPosition = new Vector3(x, y, 0f);
        return go;
    }

    /// <summary>
    /// An inactive object holding T, so that fields can be set before its Awake; finish it with Done.
    /// </summary>
    public static T Begin<T>(string name, Transform parent, float x = 0f, float y = 0f) where T : Component
    {
        return Node(name, parent, x, y, false).AddComponent<T>();
    }

    /// <summary>Fills the fields still null, then activates the object (Awake runs if its parent is active).</summary>
    public static T Done<T>(T c, bool active = true) where T : Component
    {
        Fill(c);
        c.gameObject.SetActive(active);
        return c;
    }

    public static tk2dUIItem Button(Transform parent, string name, float x, float y)
    {
        tk2dUIItem item = Child<tk2dUIItem>(parent, name);
        item.transform.localPosition = new Vector3(x, y, 0f);
        return item;
    }

    public static tk2dSprite Sprite(Transform parent, string name, string spriteName, float x = 0f, float y = 0f)
    {
        tk2dSprite sprite = Child<tk2dSprite>(parent, name);
        sprite.transform.localPosition = new Vector3(x, y, 0f);
        if (spriteName != null)
            sprite.SetSprite(spriteName);
        return sprite;
    }

    /// <summary>A progress bar with a caption giving its fill (see ProgressCaption).</summary>
    public static tk2dUIProgressBar Progress(Transform parent, string name, string captionName, float x, float y)
    {
        tk2dUIProgressBar bar = Child<tk2dUIProgressBar>(parent, name);
        bar.transform.localPosition = new Vector3(x, y, 0f);
        var caption = bar.gameObject.AddComponent<ProgressCaption>();
        caption.Bar = bar;
        caption.Caption = Text(bar.transform, captionName, "");
        return bar;
    }

    /// <summary>
    /// A toggle button that a tap flips (see ToggleOnTap), with a caption saying how it is set
    /// (see ToggleCaption) at (captionX, 0) from it.
    /// </summary>
    public static tk2dUIToggleButton Toggle(Transform parent, string name, float x, float y, string onText, string offText, float captionX)
    {
        tk2dUIItem item = Button(parent, name, x, y);
        item.gameObject.AddComponent<ToggleOnTap>();
        var toggle = item.gameObject.AddComponent<tk2dUIToggleButton>();
        var caption = item.gameObject.AddComponent<ToggleCaption>();
        caption.Toggle = toggle;
        caption.Caption = Text(item.transform, name + "State", "", captionX, 0f);
        caption.OnText = onText;
        caption.OffText = offText;
        return toggle;
    }

    /// <summary>
    /// A scrollable area whose content's top edge sits at (x, y); rows go under the content at
    /// y = 0, -spacing, ... The area shows <paramref name="visibleLength"/> units of it.
    /// </summary>
    public static tk2dUIScrollableArea Scroll(Transform parent, string name, float x, float y, float visibleLength, out Transform content)
    {
        tk2dUIScrollableArea area = Child<tk2dUIScrollableArea>(parent, name);
        area.transform.localPosition = new Vector3(x, y, 0f);
        area.scrollAxes = tk2dUIScrollableArea.Axes.YAxis;
        content = Node(name + "Content", area.transform, 0f, 0f).transform;
        area.contentContainer = content.gameObject;
        area.VisibleAreaLength = visibleLength;
        return area;
    }

    /// <summary>The renderer the code switches or measures on a sprite or text mesh.</summary>
    public static Renderer Renderer(Component c)
    {
        Renderer r = c.GetComponent<Renderer>();
        if (r == null)
            r = c.gameObject.AddComponent<MeshRenderer>();
        return r;
    }

    /// <summary>A box collider of that size on the object.</summary>
    public static BoxCollider Collider(Component c, Vector3 size)
    {
        BoxCollider box = c.gameObject.AddComponent<BoxCollider>();
        box.size = size;
        return box;
    }

    /// <summary>A button whose object name follows a text of its row (see TapName).</summary>
    public static void NameAfter(tk2dUIItem button, tk2dTextMesh label, string prefix = "", string suffix = "")
    {
        var namer = button.gameObject.AddComponent<TapName>();
        namer.Button = button;
        namer.Label = label;
        namer.Prefix = prefix;
        namer.Suffix = suffix;
    }
}

/// <summary>
/// Host-side only: keeps a button's object name in step with what it shows, so that `tap` can tell
/// apart the buttons the game clones from one template (list rows, the round's power-up buttons).
/// The name is Prefix + the label's text (or the power-up its icon shows) + Suffix.
/// </summary>
public class TapName : MonoBehaviour
{
    public tk2dUIItem Button;
    public tk2dTextMesh Label;
    public tk2dBaseSprite Icon;
    public string Prefix = "";
    public string Suffix = "";

    void LateUpdate()
    {
        string shown = null;
        if (Label != null && Label.text.Length > 0)
            shown = Label.text.Replace("\n", " ");
        else if (Icon != null)
            shown = PowerUpShown(Icon.CurrentSprite.name);
        if (shown != null && Button != null)
            Button.gameObject.name = Prefix + shown + Suffix;
    }

    static string PowerUpShown(string spriteName)
    {
        for (PowerUpsEnum p = PowerUpsEnum.Shuffle; p < PowerUpsEnum.Total; p++)
            if (PowerUpsData.GetIconSpriteName(p) == spriteName)
                return p.ToString();
        return null;
    }
}

/// <summary>
/// Host-side only: a text beside a sprite that the game shows as a picture (the toasts), saying
/// which picture it is (its sprite name without <see cref="Prefix"/>), so that `show` prints it.
/// </summary>
public class SpriteCaption : MonoBehaviour
{
    public tk2dBaseSprite Sprite;
    public tk2dTextMesh Caption;
    public string Prefix = "";

    void LateUpdate()
    {
        string name = Sprite.CurrentSprite.name;
        Caption.text = name.StartsWith(Prefix) ? name.Substring(Prefix.Length) : name;
    }
}

/// <summary>
/// Host-side only: a text under a progress bar showing its fill as a percentage, so that `show`
/// prints it.
/// </summary>
public class ProgressCaption : MonoBehaviour
{
    public tk2dUIProgressBar Bar;
    public tk2dTextMesh Caption;

    void LateUpdate()
    {
        Caption.text = Mathf.RoundToInt(Bar.Value * 100f) + "%";
    }
}

/// <summary>
/// Host-side only: a text beside a toggle button saying which way it is set, so that `show`
/// prints it.
/// </summary>
public class ToggleCaption : MonoBehaviour
{
    public tk2dUIToggleButton Toggle;
    public tk2dTextMesh Caption;
    public string OnText;
    public string OffText;

    void LateUpdate()
    {
        Caption.text = Toggle.IsOn ? OnText : OffText;
    }
}

/// <summary>
/// Host-side only, standing for tk2d's toggle button taking its item's clicks: a tap on the
/// object's tk2dUIItem flips the tk2dUIToggleButton beside it.
/// </summary>
public class ToggleOnTap : MonoBehaviour
{
    void Awake()
    {
        tk2dUIItem item = GetComponent<tk2dUIItem>();
        item.OnClick += Flip;
    }

    void Flip()
    {
        tk2dUIToggleButton toggle = GetComponent<tk2dUIToggleButton>();
        toggle.IsOn = !toggle.IsOn;
    }
}
