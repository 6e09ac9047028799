// MainMenuScene: the header, the bottom buttons and the screen root each one shows (Dictionary,
// Bounty, Play, Score, Lab, and GameOver after a round), the floating panels, and
// MainMenuSceneManager, whose Awake shows MainMenuSceneManager.DefaultScreen. The camera looks at
// (0, 0): the header is at y 860, the bottom buttons at -870, the screens between them.
// Buttons are named after the fields that hold them; where two panels use the same field name the
// panel's name comes first (SettingsCloseBtn). List rows are named after what they show (TapName).
using System.Reflection;
using UnityEngine;
using static Build;

public static class MainMenuScene
{
    /// <summary>
    /// Sets the left-to-right order of the Play screen's power-up buttons. Index i of
    /// powerUpButtons, powerUpButtonSprites and powerUpCostTexts belongs to entry i, placed at x
    /// -400 + 200 i, so Inspiration sits at -400 and Vision at 400.
    /// </summary>
    static readonly PowerUpsEnum[] PowerUpButtonOrder =
    {
        PowerUpsEnum.Inspiration, PowerUpsEnum.Freeze, PowerUpsEnum.Shuffle, PowerUpsEnum.Frenzy, PowerUpsEnum.Vision
    };

    public static void Build()
    {
        // The camera, audio controller and header come first. The manager is begun next and
        // finished last, after every screen root and floating panel has been built.
        MainCamera();
        Add<AudioController>(Go("AudioController"));
        CreateHeader();

        MainMenuSceneManager menu = Ui.Begin<MainMenuSceneManager>("MainMenuSceneManager", null);
        // The bar sits at y -870. Its five buttons are 216 apart, from -432 to 432, with Play at
        // the centre.
        Transform bar = Ui.Node("BottomButtons", null, 0f, -870f).transform;
        menu.DictionaryBtn = Ui.Button(bar, "DictionaryBtn", -432f, 0f);
        menu.BountyBtn = Ui.Button(bar, "BountyBtn", -216f, 0f);
        menu.PlayBtn = Ui.Button(bar, "PlayBtn", 0f, 0f);
        menu.ScoreBtn = Ui.Button(bar, "ScoreBtn", 216f, 0f);
        menu.LabBoxBtn = Ui.Button(bar, "LabBoxBtn", 432f, 0f);

        // The screen roots start inactive; the manager's Awake shows one of them.
        menu.DictionaryRoot = CreateDictionary();
        menu.BountyRoot = CreateBounty();
        menu.PlayRoot = CreatePlay();
        menu.ScoreRoot = CreateHighScore();
        menu.LabRoot = CreateLab();
        menu.GameOverRoot = CreateGameOver();

        // The floating panels are built after the screens and are not stored on the manager; each
        // one holds its own references.
        CreateDialog();
        CreateSettings();
        CreateDailyRewards();
        CreateWeeklyRewards();
        CreateLevelUp();
        CreateRankUp();
        CreateDictionaryMeaning();
        CreatePowerUpDescription();

        // The manager is finished only now, so all of its fields above are set before it is
        // completed.
        Ui.Done(menu);
    }

    #region header and screens

    static void CreateHeader()
    {
        // The header's controls run left to right along y 860, from the level text at x -440 to
        // the settings button at 450.
        HeaderPanel header = Ui.Begin<HeaderPanel>("HeaderPanel", null, 0f, 860f);
        Transform t = header.transform;
        header.PlayerLevelTextMesh = Text(t, "Level", "", -440f, 0f);
        header.PlayerlevelProgressBar = Ui.Progress(t, "ExpBar", "Exp", -320f, 0f);
        header.PlayerLivesTextMesh = Text(t, "Lives", "", -140f, 0f);
        header.AddLivesBtn = Ui.Button(t, "AddLivesBtn", -50f, 0f);
        header.PlayerCoinsTextMesh = Text(t, "Coins", "", 150f, 0f);
        header.AddCoinsBtn = Ui.Button(t, "AddCoinsBtn", 280f, 0f);
        header.SettingsBtn = Ui.Button(t, "SettingsBtn", 450f, 0f);
        Ui.Done(header);
    }

    /// <summary>Lives, the three power-up slots, the five power-up buttons and Play.</summary>
    static GameObject CreatePlay()
    {
        PlayPanel play = Ui.Begin<PlayPanel>("PlayRoot", null);
        Transform t = play.transform;

        // Five hearts sit at y 650, 120 apart from x -240 to 240. Each gets a caption child and a
        // ShownInPlace, which records the icon's current position, so Ui.Sprite must already have
        // placed the icon before On is called.
        play.lifeIcons = new Transform[5];
        for (int i = 0; i < play.lifeIcons.Length; i++)
        {
            play.lifeIcons[i] = Ui.Sprite(t, "Life" + (i + 1), "heartIcon", -240f + 120f * i, 650f).transform;
            ShownInPlace.On(play.lifeIcons[i], Text(play.lifeIcons[i], "Heart" + (i + 1), "heart"));
        }
        // The extra-lives icon at x 400 carries its count text as a child. Like the hearts, that
        // text shows only while the icon is in place.
        play.extraLivesIcon = Ui.Sprite(t, "ExtraLives", "heartIcon", 400f, 650f).transform;
        play.extraLivesText = Text(play.extraLivesIcon, "ExtraLivesText", "");
        ShownInPlace.On(play.extraLivesIcon, play.extraLivesText);
        play.nextLifeText = Text(t, "NextLife", "", 0f, 520f);
        Ui.Renderer(play.nextLifeText);

        // The four slot arrays are index-aligned: entry i is slot i + 1. Its button sits at x -340
        // + 340 i (-340, 0, 340), with the icon, name and description as its children.
        play.slotButtons = new tk2dUIItem[3];
        play.slotIcons = new tk2dSprite[3];
        play.slotNameTexts = new tk2dTextMesh[3];
        play.slotDescriptionTexts = new tk2dTextMesh[3];
        for (int i = 0; i < 3; i++)
        {
            string slot = "Slot" + (i + 1);
            play.slotButtons[i] = Ui.Button(t, slot + "Btn", -340f + 340f * i, 250f);
            Transform s = play.slotButtons[i].transform;
            play.slotIcons[i] = Ui.Sprite(s, slot + "Icon", null, 0f, 40f);
            Ui.Renderer(play.slotIcons[i]);
            play.slotNameTexts[i] = Text(s, slot + "Name", "", 0f, -50f);
            play.slotDescriptionTexts[i] = Text(s, slot + "Description", "", 0f, -110f);
        }

        play.powerUpButtons = new tk2dUIItem[5];
        play.powerUpButtonSprites = new tk2dSprite[5];
        play.powerUpCostTexts = new tk2dTextMesh[5];
        // The arrays hold five entries and the order table has five, so the loop fills each one
        // exactly once.
        for (int i = 0; i < PowerUpButtonOrder.Length; i++)
        {
            // Object names come from the enum value's text, for example FreezeBtn, FreezeIcon and
            // FreezeCost. The icon sprite is whatever PowerUpsData.GetIconSpriteName returns for
            // that value.
            string name = PowerUpButtonOrder[i].ToString();
            play.powerUpButtons[i] = Ui.Button(t, name + "Btn", -400f + 200f * i, -150f);
            Transform b = play.powerUpButtons[i].transform;
            play.powerUpButtonSprites[i] = Ui.Sprite(b, name + "Icon", PowerUpsData.GetIconSpriteName(PowerUpButtonOrder[i]));
            play.powerUpCostTexts[i] = Text(b, name + "Cost", "", 0f, -90f);
        }

        play.playButton = Ui.Button(t, "playButton", 0f, -550f);
        // Screen roots are finished with false, while the floating panels below are finished
        // without it.
        return Ui.Done(play, false).gameObject;
    }

    /// <summary>The player's words: new-only toggle, search box, letter bookmark and ten recycled rows.</summary>
    static GameObject CreateDictionary()
    {
        DictionaryPanel dict = Ui.Begin<DictionaryPanel>("DictionaryRoot", null);
        Transform t = dict.transform;
        dict.CameraAnchor = dict.gameObject.AddComponent<tk2dCameraAnchor>();
        // Ten visible rows sit 80 apart, and the scroll length below is derived from them: (10 -
        // 1) * 80 = 720.
        dict.SpacingBetwElements = 80f;
        dict.ScrollListDisplayCount = 10;
        // On lists every word; off lists only the new ones.
        dict.ToggleBtn = Ui.Toggle(t, "ToggleBtn", -380f, 720f, "All words", "New words only", 0f);
        // The toggle starts on, so the list opens with every word.
        dict.ToggleBtn.IsOn = true;
        dict.SearchInput = Child<tk2dUISelectText>(t, "SearchInput");
        dict.SearchInput.transform.localPosition = new Vector3(120f, 720f, 0f);
        // The hint is a child of the search input, so it moves with the input.
        dict.EmptySearchFieldGO = Text(dict.SearchInput.transform, "SearchHint", "Search").gameObject;
        // The same tk2dUISelectText serves both fields.
        dict.DictionarySearchBox = dict.SearchInput;
        dict.Bookmark = Ui.Button(t, "Bookmark", 490f, 150f);
        // The bookmark's collider is a narrow strip, 60 wide and 1300 tall, along the right side
        // at x 490.
        Ui.Collider(dict.Bookmark, new Vector3(60f, 1300f, 1f));

        Transform content;
        dict.ScrollableArea = Ui.Scroll(t, "DictionaryScrollableArea", 0f, 600f, (dict.ScrollListDisplayCount - 1) * dict.SpacingBetwElements, out content);
        // The row is built once inside the scroll content and stored as the template. Its button
        // is on the row object itself and takes its name from the word text.
        DictionaryScrollItem row = Ui.Begin<DictionaryScrollItem>("DictionaryScrollItem", content);
        row.Word = Text(row.transform, "Word", "", -100f, 0f);
        row.NewTag = Text(row.transform, "NewTag", "new", 200f, 0f).gameObject;
        row.Btn = row.gameObject.AddComponent<tk2dUIItem>();
        Ui.NameAfter(row.Btn, row.Word);
        dict.ScrollItemInstance = Ui.Done(row);
        return Ui.Done(dict, false).gameObject;
    }

    /// <summary>The game-services login row and the daily bounties below it.</summary>
    static GameObject CreateBounty()
    {
        BountyPanel bounty = Ui.Begin<BountyPanel>("BountyRoot", null);
        Transform t = bounty.transform;
        bounty.GooglePlayLogo = Ui.Sprite(t, "GooglePlayLogo", null, -400f, 720f);
        bounty.ClosePanelBtn = Ui.Button(t, "ClosePanelBtn", 400f, 720f);

        Transform content;
        // The bounty list's length is fixed at 1000 rather than derived from a row count.
        bounty.ScrollableArea = Ui.Scroll(t, "BountyScrollableArea", 0f, 580f, 1000f, out content);
        // The login row sits at the top of the content. The bounty row template goes one spacing
        // below it, using the panel's _verticalSpaceBtwnEachScrollItem as it stands before
        // Ui.Done.
        BountyPlatformLoginScrollItem login = Ui.Begin<BountyPlatformLoginScrollItem>("BountyPlatformLoginScrollItem", content);
        login.PlatformLogo = Ui.Sprite(login.transform, "PlatformLogo", null, -380f, 0f);
        login.ClaimBtn = Ui.Button(login.transform, "BountyLoginClaimBtn", 250f, 0f);
        login.ButtonText = Text(login.ClaimBtn.transform, "LoginText", "");
        bounty.BountyPlatformLoginScrollItem = Ui.Done(login);

        BountyScrollItem row = Ui.Begin<BountyScrollItem>("BountyScrollItem", content, 0f, -bounty._verticalSpaceBtwnEachScrollItem);
        Transform r = row.transform;
        row.IconSprite = Ui.Sprite(r, "BountyIcon", null, -420f, 0f);
        row.TitleTextmesh = Text(r, "BountyTitle", "", -100f, 40f);
        row.ProgressTextmesh = Text(r, "BountyProgress", "", -100f, -30f);
        row.ProgressBar = Child<tk2dUIProgressBar>(r, "BountyProgressBar");
        row.ProgressBar.transform.localPosition = new Vector3(-100f, -70f, 0f);
        row.RewardSprite = Ui.Sprite(r, "RewardIcon", null, 200f, 40f);
        row.RewardTextmesh = Text(r, "BountyReward", "", 260f, 40f);
        row.Button = Ui.Button(r, "BountyBtn", 400f, -20f);
        // The button's colour sprite and caption are its children, so they move with it.
        row.ButtonColourSprite = Ui.Sprite(row.Button.transform, "ButtonColour", null);
        row.ButtonTextmesh = Text(row.Button.transform, "BountyBtnText", "");
        // The button is named from the bounty title with " Btn" after it, so each row's button can
        // be picked out by its bounty.
        Ui.NameAfter(row.Button, row.TitleTextmesh, "", " Btn");
        bounty._bountyItemScrollListItemInstance = Ui.Done(row);
        return Ui.Done(bounty, false).gameObject;
    }

    /// <summary>The weekly scores: the invite row, then the friends' rows.</summary>
    static GameObject CreateHighScore()
    {
        HighScorePanel scores = Ui.Begin<HighScorePanel>("ScoreRoot", null);
        Transform t = scores.transform;
        scores.WeekEndingInTextMesh = Text(t, "WeekEndingIn", "", -100f, 720f);
        scores.GameCenterHighScoreBtn = Ui.Button(t, "GameCenterHighScoreBtn", 420f, 720f);
        scores.GameCenterBtnSprite = Ui.Sprite(scores.GameCenterHighScoreBtn.transform, "GameCenterBtnSprite", null);

        Transform content;
        // Unlike the dictionary, this panel's row count and spacing are not set here. The scroll
        // length uses whatever values the component starts with.
        scores.ScrollableArea = Ui.Scroll(t, "HighScoreScrollableArea", 0f, 580f, (scores.ScrollListDisplayCount - 1) * scores.SpacingBetwElements, out content);
        // The invite row comes first in the content. Its button is a tk2dUIItem on the row object,
        // and the row is renamed FacebookBtn after Ui.Begin so its name follows the button rule.
        FacebookScrollItem invite = Ui.Begin<FacebookScrollItem>("FacebookScrollItem", content);
        Transform i = invite.transform;
        invite.TitleTextMesh = Text(i, "FacebookTitle", "", -150f, 30f);
        invite.Icon1Sprite = Ui.Sprite(i, "Icon1", null, 100f, -30f);
        invite.Icon1TextMesh = Text(i, "Icon1Amount", "", 170f, -30f);
        invite.Icon2Sprite = Ui.Sprite(i, "Icon2", null, 280f, -30f);
        invite.Icon2TextMesh = Text(i, "Icon2Amount", "", 350f, -30f);
        invite.ScrollItemBtn = invite.gameObject.AddComponent<tk2dUIItem>();
        invite.gameObject.name = "FacebookBtn";
        scores.FacebookScrollItemInstance = Ui.Done(invite);

        // The friend template goes one spacing below the invite row.
        scores.ScrollItemInstance = FriendRow(content, "FriendScrollItem", -scores.SpacingBetwElements);
        return Ui.Done(scores, false).gameObject;
    }

    /// <summary>The lab: the Upgrades and Good Stuff tabs over five recycled rows.</summary>
    static GameObject CreateLab()
    {
        LabPanel lab = Ui.Begin<LabPanel>("LabRoot", null);
        Transform t = lab.transform;
        // The two tabs sit at x -250 and 250, each with its tab sprite as a child.
        lab.UpgradeTabBtn = Ui.Button(t, "UpgradeTabBtn", -250f, 720f);
        Ui.Sprite(lab.UpgradeTabBtn.transform, "UpgradeTab", null);
        lab.GoodStuffTabBtn = Ui.Button(t, "GoodStuffTabBtn", 250f, 720f);
        Ui.Sprite(lab.GoodStuffTabBtn.transform, "GoodStuffTab", null);

        Transform content;
        lab.ScrollableArea = Ui.Scroll(t, "LabScrollableArea", 0f, 520f, (lab.ScrollListDisplayCount - 1) * lab.SpacingBetwElements, out content);
        LabScrollItem row = Ui.Begin<LabScrollItem>("LabScrollItem", content);
        Transform r = row.transform;
        // IconBg and LabIcon share a position, so the icon lies on its background. The amount text
        // sits just below and to the right.
        row.IconBg = Ui.Sprite(r, "IconBg", null, -420f, 20f);
        row.Icon = Ui.Sprite(r, "LabIcon", null, -420f, 20f);
        row.IconAmt = Text(r, "IconAmount", "", -380f, -20f);
        row.Title = Text(r, "LabTitle", "", -150f, 90f);
        row.Level = Text(r, "LabLevel", "", -150f, 40f);
        row.Description = Text(r, "LabDescription", "", -150f, -30f);
        row.BuyBtn = Ui.Button(r, "BuyBtn", 400f, 0f);
        row.BuyBtnFill = Ui.Sprite(row.BuyBtn.transform, "BuyBtnFill", null);
        row.BuyCost = Text(row.BuyBtn.transform, "BuyCost", "");
        row.CurrencySprite = Ui.Sprite(row.BuyBtn.transform, "Currency", "currency");
        row.MoreInfoBtn = Ui.Button(r, "MoreInfoBtn", -420f, -100f);
        // The upgrade effect is a prefab holding a ParticleSystem, made by Prefab rather than
        // placed in the scene.
        row.LabUpgradeParticleEffectPrefab = Prefab("LabUpgradeEffect", typeof(ParticleSystem));
        // Both buttons are named from the row's title with a prefix, Buy or Info, so the two
        // buttons of one row differ.
        Ui.NameAfter(row.BuyBtn, row.Title, "Buy ");
        Ui.NameAfter(row.MoreInfoBtn, row.Title, "Info ");
        lab.ScrollItemInstance = Ui.Done(row);
        return Ui.Done(lab, false).gameObject;
    }

    /// <summary>The last round: score, rewards, the words found (new first) and the two ad buttons.</summary>
    static GameObject CreateGameOver()
    {
        GameOverPanel over = Ui.Begin<GameOverPanel>("GameOverRoot", null);
        Transform t = over.transform;
        over.totalLastGameScoreGO = Text(t, "NewHighScore", "New high score!", 0f, 760f).gameObject;
        over.lastGameScoreTextMesh = Text(t, "LastGameScore", "", 0f, 680f);
        over.lastGameRewardText = Text(t, "CoinsGained", "", -300f, 580f);
        over.lastGameCoinRewardGO = Text(t, "CoinsDoubled", "x2", -180f, 580f).gameObject;
        over.lastGameCoinRewardText = Text(t, "ExpGained", "", 0f, 580f);
        over.lastGameExpRewardGO = Text(t, "ExpTripled", "x3", 120f, 580f).gameObject;
        over.lastGameExpRewardText = Text(t, "NewWords", "", 300f, 580f);
        over.lastGameTotalWordsFormedTextMesh = Text(t, "WordsFound", "", 0f, 480f);
        over.rankingUpAudioClip = GameResources.Clip("rankingUp");

        // The high-score badge is a prefab sprite with its caption as a child.
        GameObject highScore = Prefab("HighScoreBadge", typeof(tk2dSprite));
        Text(highScore.transform, "HighScoreBadge", "High score!");
        over.highScoreGO = highScore;

        over.scrollList = Ui.Node("WordsFoundList", t, 0f, 0f).transform;
        over.containerBg = Child<tk2dSlicedSprite>(over.scrollList, "WordsFoundBg");
        // The background is 900 wide and 80 tall per visible line, the same 80 set as lineDistance
        // next. With 5 lines it would be 400 tall.
        over.containerBg.dimensions = new Vector2(900f, over.numberOfLinesInOnePage * 80f);
        over.lineDistance = 80f;
        Transform content;
        // lineDistance must be set before this line, because the length is (numberOfLinesInOnePage
        // - 1) * lineDistance. With 5 lines that gives 320.
        over.itemScrollbarController = Ui.Scroll(over.scrollList, "WordsFoundScrollableArea", 0f, 380f, (over.numberOfLinesInOnePage - 1) * over.lineDistance, out content);
        over.itemOverlay = Ui.Button(t, "itemOverlay", 0f, 420f);

        // The words-found template lives in the scroll content. Its tk2dUIItem is on the row and
        // named after the word.
        WordsFoundScrollItem row = Ui.Begin<WordsFoundScrollItem>("WordsFoundScrollItem", content);
        row.WordTextMesh = Text(row.transform, "FoundWord", "", -100f, 0f);
        row.ScoreTextMesh = Text(row.transform, "FoundWordPoints", "", 150f, 0f);
        row.NewWordTag = Text(row.transform, "NewWordTag", "new", 300f, 0f).gameObject;
        row.UIItem = row.gameObject.AddComponent<tk2dUIItem>();
        Ui.NameAfter(row.UIItem, row.WordTextMesh);
        over.defaultTemplateItem = Ui.Done(row);

        // The two video buttons sit side by side at x -250 and 250, at y -650.
        over.VideoLastGameTimesTwoItem = Ui.Button(t, "VideoLastGameTimesTwoItem", -250f, -650f);
        over.VideoLastGameOriginalItem = Ui.Button(t, "VideoLastGameOriginalItem", 250f, -650f);
        return Ui.Done(over, false).gameObject;
    }

    /// <summary>A friend's row: rank, photo, name and score.</summary>
    static FriendScrollItem FriendRow(Transform parent, string name, float y)
    {
        // This builds the high-score template, the weekly list's template and both rank-up rows. y
        // is the row's offset under its parent.
        FriendScrollItem row = Ui.Begin<FriendScrollItem>(name, parent, 0f, y);
        Transform r = row.transform;
        row.RankTextmesh = Text(r, "Rank", "", -460f, 0f);
        row.FacebookPhoto = Ui.Renderer(Ui.Sprite(r, "Photo", null, -360f, 0f));
        row.NameTextmesh = Text(r, "Name", "", -120f, 0f);
        row.ScoreTextmesh = Text(r, "FriendScore", "", 250f, 0f);
        row.TimeRemainingTextMesh = Text(r, "TimeRemaining", "", 250f, -50f);
        row.BountyAmtTextMesh = Text(r, "BountyAmount", "", 400f, 0f);
        return Ui.Done(row);
    }

    #endregion
    #region floating panels

    static void CreateDialog()
    {
        // These four fields are set by name through Set, while the two buttons are assigned
        // directly.
        DialogFloatingPanel dialog = Ui.Begin<DialogFloatingPanel>("DialogFloatingPanel", null);
        Transform t = dialog.transform;
        Set(dialog, "Title", Text(t, "DialogTitle", "", 0f, 250f));
        Set(dialog, "DialogBoxText", Text(t, "DialogText", "", 0f, 50f));
        dialog.OkBtn = Ui.Button(t, "OkBtn", 0f, -244f);
        // Each button's caption is its child, at the button's own position.
        Set(dialog, "OkayButtonText", Text(dialog.OkBtn.transform, "OkBtnText", "Ok"));
        dialog.CancelBtn = Ui.Button(t, "CancelBtn", 200f, -244f);
        Set(dialog, "CancelButtonText", Text(dialog.CancelBtn.transform, "CancelBtnText", "Cancel"));
        Ui.Done(dialog);
    }

    /// <summary>Rows: audio, notifications, cloud save, cloud load (the panel hides the last two).</summary>
    static void CreateSettings()
    {
        SettingsPanel settings = Ui.Begin<SettingsPanel>("SettingsPanel", null);
        Transform t = settings.transform;
        Text(t, "SettingsTitle", "Settings", 0f, 400f);
        // The four rows are 150 apart from y 250: 250, 100, -50 and -200.
        settings.Rows = new Transform[4];
        // The two toggles say themselves what they set (ToggleCaption).
        string[] labels = { null, null, "Cloud save", "Cloud load" };
        for (int i = 0; i < 4; i++)
        {
            settings.Rows[i] = Ui.Node("Row" + (i + 1), t, 0f, 250f - 150f * i).transform;
            if (labels[i] != null)
                Text(settings.Rows[i], "Row" + (i + 1) + "Label", labels[i], -200f, 0f);
        }
        settings.AudioBtn = Ui.Toggle(settings.Rows[0], "AudioBtn", 250f, 0f, "Audio: On", "Audio: Off", -450f);
        settings.NotificationBtn = Ui.Toggle(settings.Rows[1], "NotificationBtn", 250f, 0f, "Notifications: On", "Notifications: Off", -450f);
        settings.CloudSaveBtn = Ui.Button(settings.Rows[2], "CloudSaveBtn", 250f, 0f);
        settings.CloudLoadBtn = Ui.Button(settings.Rows[3], "CloudLoadBtn", 250f, 0f);
        settings.VersionTextMesh = Text(t, "Version", "", 0f, -350f);
        settings.CloseBtn = Ui.Button(t, "SettingsCloseBtn", 420f, 400f);
        Ui.Done(settings);
    }

    /// <summary>A week of daily stamps, each with its sunburst; the claim button under them.</summary>
    static void CreateDailyRewards()
    {
        DailyRewardsPanel daily = Ui.Begin<DailyRewardsPanel>("DailyRewardsPanel", null);
        Transform t = daily.transform;
        Text(t, "DailyRewardsTitle", "Daily reward", 0f, 450f);
        daily.CollectedStampText = new tk2dTextMesh[7];
        daily.SunburstTransform = new tk2dBaseSprite[7];
        // Seven days sit 100 apart, from y 330 down to -270, and index i of both arrays is day i +
        // 1. The sunburst and the stamp share x 150, so the stamp lies on its sunburst.
        for (int i = 0; i < 7; i++)
        {
            Transform day = Ui.Node("Day" + (i + 1), t, 0f, 330f - 100f * i).transform;
            Text(day, "Day" + (i + 1) + "Label", "Day " + (i + 1), -200f, 0f);
            daily.SunburstTransform[i] = Ui.Sprite(day, "Day" + (i + 1) + "Sunburst", null, 150f, 0f);
            daily.CollectedStampText[i] = Text(day, "Day" + (i + 1) + "Stamp", "", 150f, 0f);
            Ui.Renderer(daily.CollectedStampText[i]);
        }
        daily.ClaimBtn = Ui.Button(t, "DailyClaimBtn", 0f, -450f);
        daily.ClaimAudio = GameResources.Clip("claim");
        daily.ParticleEffectPrefab = Prefab("DailyRewardEffect", typeof(ParticleSystem));
        Ui.Done(daily);
    }

    /// <summary>The player's weekly rank among friends, the reward, and the friends' list.</summary>
    static void CreateWeeklyRewards()
    {
        WeeklyHighScoreRewardsPanel weekly = Ui.Begin<WeeklyHighScoreRewardsPanel>("WeeklyHighScoreRewardsPanel", null);
        Transform t = weekly.transform;
        // Every field of this panel is set by name through Set, including the claim sound taken
        // from the game resources.
        Set(weekly, "RankingTextMesh", Text(t, "Ranking", "", 0f, 450f));
        Set(weekly, "LivesGained", Text(t, "LivesGained", "", -150f, 330f));
        Set(weekly, "CoinsGained", Text(t, "CoinsGained", "", 150f, 330f));
        Set(weekly, "ClaimBtn", Ui.Button(t, "WeeklyClaimBtn", 0f, -480f));
        Set(weekly, "_claimSfx", GameResources.Clip("weeklyClaim"));

        // The quick scroller is a child of the panel. The panel's QuickScroller field is set only
        // after the scroller is finished.
        tk2dUIQuickScrollableArea quick = Ui.Begin<tk2dUIQuickScrollableArea>("QuickScroller", t);
        Transform content;
        // The length 480 matches the scroller's settings below: (5 - 1) * 120.
        quick.ScrollableArea = Ui.Scroll(quick.transform, "WeeklyScrollableArea", 0f, 220f, 480f, out content);
        quick.SpacingBetwElements = 120f;
        quick.ScrollListDisplayCount = 5;
        // The friends' template is a FriendRow at the top of the scroller's content.
        quick.ScrollItemTemplate = FriendRow(content, "WeeklyFriendScrollItem", 0f);
        Set(weekly, "QuickScroller", Ui.Done(quick));
        Ui.Done(weekly);
    }

    static void CreateLevelUp()
    {
        LevelUpPanel levelUp = Ui.Begin<LevelUpPanel>("LevelUpPanel", null);
        Transform t = levelUp.transform;
        levelUp.NewLevelTextMesh = Text(t, "NewLevel", "", 0f, 450f);
        // The sunflare and the skill sprite share (0, 200), so the skill icon sits on the flare.
        levelUp.Sunflare = Ui.Sprite(t, "Sunflare", null, 0f, 200f).transform;
        levelUp.SkillSprite = Ui.Sprite(t, "SkillSprite", null, 0f, 200f);
        levelUp.NewSkillNameTextMesh = Text(t, "NewSkillName", "", 0f, 20f);
        levelUp.NewSkillLevelTextMesh = Text(t, "NewSkillLevel", "", 0f, -50f);
        levelUp.NewSkillLevelDetailsTextMesh = Text(t, "NewSkillLevelDetails", "", 0f, -130f);
        levelUp.BuyNowBtn = Ui.Button(t, "BuyNowBtn", 0f, -400f);
        levelUp.ReplenishHeartMsgItem = Text(t, "ReplenishHeartMsg", "Your lives are full again!", 0f, -641f).gameObject;
        // The attachment point is an empty node at the panel's origin. The currency icon is a
        // separate prefab.
        levelUp.CurrencyIconAttachmentPoint = Ui.Node("CurrencyIconAttachmentPoint", t, 0f, 0f).transform;
        levelUp.CurrencyIconPrefab = Prefab("CurrencyIcon", typeof(tk2dSprite));
        levelUp.LevelUpAudio = GameResources.Clip("levelUp");
        levelUp.CloseBtn = Ui.Button(t, "LevelUpCloseBtn", 420f, 450f);
        Ui.Done(levelUp);
    }

    static void CreateRankUp()
    {
        RankUpPanel rankUp = Ui.Begin<RankUpPanel>("RankUpPanel", null);
        Transform t = rankUp.transform;
        Text(t, "RankUpTitle", "Rank up!", 0f, 400f);
        // Two FriendRows: the player's at y 200, above the friend's at 0.
        rankUp.MyRank = FriendRow(t, "MyRank", 200f);
        rankUp.FriendRank = FriendRow(t, "FriendRank", 0f);
        rankUp.OkBtn = Ui.Button(t, "RankUpOkBtn", 0f, -300f);
        Ui.Done(rankUp);
    }

    static void CreateDictionaryMeaning()
    {
        DictionaryMeaningPanel meaning = Ui.Begin<DictionaryMeaningPanel>("DictionaryMeaningPanel", null);
        Transform t = meaning.transform;
        meaning.BackgroundExit = Ui.Button(t, "MeaningBackgroundExit", 0f, -800f);
        meaning.Word = Text(t, "MeaningWord", "", 0f, 450f);
        meaning.NewWordTag = Text(t, "MeaningNewWordTag", "new", 250f, 450f).gameObject;
        // The orb's attachment point shares the new-word tag's position, (250, 450).
        meaning.ExpOrbAttachmentPoint = Ui.Node("ExpOrbAttachmentPoint", t, 250f, 450f).transform;
        // The orb prefab is a sprite with a particle-system child.
        GameObject orb = Prefab("ExpOrb", typeof(tk2dSprite));
        Child<ParticleSystem>(orb.transform, "ExpOrbParticles");
        meaning.ExpOrbPrefab = orb;
        Transform content;
        meaning.ScrollableArea = Ui.Scroll(t, "MeaningScrollableArea", 0f, 350f, 700f, out content);
        // The meaning text is the only thing in the scroll content, which is 700 long.
        meaning.WordMeaning = Text(content, "WordMeaning", "");
        Ui.Renderer(meaning.WordMeaning);
        meaning.CloseBtn = Ui.Button(t, "MeaningCloseBtn", 420f, 450f);
        Ui.Done(meaning);
    }

    static void CreatePowerUpDescription()
    {
        PowerUpDescriptionPanel description = Ui.Begin<PowerUpDescriptionPanel>("PowerUpDescriptionPanel", null);
        Transform t = description.transform;
        description.PowerUpIcon = Ui.Sprite(t, "PowerUpIcon", null, 0f, 300f);
        description.Title = Text(t, "PowerUpTitle", "", 0f, 180f);
        description.Description = Text(t, "PowerUpDescription", "", 0f, 0f);
        description.CloseBtn = Ui.Button(t, "PowerUpDescriptionCloseBtn", 420f, 400f);
        Ui.Done(description);
    }

    #endregion

    /// <summary>Sets a private [SerializeField] field, as a scene file would.</summary>
    static void Set(object target, string field, object value)
    {
        // The field is looked up on the target's own type, public or not. GetField returns null
        // when no field has that name, so a wrong name fails at SetValue with a
        // NullReferenceException.
        FieldInfo f = target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
        f.SetValue(target, value);
    }
}

/// <summary>
/// Host-side only, standing for the mask over the Play screen's hearts: PlayPanel hides a heart by
/// sliding it 100 units out of its place, so its caption shows only while the icon is in place.
/// </summary>
public class ShownInPlace : MonoBehaviour
{
    /// <summary>
    /// The text whose alpha follows the icon's position.
    /// </summary>
    public tk2dTextMesh Caption;
    /// <summary>
    /// The icon's local position when On ran, taken as its in-place position.
    /// </summary>
    public Vector3 Place;

    public static void On(Transform icon, tk2dTextMesh caption)
    {
        // On must run after the icon is positioned, since its current local position becomes
        // Place. The caption comes from the caller and need not be the icon's child.
        ShownInPlace shown = icon.gameObject.AddComponent<ShownInPlace>();
        shown.Caption = caption;
        shown.Place = icon.localPosition;
    }

    /// <summary>
    /// LateUpdate runs after Update, so a slide made in Update that frame is already counted.
    /// </summary>
    void LateUpdate()
    {
        // Color is a struct, so the copy is changed and then assigned back.
        Color c = Caption.color;
        // The caption is fully shown within 50 units of Place and fully hidden otherwise. A heart
        // moved 30 units still shows its caption, one moved 100 does not, and exactly 50 counts as
        // away.
        c.a = (transform.localPosition - Place).magnitude < 50f ? 1f : 0f;
        Caption.color = c;
    }
}
