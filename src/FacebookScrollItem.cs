using UnityEngine;

/// <summary>
/// Scroll-list row that offers the Facebook login reward while logged out and the daily invite
/// reward once logged in.
/// </summary>
public class FacebookScrollItem : MonoBehaviour
{
    public tk2dTextMesh TitleTextMesh;
    public tk2dBaseSprite Icon1Sprite;
    public tk2dTextMesh Icon1TextMesh;
    public tk2dBaseSprite Icon2Sprite;
    public tk2dTextMesh Icon2TextMesh;
    public tk2dUIItem ScrollItemBtn;

    /// <summary>
    /// The icon and amount labels here are display only; the amounts actually granted are set in
    /// the click handler, so both places must change together.
    /// </summary>
    public void UpdateUI()
    {
        if (!SolvaraMonoSingleton<FacebookService>.Instance.IsLoggedIn)
        {
            TitleTextMesh.text = "Log Into Facebook";
            Icon1Sprite.spriteId = Icon1Sprite.GetSpriteIdByName("heartIcon");
            Icon1TextMesh.text = "+20";
            Icon2Sprite.spriteId = Icon2Sprite.GetSpriteIdByName("currency");
            Icon2TextMesh.text = "+3000";
        }
        else
        {
            TitleTextMesh.text = "Invite friends daily!";
            Icon1Sprite.spriteId = Icon1Sprite.GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Vision));
            Icon1TextMesh.text = "+5";
            Icon2Sprite.spriteId = Icon2Sprite.GetSpriteIdByName("currency");
            Icon2TextMesh.text = "+250";
        }
    }

    private void Start()
    {
        // Handlers are attached once in Start; OnEnable only refreshes the labels, so re-enabling
        // the row does not stack click handlers.
        ScrollItemBtn.OnClick += delegate
        {
            if (!SolvaraMonoSingleton<FacebookService>.Instance.IsLoggedIn)
            {
                FacebookService instance = SolvaraMonoSingleton<FacebookService>.Instance;
                FacebookService.OnRequestCompleteDelegate onRequestCompleteDelegate;
                onRequestCompleteDelegate = delegate(bool success) {
                    if (success)
                    {
                        // IsSignedInFacebook is persisted, so the 20 lives (0x14) and 3,000 coins
                        // (0xbb8) are granted only on the first successful login ever; later
                        // logins show the "already earned" dialog.
                        if (!SolvaraMonoSingleton<UserDataManager>.Instance.Data.IsSignedInFacebook)
                        {
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.Lives += 0x14;
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.Coins += 0xbb8;
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.IsSignedInFacebook = true;
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Login Reward", "You have received 20 lives\nand 3,000 crystals!", "Yay!", null);
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                        }
                        else
                        {
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Login Reward", "You have already earned the rewards from a previous Facebook log in.", "Ok", null);
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                        }
                        // After the reward, data is loaded in a fixed chain: own profile, then app
                        // friends, then scores, then the player's high score is sent. Each step
                        // runs only if the previous one succeeded, and the high score panel is
                        // refreshed only after the send attempt, whether or not it succeeded.
                        UpdateUI();
                        FacebookService service2 = SolvaraMonoSingleton<FacebookService>.Instance;
                        FacebookService.OnRequestCompleteDelegate callback = delegate(bool success1) {
                            if (success1)
                            {
                                FacebookService service = SolvaraMonoSingleton<FacebookService>.Instance;
                                FacebookService.OnRequestCompleteDelegate delegate3 = delegate(bool success2) {
                                    if (success2)
                                    {
                                        FacebookService service1 = SolvaraMonoSingleton<FacebookService>.Instance;
                                        FacebookService.OnRequestCompleteDelegate delegate2 = delegate(bool success3) {
                                            if (success3)
                                            {
                                                FacebookService service3 = SolvaraMonoSingleton<FacebookService>.Instance;
                                                int highScore = SolvaraMonoSingleton<UserDataManager>.Instance.Data.HighScore;
                                                FacebookService.OnRequestCompleteDelegate delegate1 = delegate(bool sendSuccess) {
                                                    SolvaraMonoSingleton<HighScorePanel>.Instance.UpdateData();
                                                };
                                                service3.SendScore(highScore, delegate1);
                                            }
                                        };
                                        service1.RequestScores(delegate2);
                                    }
                                };
                                service.RequestFacebookAppFriends(delegate3);
                            }
                        };
                        service2.RequestMe(callback);
                    }
                };
                instance.Login(onRequestCompleteDelegate);
            }
            else
            {
                FacebookService service = SolvaraMonoSingleton<FacebookService>.Instance;
                FacebookService.OnRequestCompleteDelegate delegate4 = delegate(bool success) {
                    if (success)
                    {
                        int serverTimestamp = SolvaraMonoSingleton<GeneralService>.Instance.ServerTimestamp;
                        // 0x15180 is 86,400 seconds (one day). The reward needs strictly more than
                        // a day since the last rewarded invite, by server time, so changing the
                        // device clock does not affect it.
                        if (serverTimestamp > (SolvaraMonoSingleton<UserDataManager>.Instance.Data.InviteFriendsTimestamp2 + 0x15180))
                        {
                            // The timestamp is stored before the reward is granted, so this path
                            // runs once per day window.
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.InviteFriendsTimestamp2 = serverTimestamp;
                            // SetStoredPowerUpCount adds its amount, so this adds 5 Vision.
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.SetStoredPowerUpCount(PowerUpsEnum.Vision, 5);
                            SolvaraMonoSingleton<UserDataManager>.Instance.Data.Coins += 250;
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Rewards!", "Thank you for inviting friends to join in the fun!", "Yay!", null);
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                        }
                        else
                        {
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Rewards!", "You have already invited friends today.", "Ok", null);
                            SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                        }
                        // HighScorePanel.UpdateUI reruns its OnEnable, which hides this row until
                        // the next day window opens.
                        SolvaraMonoSingleton<HighScorePanel>.Instance.UpdateUI();
                    }
                };
                service.SendInvitations(delegate4);
            }
        };
    }

    private void OnEnable()
    {
        UpdateUI();
    }
}
