/*
 * Weekly reward dialog that states the player's rank among friends, works out lives and coins from
 * how many friends the player outscored, and lists the full ranking. Event wiring and scroller
 * setup happen only on the first show. UpdateUI recomputes the rank and rewards on every show.
 * Claiming records the current week and grants the amounts read back from the reward labels.
 */
using UnityEngine;

public class WeeklyHighScoreRewardsPanel : SolvaraMonoSingletonFloatingPanel<WeeklyHighScoreRewardsPanel>
{
    [SerializeField]
    private tk2dTextMesh RankingTextMesh;
    [SerializeField]
    private tk2dUIQuickScrollableArea QuickScroller;
    [SerializeField]
    private tk2dUIItem ClaimBtn;
    [SerializeField]
    private tk2dTextMesh LivesGained;
    [SerializeField]
    private tk2dTextMesh CoinsGained;
    [SerializeField]
    private AudioClip _claimSfx;
    private bool _isInitialised;

    public override void AnimateIn()
    {
        base.AnimateIn();
        if (!_isInitialised)
        {
            _isInitialised = true;
            QuickScroller.OnUpdateScrollItem += QuickScroller_OnUpdateScrollItem;
            QuickScroller.Initialise();
            ClaimBtn.OnClick += HandleClaimReward;
        }
        UpdateUI();
    }

    private void UpdateUI()
    {
        int index = 0;
        for (int i = 0; i < FacebookService.Instance.FbFriendScores.Count; i++)
        {
            // The player is matched by the id -1 or by the saved Facebook id. If several entries
            // match, the last one wins. If none matches, index stays 0 and the ranking text keeps
            // its previous value.
            if (FacebookService.Instance.FbFriendScores[i].fbid.Equals("-1") || FacebookService.Instance.FbFriendScores[i].fbid.Equals(UserDataManager.Instance.Data.FacebookId))
            {
                RankingTextMesh.text = "Congratulations! You are ranked " + Utility.Ordinal(i+1) + " amongst all your friends this week! The wizards at SpellWords have a special reward for you!";
                index = i;
            }
        }
        int friendsBeaten = 0;
        // Counts entries ranked below the player that have a lower, positive score. Entries with a
        // score of zero are not counted as beaten.
        for (int j = index + 1; j < FacebookService.Instance.FbFriendScores.Count; j++)
        {
            if ((FacebookService.Instance.FbFriendScores[index].score > FacebookService.Instance.FbFriendScores[j].score) && (FacebookService.Instance.FbFriendScores[j].score > 0))
            {
                friendsBeaten++;
            }
        }
        // Lives are 1 plus one per friend beaten, capped at 10; coins are 100 plus 25 per friend,
        // capped at 1,000. Beating 4 friends gives +5 lives and +200 coins. Lives reach the cap at
        // 9 beaten, coins at 36.
        LivesGained.text = "+" + Mathf.Min(1 + friendsBeaten, 10).ToString();
        CoinsGained.text = "+" + Mathf.Min(100 + (friendsBeaten * 25), 1000).ToString("n0");
        QuickScroller.RefreshContent(true);
        QuickScroller.SetContentLength(FacebookService.Instance.FbFriendScores.Count);
    }

    private void QuickScroller_OnUpdateScrollItem(int rowIdx, SolvaraMonoBehaviour scrollItemBase)
    {
        // Rows outside the list are hidden. This also ends the recursion below when the removed
        // entry was the last one.
        if ((rowIdx < 0) || (rowIdx >= FacebookService.Instance.FbFriendScores.Count))
        {
            scrollItemBase.gameObject.SetActive(false);
        }
        else
        {
            scrollItemBase.gameObject.SetActive(true);
            FriendScrollItem item = scrollItemBase as FriendScrollItem;
            item.SetRank(rowIdx + 1);
            item.SetDetailString(FacebookService.Instance.FbFriendScores[rowIdx].score.ToString("n0"));
            if (AIPlayersData.Instance.IsAIPlayer(FacebookService.Instance.FbFriendScores[rowIdx].fbid))
            {
                item.SetName(AIPlayersData.Instance.GetName(AIPlayersData.Instance.FacebookIdToIdx(FacebookService.Instance.FbFriendScores[rowIdx].fbid)));
                item.SetPhoto(AIPlayersData.Instance.GetAIPhoto(AIPlayersData.Instance.FacebookIdToIdx(FacebookService.Instance.FbFriendScores[rowIdx].fbid)));
            }
            else if (FacebookService.Instance.FbFriendScores[rowIdx].fbid.Equals("-1") || FacebookService.Instance.FbFriendScores[rowIdx].fbid.Equals(UserDataManager.Instance.Data.FacebookId))
            {
                item.SetName("ME");
                item.SetPhoto(UserDataManager.Instance.Data.FacebookId);
            }
            else if (FacebookService.Instance.FbAppFriends.ContainsKey(FacebookService.Instance.FbFriendScores[rowIdx].fbid))
            {
                item.SetPhoto(FacebookService.Instance.FbFriendScores[rowIdx].fbid);
                item.SetName(Utility.NameStringFormatter(FacebookService.Instance.FbAppFriends[FacebookService.Instance.FbFriendScores[rowIdx].fbid], 18, false));
            }
            else
            {
                // An entry that is not AI, not the player and not a known friend is dropped from
                // the shared list. The same row is then redrawn with the entry that moves into its
                // index.
                FacebookService.Instance.FbFriendScores.RemoveAt(rowIdx);
                QuickScroller_OnUpdateScrollItem(rowIdx, item);
            }
        }
    }

    private void HandleClaimReward()
    {
        tk2dUIAudioManager.Instance.Play(_claimSfx, 1f);
        UserDataManager.Instance.Data.LastWeekWeeklyHighScoreRewardClaimed = Utility.UnixTimeToWeek(GeneralService.Instance.TryGetServerTime);
        // The grant is parsed from the labels that UpdateUI wrote, stripping the plus sign and
        // commas, so "+1,000" becomes 1000. The labels therefore have to hold the current amounts
        // when Claim is pressed.
        UserDataManager.Instance.Data.Lives += int.Parse(LivesGained.text.Replace("+", string.Empty).Replace(",", string.Empty));
        UserDataManager.Instance.Data.Coins += int.Parse(CoinsGained.text.Replace("+", string.Empty).Replace(",", string.Empty));
        AnimateOut();
    }

}
