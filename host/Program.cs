// The start. Registers the scene builders and the Resources, loads PreloadScene and steps frames,
// then runs typed commands from standard input (see Help). `run <Component>` instead runs one
// component in an empty scene until its Start coroutine ends (editor tools, demo scripts).
// Tests drive the same code through Start, Execute, Show and Quit.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

/// <summary>
/// Host drives the engine from outside. Each input command is applied and then given game time
/// through EngineHost before the next one is read. Apart from SettleSeconds, this class keeps no
/// state: the scenes and EngineHost hold it all.
/// </summary>
public static class Host
{
    /// <summary>Game time that passes after each command so its effects settle.</summary>
    public static float SettleSeconds = 2f;

    /// <summary>Frames the finger rests on each cell of a drag.</summary>
    const int FramesPerCell = 3;

    /// <summary>
    /// Printed for any unknown verb. Execute also accepts exit as a synonym for quit.
    /// </summary>
    const string Help = "commands: show | tap <name> | drag x,y x,y ... | key <KeyCode> | type <name> <text> | scroll <name> <value> | wait <seconds> | pause | resume | replay | quit";

    /// <summary>
    /// The return value is the process exit code: 2 for unrecognised arguments, Run's result in run
    /// mode, otherwise 0 once input ends or a command stops the loop.
    /// </summary>
    public static int Main(string[] args)
    {
        // Only the second argument is read, so "run Foo extra" runs Foo and ignores the rest.
        if (args.Length >= 2 && args[0] == "run")
            return Run(args[1], Console.Out);
        if (args.Length > 0)
        {
            // A lone "run", or any other argument list, ends up here.
            Console.Error.WriteLine("usage: Host [run <ComponentTypeName>]");
            return 2;
        }
        Start();
        string line;
        while ((line = Console.In.ReadLine()) != null)
        {
            // When input is piped, each non-blank command is echoed after "> ", so a transcript
            // shows the command above its output.
            if (Console.IsInputRedirected && line.Trim().Length > 0)
                Console.Out.WriteLine("> " + line.Trim());
            // Execute gives false on quit or exit, or when the game asked to quit while settling.
            // The loop then ends and Quit runs, just as it does at end of input.
            if (!Execute(line, Console.Out))
                break;
        }
        Quit();
        return 0;
    }

    /// <summary>
    /// Called after each EngineHost.Reset in Start and Run, so that SceneManager.LoadScene can find
    /// the four scenes by name.
    /// </summary>
    public static void RegisterScenes()
    {
        EngineHost.RegisterScene("PreloadScene", PreloadScene.Build);
        EngineHost.RegisterScene("TutorialScene", TutorialScene.Build);
        EngineHost.RegisterScene("MainMenuScene", MainMenuScene.Build);
        EngineHost.RegisterScene("GameScene", GameScene.Build);
    }

    /// <summary>A fresh engine with every scene and resource registered; loads PreloadScene and runs until it has handed on.</summary>
    public static void Start()
    {
        // SQLite files held by whatever is still live are closed before the engine is reset, as if
        // the previous process had ended.
        Close(GameFiles(Live()));
        EngineHost.Reset();
        RegisterScenes();
        GameResources.Register();
        // The score server's stand-in answers under the game's address, in the game's own encryption.
        HttpStandIn.ScoreServerUrl = GameGlobals.ServerUrl;
        HttpStandIn.Encrypt = SolvaraAES.Instance.Encrypt;
        HttpStandIn.Decrypt = SolvaraAES.Instance.Decrypt;
        SceneManager.LoadScene("PreloadScene");
        EngineHost.Step();
        // Frames run until PreloadSceneManager has moved to another scene, with 120 passed as
        // RunUntil's limit. SettleSeconds more then let that scene finish its start-up.
        EngineHost.RunUntil(() => SceneName() != "PreloadScene", 120f);
        EngineHost.Run(SettleSeconds);
    }

    /// <summary>Runs one command line; false when the program should end.</summary>
    public static bool Execute(string command, TextWriter output)
    {
        // Blank lines, lines starting with #, show, quit and unknown verbs all return without
        // advancing time. Every other verb falls through to the settle run at the end.
        string line = command.Trim();
        if (line.Length == 0 || line.StartsWith("#"))
            return true;
        int space = line.IndexOf(' ');
        // Only the verb is lower-cased; rest keeps its case because object names and typed text
        // use it. For example, "TAP PlayBtn" gives verb "tap" and rest "PlayBtn".
        string verb = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
        string rest = space < 0 ? "" : line.Substring(space + 1).Trim();
        try
        {
            switch (verb)
            {
                case "quit":
                case "exit":
                    return false;
                case "show":
                    Show(output);
                    return true;
                case "wait":
                    // wait runs exactly the given seconds with no extra SettleSeconds, and reports
                    // a quit the game asked for during them.
                    EngineHost.Run(ParseFloat(rest));
                    return !EngineHost.QuitRequested;
                case "tap":
                    Tap(rest, output);
                    break;
                case "drag":
                    Drag(rest, output);
                    break;
                case "key":
                    // Key names are parsed ignoring case, so "key escape" works. An unknown name
                    // throws inside Enum.Parse and is reported by the catch below.
                    EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest, true));
                    break;
                case "type":
                    TypeText(rest, output);
                    break;
                case "scroll":
                    Scroll(rest, output);
                    break;
                case "pause":
                case "resume":
                    // The app goes to the background or comes back; in the background only real time passes.
                    EngineHost.ApplicationPause(verb == "pause");
                    break;
                case "replay":
                    // The last round played (ReplayRecorder saves it) is played back in a new GameScene.
                    string saved = PreviewLabs.PlayerPrefs.GetString(GameGlobals.SaveGameKey);
                    // When the stored value is null, only a message is printed and no scene is
                    // loaded, but the settle time below still runs.
                    if (saved == null)
                        output.WriteLine("no saved round");
                    else
                    {
                        // The static field is set before LoadScene, so the replay is already in
                        // place when the new GameScene is built.
                        ReplayController.ReplayToLoad = Newtonsoft.Json.JsonConvert.DeserializeObject<Replay>(saved, Replay.JsonSettings);
                        SceneManager.LoadScene("GameScene");
                    }
                    break;
                default:
                    // Unknown verbs print the usage line and return without advancing time.
                    output.WriteLine(Help);
                    return true;
            }
        }
        catch (Exception e)
        {
            // Build's AddComponent and Quit call through reflection, which wraps errors in
            // TargetInvocationException. Unwrapping reports the real exception type and message.
            if (e is TargetInvocationException && e.InnerException != null)
                e = e.InnerException;
            // An error does not end the program: the settle run below still happens and the loop
            // reads the next command.
            output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
        }
        // Every input command ends with SettleSeconds of game time (2 by default), so animations
        // and scene loads started by it finish before the next command.
        EngineHost.Run(SettleSeconds);
        return !EngineHost.QuitRequested;
    }

    /// <summary>Ends the run as the engine does on quit: OnApplicationQuit, then every object is destroyed (services save their data).</summary>
    public static void Quit()
    {
        // The live set and the open files are gathered before anything is destroyed, while the
        // behaviours that hold the connections still exist.
        HashSet<GameObject> live = Live();
        List<SQLite.SQLiteConnection> files = GameFiles(live);
        // Find includes inactive objects, so OnApplicationQuit is called on them too. FindMethod
        // also finds private methods and looks through base classes.
        foreach (MonoBehaviour b in Find<MonoBehaviour>(live))
        {
            MethodInfo m = FindMethod(b.GetType(), "OnApplicationQuit");
            if (m != null)
                m.Invoke(b, null);
        }
        // The scene goes first, then the services kept across loads, which the scene's teardown still reads.
        foreach (bool kept in new[] { false, true })
        {
            // Only root objects are destroyed; their children go with them. The Step after each
            // pass lets the destruction happen before the next group.
            foreach (GameObject go in live)
                if (go != null && go.transform.parent == null && EngineHost.KeptOnLoad(go) == kept)
                    Object.Destroy(go);
            EngineHost.Step();
        }
        // Files are closed last, so OnDestroy handlers can still write through them.
        Close(files);
    }

    /// <summary>The SQLite files the game's behaviours hold open.</summary>
    static List<SQLite.SQLiteConnection> GameFiles(HashSet<GameObject> objects)
    {
        var files = new List<SQLite.SQLiteConnection>();
        // GetFields without DeclaredOnly still skips private fields of base classes. A connection
        // held by two behaviours is added to the list twice.
        foreach (MonoBehaviour b in Find<MonoBehaviour>(objects))
            foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == typeof(SQLite.SQLiteConnection) && f.GetValue(b) != null)
                    files.Add((SQLite.SQLiteConnection)f.GetValue(b));
        return files;
    }

    /// <summary>The process would end here: what the game left open is closed (uncommitted work is lost, as when the app is killed).</summary>
    static void Close(List<SQLite.SQLiteConnection> files)
    {
        foreach (SQLite.SQLiteConnection file in files)
            file.Close();
    }

    /// <summary>Runs one component in an empty scene until its Start coroutine has ended; 1 when it threw.</summary>
    public static int Run(string typeName, TextWriter output)
    {
        // A name that has a demo builder is handled by Demos and never looked up as a component.
        if (Demos.Has(typeName)) return Demos.Run(typeName, output); // a scene built with what its fields need
        Type type = FindComponentType(typeName);
        if (type == null)
        {
            output.WriteLine("no component named " + typeName);
            return 1;
        }
        EngineHost.Reset();
        RegisterScenes();
        GameResources.Register();
        Build.MainCamera();
        // Build.Add fills null component fields with child objects before Awake, so the tool finds
        // the objects it references.
        var component = (MonoBehaviour)Build.Add(Build.Go(type.Name), type);
        int frames = 0;
        // Stops when the component is destroyed, its Start coroutine has ended, or the game asks
        // to quit. There is no frame limit.
        while (component != null && !EngineHost.StartFinished(component) && !EngineHost.QuitRequested)
        {
            EngineHost.Step();
            // The tools wait on their own threads; let them run.
            if (++frames % 100 == 0)
                Thread.Sleep(1);
        }
        int errors = EngineHost.Exceptions.Count;
        // Game time is frames × FrameTime, printed with at most one decimal. For example, 250
        // frames at 0.02 s print "5".
        output.WriteLine(type.Name + " finished after " + (frames * EngineHost.FrameTime).ToString("0.#", CultureInfo.InvariantCulture) + " s of game time"
            + (errors > 0 ? ", " + errors + " exception(s)" : ""));
        Quit();
        // The exit code is 1 whenever EngineHost recorded any exception, even if Start ran to its
        // end.
        return errors > 0 ? 1 : 0;
    }

    #region show

    /// <summary>
    /// The scene, the open panels, the visible texts (top to bottom; an open panel's own under it),
    /// the buttons, and where there is a board: the letter grid with multipliers, the score and the
    /// time left.
    /// </summary>
    public static void Show(TextWriter output)
    {
        // show only reads state; no frames are stepped.
        HashSet<GameObject> live = Live();
        Camera cam = Camera.main;
        var report = new StringBuilder();
        report.AppendLine("scene: " + SceneName());

        // Open floating panels by their object; their texts are listed under them.
        var panels = new Dictionary<GameObject, string>();
        foreach (MonoBehaviour b in Find<MonoBehaviour>(live))
        {
            // Only types derived from a generic SolvaraMonoSingletonFloatingPanel that have an
            // IsShowing property count. They are keyed by object so that their texts can be
            // grouped below.
            PropertyInfo showing = IsFloatingPanel(b.GetType()) ? b.GetType().GetProperty("IsShowing") : null;
            if (showing != null && (bool)showing.GetValue(b))
                panels[b.gameObject] = b.GetType().Name;
        }
        if (panels.Count > 0)
            report.AppendLine("panels: " + string.Join(", ", panels.Values));

        TileBoardController boardController = TileBoardController.Reference;
        TileBoard board = boardController != null ? boardController.TileBoardInstance : null;

        var texts = new List<tk2dTextMesh>();
        // A text is kept if it is active, non-empty, visible (alpha above 0.01 and any renderer
        // enabled) and on screen. When a board exists, texts inside a tile are dropped because the
        // grid below reports the tiles.
        foreach (tk2dTextMesh t in Find<tk2dTextMesh>(live))
            if (t.gameObject.activeInHierarchy && !string.IsNullOrEmpty(t.text) && t.color.a > 0.01f
                && (t.GetComponent<Renderer>() == null || t.GetComponent<Renderer>().enabled)
                && OnScreen(cam, t.transform) && (board == null || !InTile(t.transform)))
                texts.Add(t);
        // Sorted top to bottom, then left to right. Rounding y lets texts less than half a pixel
        // apart share a row.
        texts.Sort((a, b) => CompareScreen(cam, a.transform, b.transform));
        var groups = new List<string> { "texts" };
        var lines = new Dictionary<string, StringBuilder> { { "texts", new StringBuilder() } };
        foreach (tk2dTextMesh t in texts)
        {
            string group = "texts";
            // The nearest panel ancestor decides the group. Groups appear in the order their first
            // text comes, after the plain "texts" group, whose header is printed even when empty.
            for (Transform p = t.transform; p != null; p = p.parent)
                if (panels.TryGetValue(p.gameObject, out string panel))
                {
                    group = "in " + panel;
                    break;
                }
            if (!lines.ContainsKey(group))
            {
                groups.Add(group);
                lines[group] = new StringBuilder();
            }
            lines[group].AppendLine("  " + t.gameObject.name + ": " + t.text.Replace("\n", " / "));
        }
        foreach (string group in groups)
            report.Append(group + ":" + Environment.NewLine + lines[group]);

        var buttons = new List<string>();
        // Each name is listed once, even when clones share it; tap then reaches only the first
        // active match.
        foreach (tk2dUIItem item in Find<tk2dUIItem>(live))
            if (item.gameObject.activeInHierarchy && OnScreen(cam, item.transform) && !buttons.Contains(item.gameObject.name))
                buttons.Add(item.gameObject.name);
        if (buttons.Count > 0)
            report.AppendLine("buttons: " + string.Join(", ", buttons));

        if (board != null)
        {
            report.AppendLine("board (x,y from the bottom left):");
            // Rows run from the top row down to 0, so the grid reads as it looks on screen, with y
            // counted from the bottom.
            for (int y = TileBoard.BOARD_NUM_TILE_HEIGHT - 1; y >= 0; y--)
            {
                report.Append("  " + y + " |");
                for (int x = 0; x < TileBoard.BOARD_NUM_TILE_WIDTH; x++)
                {
                    WordTileObject tile = board.GetTile(x, y);
                    if (tile == null)
                        report.Append(" .  ");
                    else
                        report.Append(" " + tile.DisplayAlphabet + (tile.Multiplier > 1 ? "x" + tile.Multiplier : "  "));
                }
                report.AppendLine();
            }
            report.Append("     ");
            for (int x = 0; x < TileBoard.BOARD_NUM_TILE_WIDTH; x++)
                report.Append(" " + x + "  ");
            report.AppendLine();
        }
        var status = new List<string>();
        if (ScoreController.Reference != null)
            status.Add("score: " + ScoreController.TotalScore);
        if (TimeController.Reference != null)
            status.Add("time left: " + Math.Max(0f, TimeController.Reference.GameTimeLeftUnChecked).ToString("0.0", CultureInfo.InvariantCulture) + " s");
        if (status.Count > 0)
            report.AppendLine(string.Join("   ", status));
        output.Write(report.ToString());
    }

    static bool IsFloatingPanel(Type t)
    {
        for (; t != null; t = t.BaseType)
            if (t.IsGenericType && t.GetGenericTypeDefinition().Name.StartsWith("SolvaraMonoSingletonFloatingPanel"))
                return true;
        return false;
    }

    static bool InTile(Transform t)
    {
        for (; t != null; t = t.parent)
            if (t.gameObject.GetComponent<WordTileObject>() != null)
                return true;
        return false;
    }

    static bool OnScreen(Camera cam, Transform t)
    {
        // With no camera, everything counts as on screen and CompareScreen treats every pair as
        // equal.
        if (cam == null)
            return true;
        Vector3 s = cam.WorldToScreenPoint(t.position);
        return s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height;
    }

    static int CompareScreen(Camera cam, Transform a, Transform b)
    {
        if (cam == null)
            return 0;
        Vector3 sa = cam.WorldToScreenPoint(a.position);
        Vector3 sb = cam.WorldToScreenPoint(b.position);
        // sb is compared with sa, so the higher text (larger screen y) sorts first.
        int byY = Math.Round(sb.y).CompareTo(Math.Round(sa.y));
        return byY != 0 ? byY : sa.x.CompareTo(sb.x);
    }

    #endregion

    #region input

    static void Tap(string name, TextWriter output)
    {
        tk2dUIItem item = FindNamed<tk2dUIItem>(name);
        if (item == null)
            output.WriteLine("no active button named " + name);
        else
            item.SimulateTap();
    }

    /// <summary>Finger down on the first cell, resting a few frames on each cell, then up.</summary>
    static void Drag(string cells, TextWriter output)
    {
        TileBoardController controller = TileBoardController.Reference;
        if (controller == null || Camera.main == null)
        {
            output.WriteLine("no board here");
            return;
        }
        var points = new List<Vector3>();
        // Cells are "x,y" separated by spaces; for example, "drag 0,0 1,1 2,1" gives three screen
        // points. A token without exactly one comma throws FormatException.
        foreach (string cell in cells.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
        {
            string[] xy = cell.Split(',');
            if (xy.Length != 2)
                throw new FormatException("a cell is x,y, not " + cell);
            int x = int.Parse(xy[0], CultureInfo.InvariantCulture);
            int y = int.Parse(xy[1], CultureInfo.InvariantCulture);
            points.Add(Camera.main.WorldToScreenPoint(controller.TileBoardInstance.TileToWorldPoint(x, y)));
        }
        if (points.Count == 0)
            return;
        // The finger is held down FramesPerCell frames on each cell, so three cells make nine
        // pressed frames, followed by one release frame on the last cell.
        foreach (Vector3 p in points)
        {
            for (int f = 0; f < FramesPerCell; f++)
            {
                EngineHost.SetMouse(p, true);
                EngineHost.Step();
            }
        }
        EngineHost.SetMouse(points[points.Count - 1], false);
        EngineHost.Step();
    }

    static void TypeText(string rest, TextWriter output)
    {
        // The field name ends at the first space. Everything after it, inner spaces included,
        // becomes the text; with no text the field is set to "".
        int space = rest.IndexOf(' ');
        string name = space < 0 ? rest : rest.Substring(0, space);
        tk2dUISelectText field = FindNamed<tk2dUISelectText>(name);
        if (field == null)
            output.WriteLine("no active text field named " + name);
        else
            field.Text = space < 0 ? "" : rest.Substring(space + 1);
    }

    static void Scroll(string rest, TextWriter output)
    {
        // Exactly a name and a value are needed; anything else throws, and Execute prints the
        // usage text from the exception.
        string[] parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length != 2)
            throw new FormatException("scroll <name> <value>");
        tk2dUIScrollableArea area = FindNamed<tk2dUIScrollableArea>(parts[0]);
        if (area == null)
            output.WriteLine("no active scroll area named " + parts[0]);
        else
            area.Value = ParseFloat(parts[1]);
    }

    #endregion

    #region lookup

    public static string SceneName()
    {
        return SceneManager.GetActiveScene().name;
    }

    /// <summary>The live objects of the scene (no assets), inactive ones too.</summary>
    static HashSet<GameObject> Live()
    {
        // The copy into a set serves the Contains lookups in Find and Quit.
        return new HashSet<GameObject>(EngineHost.SceneObjects());
    }

    static List<T> Find<T>(HashSet<GameObject> live) where T : Component
    {
        var found = new List<T>();
        // FindObjectsOfTypeAll also returns inactive components and assets; the live filter drops
        // assets such as Build's prefabs.
        foreach (Object o in Resources.FindObjectsOfTypeAll(typeof(T)))
        {
            var c = o as T;
            if (c != null && live.Contains(c.gameObject))
                found.Add(c);
        }
        return found;
    }

    /// <summary>The component on an active object of that name; the exact name first, then ignoring case.</summary>
    public static T FindNamed<T>(string name) where T : Component
    {
        List<T> all = Find<T>(Live());
        foreach (T c in all)
            if (c.gameObject.activeInHierarchy && c.gameObject.name == name)
                return c;
        foreach (T c in all)
            if (c.gameObject.activeInHierarchy && string.Equals(c.gameObject.name, name, StringComparison.OrdinalIgnoreCase))
                return c;
        return null;
    }

    static Type FindComponentType(string name)
    {
        // The game's assembly is searched before the engine's, by short or full name, and the
        // first non-abstract MonoBehaviour found wins.
        foreach (Assembly a in new[] { typeof(TileBoard).Assembly, typeof(MonoBehaviour).Assembly })
            foreach (Type t in a.GetTypes())
                if ((t.Name == name || t.FullName == name) && typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract)
                    return t;
        return null;
    }

    static MethodInfo FindMethod(Type t, string name)
    {
        for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
        {
            // Only parameterless methods match; the walk stops before MonoBehaviour itself.
            MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            if (m != null)
                return m;
        }
        return null;
    }

    static float ParseFloat(string s)
    {
        // Invariant culture makes "0.5" mean a half in every locale. NumberStyles.Float allows a
        // sign and an exponent but no thousands separators.
        return float.Parse(s, NumberStyles.Float, CultureInfo.InvariantCulture);
    }

    #endregion
}
