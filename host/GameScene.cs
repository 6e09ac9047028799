// GameScene, a round of play (PlayPanel loads it). The camera looks at (0, 0), the screen's centre,
// as WordTileObject's fly-out and ToastController's default spot (0, 560) expect. From the top: the
// pause button, the time and the score, the word being traced, the board (1070 x 1070) and the
// power-up buttons.
using UnityEngine;
using static Build;

public static class GameScene
{
    /// <summary>The board's bottom centre: the board spans y -720 to 350.</summary>
    public static readonly Vector3 BoardPosition = new Vector3(0f, -720f, 0f);

    public static void Build()
    {
        MainCamera();
        // GameManager first, so that its Start (which starts the round) runs before the other Starts,
        // among them UITimeWarningFaderPanel's, whose fade loop needs the clock already running.
        Add<GameManager>(Go("GameManager"));
        Add<AudioController>(Go("AudioController"));
        Board.CreateToasts();
        CreateTime();
        Board.Create(BoardPosition, false);
        Board.CreateScore(new Vector3(300f, 800f, 0f), new Vector3(0f, 450f, 0f));
        CreatePowerUps();
        CreatePausePanel();
        Add<ReplayController>(Go("ReplayController"));
        // Its Escape leaves for the main menu while GameManager's Escape opens the pause panel (and
        // its F1/F2 are debug keys), so it sits here switched off.
        Add<AndroidHardwareKeysInGame>(Go("AndroidHardwareKeysInGame")).enabled = false;
    }

    /// <summary>TimeController with the clock, the warning fader and the pause button, set before its Awake.</summary>
    static void CreateTime()
    {
        TimeController time = Ui.Begin<TimeController>("TimeController", null);
        Transform t = time.transform;

        time.TimePanel = Ui.Begin<UITimeMeterPanel>("TimePanel", t, -300f, 800f);
        time.TimePanel.TimeTextMesh = Text(time.TimePanel.transform, "Time", "");
        Ui.Done(time.TimePanel);

        time.TimeWarningFaderPanel = Ui.Begin<UITimeWarningFaderPanel>("TimeWarningFaderPanel", t);
        time.TimeWarningFaderPanel.WarningSprite = Ui.Sprite(time.TimeWarningFaderPanel.transform, "WarningSprite", null);
        time.TimeWarningFaderPanel.WarningSprite.gameObject.SetActive(false);
        Ui.Done(time.TimeWarningFaderPanel);

        time.PauseButton = Ui.Button(t, "PauseButton", -460f, 880f);
        time.ReadyAudio = GameResources.Clip("ready");
        time.GoAudio = GameResources.Clip("go");
        time.TimerCountdownAudio = GameResources.Clip("timerCountdown");
        Ui.Done(time);
    }

    /// <summary>
    /// PowerUpsController with its button panel: one template button, which the panel clones for
    /// each loaded power-up and names after it (TapName).
    /// </summary>
    static void CreatePowerUps()
    {
        PowerUpsController controller = Ui.Begin<PowerUpsController>("PowerUpsController", null);
        var panel = Ui.Begin<UIPowerUpsActivationBtnsPanel>("PowerUpsActivationPanel", controller.transform, 0f, -860f);
        panel.TapToActivateTextMesh = Text(panel.transform, "TapToActivate", "Tap to activate!", 0f, 80f);
        panel.TapToActivateTextMesh.gameObject.SetActive(false);

        GameObject template = Ui.Node("PowerUpBtn", panel.transform, 0f, 0f);
        var button = template.AddComponent<UIPowerUpActivationBtn>();
        button.uiItem = template.AddComponent<tk2dUIItem>();
        button.powerUpIconSprite = template.AddComponent<tk2dSprite>();
        button.badgeCountParentObj = Ui.Node("Badge", template.transform, 60f, 60f);
        button.badgeCountTextMesh = Text(button.badgeCountParentObj.transform, "Charges", "");
        var namer = template.AddComponent<TapName>();
        namer.Button = button.uiItem;
        namer.Icon = button.powerUpIconSprite;
        namer.Suffix = "Btn";
        panel.PowerUpBtnInstance = template;
        Ui.Done(panel);

        controller.PowerUpsActivationPanel = panel;
        Ui.Done(controller);
    }

    /// <summary>PausePanel, a floating panel: resume, audio on/off, back to the main menu, close.</summary>
    static void CreatePausePanel()
    {
        PausePanel pause = Ui.Begin<PausePanel>("PausePanel", null);
        Transform t = pause.transform;
        Text(t, "PauseTitle", "Paused", 0f, 350f);
        pause.ResumeBtn = Ui.Button(t, "ResumeBtn", 0f, 150f);
        pause.AudioBtn = Ui.Button(t, "AudioBtn", 0f, 0f);
        pause.AudioBtnTextMesh = Text(pause.AudioBtn.transform, "AudioBtnText", "Audio: On");
        pause.BackToMainMenuBtn = Ui.Button(t, "BackToMainMenuBtn", 0f, -150f);
        pause.CloseBtn = Ui.Button(t, "PauseCloseBtn", 400f, 350f);
        Ui.Done(pause);
    }
}
