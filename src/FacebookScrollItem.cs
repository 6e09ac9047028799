/*
 * Drives the promo row at the top of the friend leaderboard, which offers either a one-time login
 * reward or a daily invite reward, depending on whether a Facebook session is active. UpdateUI
 * sets the title, icons and amounts for the current state, and it runs on each enable and after a
 * successful login. A tap with no session logs in and grants the first-login reward. It then
 * fetches the profile, friends and scores, posts the high score and refreshes HighScorePanel. With
 * a session, a tap sends invitations and grants the daily reward, timed by the server clock.
 */
using UnityEngine;

public class FacebookScrollItem : MonoBehaviour
{
    public tk2dTextMesh TitleTextMesh;
    public tk2dBaseSprite Icon1Sprite;
    public tk2dTextMesh Icon1TextMesh;
    public tk2dBaseSprite Icon2Sprite;
    public tk2dTextMesh Icon2TextMesh;
    public tk2dUIItem ScrollItemBtn;

    public void UpdateUI()
    {
        // The amounts here are only labels. The grants themselves are in the login and invite
        // handlers below, so changing a reward means editing both places.
        if (!FacebookService.Instance.IsLoggedIn)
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
        // The click handler is attached once in Start, while OnEnable only refreshes the labels,
        // so enabling the row again never adds a second handler.
        ScrollItemBtn.OnClick += delegate
        {
            if (!FacebookService.Instance.IsLoggedIn)
            {
                FacebookService.Instance.Login(delegate(bool success) {
                    if (success)
                    {
                        // IsSignedInFacebook is persisted, so the 20 lives and 3,000 coins
                        // are granted only on the first successful login ever; later
                        // logins show the "already earned" dialog.
                        if (!UserDataManager.Instance.Data.IsSignedInFacebook)
                        {
                            UserDataManager.Instance.Data.Lives += 20;
                            UserDataManager.Instance.Data.Coins += 3000;
                            UserDataManager.Instance.Data.IsSignedInFacebook = true;
                            DialogFloatingPanel.Instance.UpdatePanel("Login Reward", "You have received 20 lives\nand 3,000 crystals!", "Yay!", null);
                            DialogFloatingPanel.Instance.AnimateIn();
                        }
                        else
                        {
                            DialogFloatingPanel.Instance.UpdatePanel("Login Reward", "You have already earned the rewards from a previous Facebook log in.", "Ok", null);
                            DialogFloatingPanel.Instance.AnimateIn();
                        }
                        // Switches the row to its invite state as soon as the session is active,
                        // before any of the data requests below have returned.
                        UpdateUI();
                        // Each request starts only after the previous one reports success. A
                        // failure at any step ends the chain with no message, and the leaderboard
                        // keeps its old data.
                        FacebookService.Instance.RequestMe(delegate(bool requestMeSuccess) {
                            if (requestMeSuccess)
                            {
                                FacebookService.Instance.RequestFacebookAppFriends(delegate(bool requestFacebookAppFriendsSuccess) {
                                    if (requestFacebookAppFriendsSuccess)
                                    {
                                        FacebookService.Instance.RequestScores(delegate(bool requestScoresSuccess) {
                                            if (requestScoresSuccess)
                                            {
                                                // The panel is refreshed whether or not posting the
                                                // score succeeded, because the friend scores were
                                                // already fetched by this point.
                                                FacebookService.Instance.SendScore(UserDataManager.Instance.Data.HighScore, delegate(bool sendSuccess) {
                                                    HighScorePanel.Instance.UpdateData();
                                                });
                                            }
                                        });
                                    }
                                });
                            }
                        });
                    }
                });
            }
            else
            {
                FacebookService.Instance.SendInvitations(delegate(bool success) {
                    if (success)
                    {
                        int serverTimestamp = GeneralService.Instance.ServerTimestamp;
                        // 86400 seconds is one day. The reward needs strictly more than
                        // a day since the last rewarded invite, by server time, so changing the
                        // device clock does not affect it.
                        if (serverTimestamp > (UserDataManager.Instance.Data.InviteFriendsTimestamp2 + 86400))
                        {
                            UserDataManager.Instance.Data.InviteFriendsTimestamp2 = serverTimestamp;
                            // SetStoredPowerUpCount adds its amount, so this adds 5 Vision.
                            UserDataManager.Instance.Data.SetStoredPowerUpCount(PowerUpsEnum.Vision, 5);
                            UserDataManager.Instance.Data.Coins += 250;
                            DialogFloatingPanel.Instance.UpdatePanel("Rewards!", "Thank you for inviting friends to join in the fun!", "Yay!", null);
                            DialogFloatingPanel.Instance.AnimateIn();
                        }
                        else
                        {
                            DialogFloatingPanel.Instance.UpdatePanel("Rewards!", "You have already invited friends today.", "Ok", null);
                            DialogFloatingPanel.Instance.AnimateIn();
                        }
                        // Runs on both branches. It reruns the panel's enable logic, which hides
                        // this row while the last rewarded invite is less than a day old.
                        HighScorePanel.Instance.UpdateUI();
                    }
                });
            }
        };
    }

    private void OnEnable()
    {
        UpdateUI();
    }
}
