// The demo scripts and the components that only a scene holds, each through the host's run form (host/Demos.cs).
using System;
using System.IO;
using Xunit;

public class DemoTests
{
    /// <summary>What `run name` prints, with the logs in their place among the lines.</summary>
    static string Run(string name)
    {
        using (new Save())
        {
            var output = new StringWriter();
            TextWriter error = Console.Error;
            Console.SetError(output);
            try
            {
                // A nonzero exit code from the run fails the test.
                Assert.Equal(0, Host.Run(name, output));
            }
            finally
            {
                // The original error stream is put back even when the run or the assertion throws.
                Console.SetError(error);
            }
            // Windows line endings become "\n", so the expected strings match on any platform.
            return output.ToString().Replace("\r\n", "\n");
        }
    }

    [Fact]
    public void BounceShowsTheWindowAtItsRestPoseAndZoomOffScreenHidesIt()
    {
        string o = Run("tk2dUIBaseDemoController");
        Assert.Contains("Bounce(Window)\nWindow: active, position (-5, 0, 0), scale (0, 0, 0), angles (0, 0, 10)\n", o);
        // The parent sits at (1, 0) turned 90 degrees: the window, put at (3, 1.5), rests at (2, 1) unturned.
        Assert.Contains("after 0.5 s: Window: active, position (1, -1, 0), scale (1, 1, 1), angles (0, 0, 270)\n", o);
        // Angles are printed in the range 0 to 360, so a turn of -10 degrees shows as 350.
        Assert.Contains("ZoomOffScreen(Window)\nafter 0.5 s: Window: inactive, position (5, 0, 0), scale (0, 0, 0), angles (0, 0, 350)\n", o);
    }

    [Fact]
    public void EachTapOfDemo2ResizesTheLayoutToTheNextSizeAndATapDuringAResizeIsIgnored()
    {
        string o = Run("tk2dUIDemo2Controller");
        // The sizes cycle: the first tap gives half-size 0.8 by 0.7, then 540 by 960, then 1 by 1.
        Assert.Contains("tap CycleSizeButton\nlayout (-0.8, -0.7, 0) to (0.8, 0.7, 0)\n", o);
        Assert.Contains("tap CycleSizeButton\nlayout (-540, -960, 0) to (540, 960, 0)\ntap CycleSizeButton\nlayout (-1, -1, 0) to (1, 1, 0)\n", o);
        // Of the two taps in a row only one prints a layout, back at 0.8 by 0.7; the other, coming
        // while the resize runs, is ignored.
        Assert.EndsWith("tap CycleSizeButton\ntap CycleSizeButton\nlayout (-0.8, -0.7, 0) to (0.8, 0.7, 0)\ntk2dUIDemo2Controller done\n", o);
    }

    [Fact]
    public void Demo3SlidesItsInstructionsAndItsButtonsShowAndHideTheMessageAndTurnTheToggle()
    {
        string o = Run("tk2dUIDemo3Controller");
        // The instructions sit at the origin 1 s in, and have slid down to y = -10 1.1 s after
        // Start ended.
        Assert.Contains("after 1 s: instructions: active, position (0, 0, 0)", o);
        Assert.Contains("Start ended; 1.1 s later: instructions: active, position (0, -10, 0)", o);
        // Right after the tap the message is still inactive; half a second later it is active at y
        // = 1.
        Assert.Contains("tap PopupButton\nCustomMessage: inactive", o);
        Assert.Contains("after 0.5 s: CustomMessage: active, position (0, 1, 0)", o);
        // After a close, the message ends inactive at y = -2.5.
        Assert.Contains("tap CloseButton\nafter 0.5 s: CustomMessage: inactive, position (0, -2.5, 0)", o);
        // Turning the toggle on leaves it turned 294 degrees about x; turning it off brings every
        // angle back to 0.
        Assert.Contains("IsOn True, CaseToggle: active, position (0, 0, 0), scale (1, 1, 1), angles (294, 0, 0)", o);
        Assert.Contains("IsOn False, CaseToggle: active, position (0, 0, 0), scale (1, 1, 1), angles (0, 0, 0)", o);
    }

    [Fact]
    public void ChangefontGivesEveryOldFontTextTheNewFontAtNinePercentOfHalfItsScale()
    {
        string o = Run("changefont");
        // IndexOf gives -1 when the mark is missing, and Substring(-1) then throws, failing the
        // test.
        string after = o.Substring(o.IndexOf("after Start:"));
        // The font is swapped on the hidden text too, while the text using OtherFont keeps both
        // its font and its scale.
        Assert.Contains("Title: font NewFont, scale (0.45, 0.45, 1)", after);
        Assert.Contains("Score: font NewFont, scale (0.9, 0.9, 1)", after);
        Assert.Contains("Label: font OtherFont, scale (1, 1, 1)", after);
        Assert.Contains("Hidden: font NewFont, scale (0.45, 0.45, 1)", after);
    }

    [Fact]
    public void DemoGuiHandlersLoadTheGameSceneOrQuit()
    {
        string o = Run("DemoGui");
        // Both start handlers log, then load Demo_Gui_GameScene and ask for no quit; both end
        // handlers load no scene and ask to quit.
        Assert.Contains("[Log] Start GAME!\nGameStart_OnClick: scene 'Demo_Gui_GameScene', quit requested False", o);
        Assert.Contains("[Log] Start GAME without Attribute!\nGameStart_WithoutAttribute_OnClick: scene 'Demo_Gui_GameScene', quit requested False", o);
        Assert.Contains("[Log] End GAME!\nEndGame_OnClick: scene '', quit requested True", o);
        Assert.Contains("[Log] End GAME without Attribute!\nEndGame_WithoutAttribute_OnClick: scene '', quit requested True", o);
    }

    [Fact]
    public void DemoMonoBehaviourStartsFourCoroutinesAndTheTwoWithAnArgumentKeepRunning()
    {
        string o = Run("DemoMonoBehaviour");
        // Four coroutines are running after Awake, two are left after one frame, and the same two
        // are still running after 60 s, with no error logged.
        Assert.Contains("after Awake: 4 coroutines running\nafter 1 frame: 2 coroutines running\nafter 60 s: 2 coroutines running\n", o);
        Assert.DoesNotContain("[Error]", o);
    }

    [Fact]
    public void TheNetworkCommandIsSentByAClientRunOnAHostAndRefusedElsewhere()
    {
        string o = Run("DemoNetworkBehaviour");
        // With neither role, the call is refused both as a server call and as a client call, yet
        // InvokeCmdNetworkMethod still runs.
        Assert.Contains("client False, server False: Awake\n[Error] Command function Cmd_NetworkMethod called on server.\n"
            + "  InvokeCmdNetworkMethod\n[Error] Command Cmd_NetworkMethod called on client.\n", o);
        // A client that is not the server sends the command over the network.
        Assert.Contains("client True, server False: Awake\n[Network] command Cmd_NetworkMethod sent", o);
        // A server that is not a client is refused, while a host that is both runs the command
        // with no error.
        Assert.Contains("client False, server True: Awake\n[Error] Command function Cmd_NetworkMethod called on server.\n"
            + "  InvokeCmdNetworkMethod\nclient True", o);
        Assert.Contains("client True, server True: Awake\n  InvokeCmdNetworkMethod\nDemoNetworkBehaviour done\n", o);
    }

    [Fact]
    public void TheJsonSampleBringsItsSubclassModelsBackAsTheSubclass()
    {
        // The output is split into lines and only the "[Log] " lines are kept.
        string[] logs = Array.FindAll(Run("JNPolymorphismSample").Split('\n'), l => l.StartsWith("[Log] "));
        Assert.Equal(8, logs.Length);
        for (int i = 0; i < 8; i++)
        {
            // Logs 3 and 4, counting from 0, must be the subclass text; all the others must parse
            // as GUIDs once the six-character "[Log] " prefix is removed.
            if (i == 3 || i == 4)
                Assert.Equal("[Log] This is the subclass value.", logs[i]);
            else
                Assert.True(Guid.TryParse(logs[i].Substring(6), out _), logs[i]);
        }
    }

    [Fact]
    public void DoNotDestroyOnLoadKeepsItsObjectThroughASceneLoad()
    {
        // After the load of NextScene, only the object marked to persist is still there.
        Assert.Contains("scene 'NextScene': DoNotDestroyOnLoad kept, Other destroyed", Run("DoNotDestroyOnLoad"));
    }

    [Fact]
    public void FlaresTurnAFullCircleEveryEightSeconds()
    {
        string o = Run("BountyRotateFlare");
        // A full turn every 8 s is 45 degrees a second: 90 at 2 s, 180 at 4 s, 360 shown as 0 at 8
        // s, and 540 shown as 180 at 12 s.
        Assert.Contains("2 s later, turned by 90 90 90\n4 s later, turned by 180 180 180\n8 s later, turned by 0 0 0\n12 s later, turned by 180 180 180\n", o);
    }

    [Fact]
    public void TheBountyClearedPanelSlidesInAndOut()
    {
        string o = Run("BountyClearedPanel");
        // Hidden, the panel rests at y = -2000; AnimateIn brings it to the origin within 1 s, and
        // AnimateOut takes it back down.
        Assert.Contains("IsShowing False, position (0, -2000, 0)\nAnimateIn, 1 s later: IsShowing True, position (0, 0, 0)\n"
            + "AnimateOut, 1 s later: IsShowing False, position (0, -2000, 0)\n", o);
    }

    [Fact]
    public void ADailyRewardItemShowsItsDayAndIcon()
    {
        // The item's text reads "Day 3", and its icon is the currency icon.
        Assert.Contains("dayTextMesh 'Day 3', rewardIcon currency", Run("DailyRewardItem"));
    }
}
