/*
 * Level-up popup: each time it animates in, it plays a sound and shows the player's new level
 * along with the power-up and power-up level tied to it. It also refills lives to 5 if they were
 * lower, showing a message when it does. The first AnimateIn caches sprite ids, wires the close
 * and buy buttons and starts an endlessly spinning sun flare, which OnDestroy stops. The buy
 * button closes the popup and opens the lab on its Upgrades tab.
 */
using UnityEngine;
using System.Collections;

public class LevelUpPanel : SolvaraMonoSingletonFloatingPanel<LevelUpPanel>
{
    public tk2dUIItem CloseBtn;
    public tk2dSprite SkillSprite;
    public Transform Sunflare;
    public tk2dTextMesh NewSkillLevelDetailsTextMesh;
    public tk2dTextMesh NewSkillLevelTextMesh;
    public tk2dTextMesh NewSkillNameTextMesh;
    public tk2dTextMesh NewLevelTextMesh;
    public tk2dUIItem BuyNowBtn;
    public GameObject ReplenishHeartMsgItem;
    public AudioClip LevelUpAudio;
    public Transform CurrencyIconAttachmentPoint;
    public GameObject CurrencyIconPrefab;

    private UserDataManager _userDataManager;

    private bool _isInitialised;

    /// <summary>
    /// Static, so these are cached once and shared by every instance; they are filled on the first
    /// AnimateIn.
    /// </summary>
    private static int powerUpShuffleIconSpriteId;
    private static int powerUpInspirationIconSpriteId;
    private static int powerUpFrenzyIconSpriteId;
    private static int powerUpTimeFreezeIconSpriteId;
    private static int powerUpVisionIconSpriteId;

    private Tween _sunFlareTween;

    public override void AnimateIn()
    {
        base.AnimateIn();

        if (!_isInitialised)
        {
            _isInitialised = true;
            _userDataManager = UserDataManager.Instance;

            powerUpShuffleIconSpriteId = SkillSprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Shuffle));
            powerUpInspirationIconSpriteId = SkillSprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Inspiration));
            powerUpFrenzyIconSpriteId = SkillSprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Frenzy));
            powerUpTimeFreezeIconSpriteId = SkillSprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Freeze));
            powerUpVisionIconSpriteId = SkillSprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Vision));

            CloseBtn.OnClick += AnimateOut;
            BuyNowBtn.OnClick += HandleSwitchToLabScreen;

            // The replenish message starts hidden by moving it far above the view.
            ReplenishHeartMsgItem.transform.localPosition = new Vector3(ReplenishHeartMsgItem.transform.localPosition.x, 10000, ReplenishHeartMsgItem.transform.localPosition.z);

            // One full turn every 6 seconds; -1 iterations repeats forever, so the tween is kept
            // for OnDestroy to stop.
            _sunFlareTween = Go.to(Sunflare, 6f, new TweenConfig().localRotation(new Vector3(0f, 0f, 360f), true).setIterations(-1));
        }

        tk2dUIAudioManager.Instance.Play(LevelUpAudio);
        // Runs after the one-time setup, which supplies the _userDataManager and sprite ids this
        // display uses.
        DisplaySkillsGainedFromLevelUp();

        // setup the display for life replenish
        if (UserDataManager.Instance.Data.Lives < 5)
        {
            UserDataManager.Instance.Data.Lives = 5;
            ReplenishHeartMsgItem.transform.localPosition = new Vector3(ReplenishHeartMsgItem.transform.localPosition.x, -641f, ReplenishHeartMsgItem.transform.localPosition.z);
        }
        else
        {
            ReplenishHeartMsgItem.transform.localPosition = new Vector3(ReplenishHeartMsgItem.transform.localPosition.x, 10000, ReplenishHeartMsgItem.transform.localPosition.z);
        }
    }

    private void DisplaySkillsGainedFromLevelUp()
    {
        StartCoroutine(DisplaySkillsGainedFromLevelUpCoroutine());
    }

    private IEnumerator DisplaySkillsGainedFromLevelUpCoroutine()
    {
        var curLvl = _userDataManager.Data.CalculateCurLvl();
        // Levels above 50 are shown as 50.
        if (curLvl > 50)
        {
            curLvl = 50;
        }
        NewLevelTextMesh.text = "Level " + curLvl;
        NewLevelTextMesh.Commit();

        PowerUpsEnum powerUp = PowerUpsEnum.Null;
        // The power-up cycles every five levels: level 12 gives 12 % 5 = 2, which selects Freeze.
        switch (curLvl % 5)
        {
            case 0:
                powerUp = PowerUpsEnum.Vision;
                SkillSprite.SetSprite(powerUpVisionIconSpriteId);
                NewSkillNameTextMesh.text = "Vision";
                NewSkillNameTextMesh.Commit();
                break;
            case 1:
                powerUp = PowerUpsEnum.Inspiration;
                SkillSprite.SetSprite(powerUpInspirationIconSpriteId);
                NewSkillNameTextMesh.text = "Inspiration";
                NewSkillNameTextMesh.Commit();
                break;
            case 2:
                powerUp = PowerUpsEnum.Freeze;
                SkillSprite.SetSprite(powerUpTimeFreezeIconSpriteId);
                NewSkillNameTextMesh.text = "Freeze";
                NewSkillNameTextMesh.Commit();
                break;
            case 3:
                powerUp = PowerUpsEnum.Shuffle;
                SkillSprite.SetSprite(powerUpShuffleIconSpriteId);
                NewSkillNameTextMesh.text = "Shuffle";
                NewSkillNameTextMesh.Commit();
                break;
            case 4:
                powerUp = PowerUpsEnum.Frenzy;
                SkillSprite.SetSprite(powerUpFrenzyIconSpriteId);
                NewSkillNameTextMesh.text = "Frenzy";
                NewSkillNameTextMesh.Commit();
                break;
        }

        // Each power-up's level rises once per five player levels. Level 12 gives 11 / 5 + 1 = 3
        // and level 5 gives 1. Level 0 also gives 1, because integer division truncates -1 / 5 to
        // 0.
        var lowerStoneUpgradeLvl = (curLvl - 1) / 5 + 1;
        NewSkillLevelTextMesh.text = "Level " + (lowerStoneUpgradeLvl);
        NewSkillLevelTextMesh.Commit();
        NewSkillLevelDetailsTextMesh.text = PowerUpsData.GetUpgradeDescription(powerUp, lowerStoneUpgradeLvl);
        NewSkillLevelDetailsTextMesh.Commit();

        // Nothing is awaited, so the whole display is set in the coroutine's first step.
        yield break;
    }

    protected override void OnDestroy()
    {
        if (_sunFlareTween != null)
        {
            // The looping tween would otherwise keep running after the panel is gone.
            _sunFlareTween.destroy();
        }
        base.OnDestroy();
    }

    private void HandleSwitchToLabScreen()
    {
        AnimateOut();
        MainMenuSceneManager.Instance.SwitchScreens(MainMenuSceneManager.Screens.Lab);
        // The tab is set after the screen switch, so it runs after any SetTab that LabPanel's
        // OnEnable makes when the switch enables it. SetTab also needs that OnEnable setup to have
        // run.
        LabPanel.Instance.SetTab(LabPanel.Tabs.Upgrades);
    }
}
