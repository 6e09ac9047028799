// `run <name>` for the demo scripts that came with the libraries and for the components that only a scene
// holds: each entry builds what the script's fields point at, adds it, lets its Start end, then does what
// its buttons (or its callers) would, printing what the script changes. Logs go to standard error.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Obfuscator.Demo;
using RenleRa.Json.Examples;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public static class Demos
{
    /// <summary>
    /// Keys are the names `run` accepts, matched case-sensitively. Has checks a name against them
    /// and Run indexes with it, so Run throws KeyNotFoundException for a name that is not here
    /// unless the caller asked Has first.
    /// </summary>
    static readonly Dictionary<string, Action<TextWriter>> Table = new Dictionary<string, Action<TextWriter>>
    {
        { "tk2dUIBaseDemoController", BaseDemo },
        { "tk2dUIDemo2Controller", Demo2 },
        { "tk2dUIDemo3Controller", Demo3 },
        { "changefont", ChangeFont },
        { "DemoGui", Gui },
        { "DemoMonoBehaviour", CoroutineDemo },
        { "DemoNetworkBehaviour", NetworkDemo },
        { "JNPolymorphismSample", JsonSample },
        { "DoNotDestroyOnLoad", KeptOnLoad },
        { "BountyRotateFlare", Flares },
        { "BountyClearedPanel", ClearedPanel },
        { "DailyRewardItem", RewardItem },
    };

    /// <summary>
    /// Holds the exceptions of engines that Fresh has already reset during the current Run. Fresh
    /// adds EngineHost.Exceptions.Count here before each reset, so entries that call Fresh once per
    /// case (Gui, NetworkDemo) still report the throws of their earlier cases.
    /// </summary>
    static int _earlierErrors;

    public static bool Has(string name)
    {
        return Table.ContainsKey(name);
    }

    /// <summary>Runs the entry in a fresh engine; 1 when a callback threw.</summary>
    public static int Run(string name, TextWriter output)
    {
        // Fresh runs before the counter is zeroed. Fresh adds whatever the previous engine
        // recorded, and the next line discards it, so only this entry's exceptions are counted.
        Fresh();
        _earlierErrors = 0;
        Table[name](output);
        // The total adds the counts saved by each Fresh to the current engine's count. Any nonzero
        // total is reported in the summary line and makes Run return 1.
        int errors = _earlierErrors + EngineHost.Exceptions.Count;
        output.WriteLine(name + " done" + (errors > 0 ? ", " + errors + " exception(s)" : ""));
        Host.Quit();
        return errors > 0 ? 1 : 0;
    }

    #region entries

    // tk2d's first UI demo shows a window with Bounce and hides it with ZoomOffScreen from its buttons.
    static void BaseDemo(TextWriter o)
    {
        var demo = Add<tk2dUIBaseDemoController>();
        // The window's parent is moved and turned, so its rest pose differs in world and local terms.
        demo.transform.position = new Vector3(1f, 0f, 0f);
        demo.transform.eulerAngles = new Vector3(0f, 0f, 90f);
        Transform window = Build.Go("Window", demo.transform).transform;
        // Setting the world position under that parent leaves a local position of (1.5, -2, 0).
        // The offset from the parent is (2, 1.5), turned back by 90 degrees. Pose prints local
        // values, so the first line shows this.
        window.position = new Vector3(3f, 1.5f, 0f);
        o.WriteLine(Pose(window));
        o.WriteLine("Bounce(Window)");
        // Call finds Bounce by name, public or not, and passes the window as its only argument.
        Call(demo, "Bounce", window);
        o.WriteLine(Pose(window));
        // Sampling after 0.1 s and again at 0.5 s in total shows the pose at two points while
        // Bounce runs.
        EngineHost.Run(0.1f);
        o.WriteLine("after 0.1 s: " + Pose(window));
        EngineHost.Run(0.4f);
        o.WriteLine("after 0.5 s: " + Pose(window));
        o.WriteLine("ZoomOffScreen(Window)");
        Call(demo, "ZoomOffScreen", window);
        EngineHost.Run(0.5f);
        o.WriteLine("after 0.5 s: " + Pose(window));
    }

    static void Demo2(TextWriter o)
    {
        // The tk2dCamera is added before the controller, so it is already in the scene when the
        // controller's Awake and Start run.
        Build.Go("tk2dCamera").AddComponent<tk2dCamera>();
        var demo = Add<tk2dUIDemo2Controller>();
        // The button starts the CycleSize coroutine by name, so each tap begins a new run of it.
        tk2dUIItem button = Button(demo.transform, "CycleSizeButton", () => demo.StartCoroutine("CycleSize"));
        UntilStarted(demo);
        o.WriteLine(Bounds(demo.SizeLayout));
        // Each of the six taps is followed by half a second, and the layout is printed after every
        // one.
        for (int i = 0; i < 6; i++)
        {
            Tap(o, button);
            EngineHost.Run(0.5f);
            o.WriteLine(Bounds(demo.SizeLayout));
        }
        // The two taps are one frame apart. The second CycleSize starts after the first has run
        // for only one step, so the last line shows the layout after overlapping runs.
        Tap(o, button);
        EngineHost.Step();
        Tap(o, button);
        EngineHost.Run(0.5f);
        o.WriteLine(Bounds(demo.SizeLayout));
    }

    static void Demo3(TextWriter o)
    {
        // CustomMessage is placed at (0, 1, 0) through Add's callback, before the controller's
        // Awake sees it.
        var demo = Add<tk2dUIDemo3Controller>(d => d.CustomMessage.localPosition = new Vector3(0f, 1f, 0f));
        tk2dUIItem popup = Button(demo.transform, "PopupButton", () => demo.StartCoroutine("PopupArYouSure"));
        tk2dUIItem close = Button(demo.transform, "CloseButton", () => demo.StartCoroutine("ClosePopupWithCustomMessage"));
        // The toggle is not tapped directly. A tk2dUIItem on the same object flips IsOn on click,
        // and OnToggle passes the change on to ToggleCase.
        tk2dUIToggleButton toggle = Build.Child<tk2dUIToggleButton>(demo.transform, "CaseToggle");
        toggle.OnToggle += demo.ToggleCase;
        tk2dUIItem toggleItem = Build.Add<tk2dUIItem>(toggle.gameObject);
        toggleItem.OnClick += () => toggle.IsOn = !toggle.IsOn;

        // The poses are printed one frame in and after 1 s, both before Start has ended, and again
        // 1.1 s after it ends.
        EngineHost.Step();
        o.WriteLine(Pose(demo.instructions));
        o.WriteLine(Pose(demo.CustomMessage));
        EngineHost.Run(1f);
        o.WriteLine("after 1 s: " + Pose(demo.instructions));
        UntilStarted(demo);
        EngineHost.Run(1.1f);
        o.WriteLine("Start ended; 1.1 s later: " + Pose(demo.instructions));

        Tap(o, popup);
        EngineHost.Step();
        o.WriteLine(Pose(demo.CustomMessage));
        EngineHost.Run(0.5f);
        o.WriteLine("after 0.5 s: " + Pose(demo.CustomMessage));
        EngineHost.Run(0.6f);
        o.WriteLine("after 1.1 s: " + Pose(demo.AreYouSurePopup));
        Tap(o, close);
        EngineHost.Run(0.5f);
        o.WriteLine("after 0.5 s: " + Pose(demo.CustomMessage));

        // Two taps flip IsOn twice, so the second line shows it back at its value from before the
        // first tap.
        for (int i = 0; i < 2; i++)
        {
            Tap(o, toggleItem);
            EngineHost.Run(0.6f);
            o.WriteLine("after 0.6 s: IsOn " + toggle.IsOn + ", " + Pose(toggle.transform));
        }
    }

    static void ChangeFont(TextWriter o)
    {
        // The four meshes cover these cases: OldFont at scale one, OldFont at (2, 2, 1),
        // OtherFont, and OldFont on an object deactivated below. The before and after lines show
        // which of them the component changes.
        var oldFont = new tk2dFontData { name = "OldFont" };
        var newFont = new tk2dFontData { name = "NewFont" };
        var otherFont = new tk2dFontData { name = "OtherFont" };
        GameObject texts = Build.Go("Texts");
        var meshes = new List<tk2dTextMesh>
        {
            Mesh(texts.transform, "Title", oldFont, Vector3.one),
            Mesh(texts.transform, "Score", oldFont, new Vector3(2f, 2f, 1f)),
            Mesh(texts.transform, "Label", otherFont, Vector3.one),
            Mesh(texts.transform, "Hidden", oldFont, Vector3.one),
        };
        meshes[3].gameObject.SetActive(false);
        foreach (tk2dTextMesh m in meshes)
            o.WriteLine(MeshLine(m));
        // The fonts are set in Add's callback, so they are in place before Awake. The after lines
        // are printed once Start has ended.
        UntilStarted(Add<changefont>(c =>
        {
            c.OldFont = oldFont;
            c.NewFont = newFont;
        }));
        o.WriteLine("after Start:");
        foreach (tk2dTextMesh m in meshes)
            o.WriteLine(MeshLine(m));
    }

    // The demo scene's buttons call these handlers; each runs in a fresh scene.
    static void Gui(TextWriter o)
    {
        var handlers = new List<KeyValuePair<string, Action<DemoGui>>>
        {
            new KeyValuePair<string, Action<DemoGui>>("GameStart_OnClick", g => g.GameStart_OnClick()),
            new KeyValuePair<string, Action<DemoGui>>("GameStart_WithoutAttribute_OnClick", g => g.GameStart_WithoutAttribute_OnClick()),
            new KeyValuePair<string, Action<DemoGui>>("EndGame_OnClick", g => g.EndGame_OnClick()),
            new KeyValuePair<string, Action<DemoGui>>("EndGame_WithoutAttribute_OnClick", g => g.EndGame_WithoutAttribute_OnClick()),
        };
        // Each handler gets its own fresh engine, so what one handler loads or quits does not
        // carry into the next.
        foreach (KeyValuePair<string, Action<DemoGui>> handler in handlers)
        {
            Fresh();
            // The game scene is registered with an empty builder before the handler runs, so
            // loading that name finds a scene.
            EngineHost.RegisterScene("Demo_Gui_GameScene", () => { });
            DemoGui gui = Add<DemoGui>();
            handler.Value(gui);
            // One step lets any load or quit the handler requested take effect before the scene
            // name and QuitRequested are read.
            EngineHost.Step();
            o.WriteLine(handler.Key + ": scene '" + Host.SceneName() + "', quit requested " + EngineHost.QuitRequested);
        }
    }

    static void CoroutineDemo(TextWriter o)
    {
        var demo = Add<DemoMonoBehaviour>();
        // Add has activated the object, so Awake has run but Start has not yet.
        o.WriteLine("after Awake: " + Running(demo));
        EngineHost.Step();
        o.WriteLine("after 1 frame: " + Running(demo));
        EngineHost.Run(60f);
        o.WriteLine("after 60 s: " + Running(demo));
    }

    // Awake calls the command (the stand-in logs what it sends); then the handler the class registers for
    // the command receives it, as a server does.
    static void NetworkDemo(TextWriter o)
    {
        // Each row is (client, server): neither, client only, server only, then both.
        bool[,] roles = { { false, false }, { true, false }, { false, true }, { true, true } };
        for (int i = 0; i < 4; i++)
        {
            // The static flags are set on a fresh engine before Add, so the component's Awake sees
            // this row's combination.
            Fresh();
            NetworkClient.active = roles[i, 0];
            NetworkServer.active = roles[i, 1];
            o.WriteLine("client " + NetworkClient.active + ", server " + NetworkServer.active + ": Awake");
            var demo = Add<DemoNetworkBehaviour>();
            o.WriteLine("  InvokeCmdNetworkMethod");
            // The static non-public method is reached by reflection. The component is its first
            // argument and a new NetworkReader the second.
            typeof(DemoNetworkBehaviour).GetMethod("InvokeCmdNetworkMethod", BindingFlags.Static | BindingFlags.NonPublic)
                .Invoke(null, new object[] { demo, new NetworkReader() });
        }
    }

    static void JsonSample(TextWriter o)
    {
        o.WriteLine("Sample(): 3 base, 2 subclass and 3 base models through JSON; each logs its value");
        new JNPolymorphismSample().Sample();
    }

    static void KeptOnLoad(TextWriter o)
    {
        var keeper = Add<DoNotDestroyOnLoad>();
        GameObject other = Build.Go("Other");
        EngineHost.RegisterScene("NextScene", () => { });
        SceneManager.LoadScene("NextScene");
        EngineHost.Step();
        // These != null tests use UnityEngine.Object's equality, which treats a destroyed object
        // as null, so they tell kept objects from destroyed ones.
        o.WriteLine("scene '" + Host.SceneName() + "': DoNotDestroyOnLoad " + (keeper != null ? "kept" : "destroyed")
            + ", Other " + (other != null ? "kept" : "destroyed"));
    }

    static void Flares(TextWriter o)
    {
        var spin = Add<BountyRotateFlare>(f =>
        {
            // The flares are created under the component in Add's callback, so the array is filled
            // before Awake.
            f.flares = new Transform[3];
            for (int i = 0; i < 3; i++)
                f.flares[i] = Build.Go("Flare" + i, f.transform).transform;
        });
        UntilStarted(spin);
        var start = new float[3];
        for (int i = 0; i < 3; i++)
        {
            // The starting angles are read after Start ends, so any angle Start sets becomes the
            // origin.
            start[i] = spin.flares[i].localEulerAngles.z;
            o.WriteLine(spin.flares[i].name + " starts at " + F(start[i]));
        }
        float total = 0f;
        foreach (float seconds in new[] { 2f, 2f, 4f, 4f })
        {
            EngineHost.Run(seconds);
            total += seconds;
            string line = total + " s later, turned by";
            for (int i = 0; i < 3; i++)
                line += " " + Math.Round(spin.flares[i].localEulerAngles.z - start[i] + 360f) % 360;
            o.WriteLine(line);
        }
    }

    static void ClearedPanel(TextWriter o)
    {
        var panel = Add<BountyClearedPanel>();
        o.WriteLine(PanelLine(panel));
        panel.AnimateIn();
        EngineHost.Run(1f);
        o.WriteLine("AnimateIn, 1 s later: " + PanelLine(panel));
        panel.AnimateOut();
        EngineHost.Run(1f);
        o.WriteLine("AnimateOut, 1 s later: " + PanelLine(panel));
    }

    static void RewardItem(TextWriter o)
    {
        var item = Add<DailyRewardItem>();
        item.SetDay("Day 3");
        item.SetIcon("currency");
        o.WriteLine("SetDay(\"Day 3\"), SetIcon(\"currency\"): dayTextMesh '" + item.dayTextMesh.text + "', rewardIcon " + item.rewardIcon.CurrentSprite.name);
    }

    #endregion

    #region helpers

    /// <summary>A fresh engine with the game's resources and a main camera, as Host.Run starts.</summary>
    static void Fresh()
    {
        // The count is saved before EngineHost.Reset starts a new engine. Run adds the last
        // engine's count itself.
        _earlierErrors += EngineHost.Exceptions.Count;
        EngineHost.Reset();
        // Every entry begins with the game's registered resources and a main camera.
        GameResources.Register();
        Build.MainCamera();
    }

    /// <summary>T on a new object; its component fields filled and <paramref name="set"/> applied before Awake.</summary>
    static T Add<T>(Action<T> set = null) where T : Component
    {
        // The object is created inactive, so Awake waits for the SetActive below. Fill and the
        // callback therefore run first, and Awake sees their values.
        GameObject go = Build.Go(typeof(T).Name, null, false);
        T c = go.AddComponent<T>();
        Build.Fill(c);
        if (set != null)
            set(c);
        // Awake runs here. Start is left to the engine's steps, which is why entries step or call
        // UntilStarted before reading what Start sets.
        go.SetActive(true);
        return c;
    }

    static void UntilStarted(MonoBehaviour c)
    {
        // Steps until EngineHost reports that c's Start has finished, for at most 60 s of engine
        // time.
        EngineHost.RunUntil(() => EngineHost.StartFinished(c), 60f);
    }

    static void Call(object target, string method, params object[] args)
    {
        target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);
    }

    static tk2dUIItem Button(Transform parent, string name, Action onClick)
    {
        tk2dUIItem item = Build.Child<tk2dUIItem>(parent, name);
        item.OnClick += onClick;
        return item;
    }

    static void Tap(TextWriter o, tk2dUIItem item)
    {
        o.WriteLine("tap " + item.name);
        item.SimulateTap();
    }

    static tk2dTextMesh Mesh(Transform parent, string name, tk2dFontData font, Vector3 scale)
    {
        tk2dTextMesh mesh = Build.Text(parent, name, name);
        mesh.font = font;
        mesh.scale = scale;
        return mesh;
    }

    static string MeshLine(tk2dTextMesh m)
    {
        return "  " + m.name + ": font " + m.font.name + ", scale " + V(m.scale);
    }

    static string Pose(Transform t)
    {
        // The values are local and activeSelf is the object's own flag, so a pose does not depend
        // on the parent's transform or active state.
        return t.name + ": " + (t.gameObject.activeSelf ? "active" : "inactive") + ", position " + V(t.localPosition)
            + ", scale " + V(t.localScale) + ", angles " + V(t.localEulerAngles);
    }

    static string Bounds(tk2dUILayout layout)
    {
        return "layout " + V(layout.GetMinBounds()) + " to " + V(layout.GetMaxBounds());
    }

    static string PanelLine(BountyClearedPanel panel)
    {
        return "IsShowing " + panel.IsShowing + ", position " + V(panel.transform.localPosition);
    }

    static string Running(MonoBehaviour b)
    {
        return EngineHost.RunningCoroutines(b) + " coroutines running";
    }

    static string V(Vector3 v)
    {
        return "(" + F(v.x) + ", " + F(v.y) + ", " + F(v.z) + ")";
    }

    static string F(float f)
    {
        // Rounds to two decimals and formats with the invariant culture. "0.##" drops trailing
        // zeros, so 1.5 prints "1.5" and 2 prints "2". A small negative value such as -0.001
        // rounds to negative zero and would print "-0", which is replaced with "0".
        string s = Math.Round(f, 2).ToString("0.##", CultureInfo.InvariantCulture);
        return s == "-0" ? "0" : s;
    }

    #endregion
}
