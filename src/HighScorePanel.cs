/*
 * Shows the weekly friend leaderboard as a scrolling list built from a fixed pool of reused rows.
 * Above it sit the Facebook promo row, a countdown to the end of the week and a button for the
 * platform leaderboard. Awake builds the pool. Start waits for FacebookService to finish its first
 * data load, then wires events and lays out the list. OnEnable refreshes the countdown, pulls
 * fresh scores if more than ten seconds have passed, decides whether the promo row shows and
 * redraws from the top. Scrolling maps the content offset to the first visible entry, and
 * RefreshContent repositions only the rows that moved.
 */
using System.Collections;
using UnityEngine;
using VoxelBusters.NativePlugins;

public class HighScorePanel : SolvaraMonoSingleton<HighScorePanel>
{
    public float SpacingBetwElements = 200f;
    public int ScrollListDisplayCount = 5;
    public tk2dTextMesh WeekEndingInTextMesh;
    public tk2dUIScrollableArea ScrollableArea;
    public FacebookScrollItem FacebookScrollItemInstance;
    public FriendScrollItem ScrollItemInstance;
    public tk2dUIItem GameCenterHighScoreBtn;
    public tk2dSprite GameCenterBtnSprite;
    private Transform _contentTransform;
    private FriendScrollItem[] _scrollListItemInstances;
    /// <summary>
    /// Static, so the time of the last successful pull outlives any single instance of the panel.
    /// It is compared in server seconds in OnEnable.
    /// </summary>
    private static int _lastPullTimestamp;
    /// <summary>
    /// The local y of the template row. It serves both as the shift applied while the promo row is
    /// visible and as part of the content length.
    /// </summary>
    private float _scrollItemInstanceYOffset;

    protected override void Awake()
    {
        // The template row is slot 0 of the pool and the clones share its parent, so all rows move
        // together when the content scrolls.
        _contentTransform = ScrollItemInstance.transform.parent;
        _scrollItemInstanceYOffset = ScrollItemInstance.transform.localPosition.y;
        _scrollListItemInstances = new FriendScrollItem[ScrollListDisplayCount];
        _scrollListItemInstances[0] = ScrollItemInstance;
        // The pool holds ScrollListDisplayCount rows, and RefreshContent picks a row by entry
        // index modulo that count. With 5 rows, entry 7 reuses slot 2.
        for (int i = 1; i < ScrollListDisplayCount; i++)
        {
            _scrollListItemInstances[i] = Object.Instantiate<FriendScrollItem>(ScrollItemInstance);
            _scrollListItemInstances[i].transform.parent = _contentTransform;
            _scrollListItemInstances[i].gameObject.SetActive(false);
        }
        GameCenterBtnSprite.SetSprite("googlePlayLogo");
    }

    private IEnumerator Start()
    {
        // Polls once per frame until the first Facebook data load has finished, so the first
        // layout uses a filled score list.
        while (!FacebookService.Instance.IsDoneRequestingData)
        {
            yield return null;
        }
        ScrollableArea.OnScroll += HandleScrollableAreaOnScroll;
        GameCenterHighScoreBtn.OnClick += GameCenterBtnOnClick;
        // Content length is one spacing per score, plus a tenth of a spacing, plus the first row's
        // offset. With 10 scores, spacing 200 and offset -150 it is 10.1 * 200 + 150 = 2170.
        ScrollableArea.ContentLength = (FacebookService.Instance.FbFriendScores.Count + 0.1f) * SpacingBetwElements + Mathf.Abs(_scrollItemInstanceYOffset);
        RefreshContent(0, true);
    }

    private void OnEnable()
    {
        RefreshWeekEndingTime();
        // Server time is in seconds, so data is pulled again only when the panel is shown more
        // than ten seconds after the last successful pull.
        if (FacebookService.Instance.IsLoggedIn && (((GeneralService.Instance.TryGetServerTime - _lastPullTimestamp) > 10)))
        {
            PullAndUpdateData();
        }
        int serverTimestamp = GeneralService.Instance.ServerTimestamp;
        // This is the same one-day test as the invite reward, so the promo row stays hidden for a
        // day after an invite was rewarded.
        if (serverTimestamp > (UserDataManager.Instance.Data.InviteFriendsTimestamp2 + 86400))
        {
            FacebookScrollItemInstance.gameObject.SetActive(true);
        }
        else
        {
            FacebookScrollItemInstance.gameObject.SetActive(false);
        }
        // Moves back to the top without raising OnScroll, then redraws every row starting from
        // entry 0.
        ScrollableArea.SetScrollPercentWithoutEvent(0f);
        RefreshContent(0, true);
    }

    private void OnApplicationPause(bool pause)
    {
        // Refreshes only on resume (pause false) and only while the panel is active, because the
        // countdown and scores may be stale after time away.
        if (!pause)
        {
            if (base.gameObject.activeSelf)
            {
                OnEnable();
            }
        }
    }

    private void GameCenterBtnOnClick()
    {
        // A signed-in user sees the all-time leaderboard. Otherwise the tap only signs in, and the
        // leaderboard opens on a later tap.
        if (NPBinding.GameServices.LocalUser.IsAuthenticated)
        {
            NPBinding.GameServices.ShowLeaderboardUIWithGlobalID(GameGlobals.LeaderboardId, VoxelBusters.NativePlugins.eLeaderboardTimeScope.ALL_TIME, delegate (string _error) {
                if (_error != null)
                {
                    Debug.Log("Game service show leaderboard error: " + _error);
                }
            });
        }
        else
        {
            NPBinding.GameServices.LocalUser.Authenticate(delegate (bool _success, string _error) {
                if (_success)
                {
                    Debug.Log("Game service auth success");
                    UserDataManager.Instance.Data.IsSignedInGooglePlay = true;
                }
                else
                {
                    DialogFloatingPanel.Instance.AnimateIn();
                    DialogFloatingPanel.Instance.UpdatePanel("Game Services", "Unable to log in!", "Ok", null);
                }
            });
        }
    }

    public void UpdateUI()
    {
        // Runs the same refresh as enabling the panel. After an invite, this rechecks whether the
        // promo row should show.
        OnEnable();
    }

    public void PullAndUpdateData()
    {
        // With no network connection nothing is requested, and the list keeps its current data.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // Starts a new session for a player who signed in before but whose session is not
            // currently active.
            if (UserDataManager.Instance.Data.IsSignedInFacebook && !FacebookService.Instance.IsLoggedIn)
            {
                FacebookService.Instance.Login(null);
            }
            if (FacebookService.Instance.IsLoggedIn)
            {
                FacebookService.Instance.RequestFacebookAppFriends(delegate (bool success) {
                    if (success)
                    {
                        FacebookService.Instance.RequestScores(delegate (bool scoreSuccess) {
                            // The list is laid out again from the top whether or not the score
                            // request succeeded. Only success records the pull time, so a failed
                            // pull is retried on the next enable.
                            ScrollableArea.ContentLength = (FacebookService.Instance.FbFriendScores.Count + 0.1f) * SpacingBetwElements + Mathf.Abs(_scrollItemInstanceYOffset);
                            ScrollableArea.Value = 0f;
                            RefreshContent(0, true);
                            if (scoreSuccess)
                                _lastPullTimestamp = GeneralService.Instance.TryGetServerTime;
                        });
                    }
                    else
                    {
                        Debug.Log("Fail to request friends");
                    }
                });
            }
        }
    }

    public void UpdateData()
    {
        // Used once scores are already loaded, for example after a score is posted. It lays out
        // the list again and records the pull time without fetching anything.
        ScrollableArea.ContentLength = (FacebookService.Instance.FbFriendScores.Count + 0.1f) * SpacingBetwElements + Mathf.Abs(_scrollItemInstanceYOffset);
        ScrollableArea.Value = 0f;
        RefreshContent(0, true);
        _lastPullTimestamp = GeneralService.Instance.TryGetServerTime;
    }

    private void HandleScrollableAreaOnScroll(tk2dUIScrollableArea obj)
    {
        if (base.gameObject.activeInHierarchy)
        {
            // Maps the scroll position to the first entry to draw, one row above the nearest
            // visible one. Content y 950, offset -150 and spacing 200 give round(800 / 200) - 1 =
            // 3. At the top the result is negative, and RefreshContent leaves the rows as they
            // are.
            int listStartIdx = Mathf.RoundToInt((_contentTransform.localPosition.y + _scrollItemInstanceYOffset) / SpacingBetwElements) - 1;
            RefreshContent(listStartIdx, false);
        }
    }

    private void RefreshContent(int listStartIdx, bool bruteforce = false)
    {
        if (((base.gameObject == null) || base.gameObject.activeSelf) && (listStartIdx >= 0))
        {
            // While the promo row is visible, every entry moves down by the template offset. When
            // it is hidden, entry 0 sits at y 0.
            float facebookRowOffset = FacebookScrollItemInstance.gameObject.activeSelf ? _scrollItemInstanceYOffset : 0f;
            int i = 0;
            while (i < _scrollListItemInstances.Length)
            {
                int index = listStartIdx + i;
                // Each pass covers entries listStartIdx through listStartIdx + count - 1. Entries
                // 2 and 7 with 5 slots both land in slot 2.
                int slot = index % ScrollListDisplayCount;
                if (index >= FacebookService.Instance.FbFriendScores.Count)
                {
                    _scrollListItemInstances[slot].gameObject.SetActive(false);
                }
                else
                {
                    // Entry 3 with spacing 200 and a visible promo row at offset -150 lands at
                    // -600 - 150 = -750.
                    float y = ((index * -SpacingBetwElements) + facebookRowOffset);
                    // A row is redrawn only when forced, when inactive, or when more than one unit
                    // from its target. Rows already in place keep their photo and text, with no
                    // new requests.
                    if ((bruteforce || (Mathf.Abs((_scrollListItemInstances[slot].transform.localPosition.y - y)) > 1f)) || !_scrollListItemInstances[slot].gameObject.activeSelf)
                    {
                        // Copies x and z from the template, so only y differs between rows.
                        Vector3 localPosition = ScrollItemInstance.transform.localPosition;
                        localPosition.y = y;
                        _scrollListItemInstances[slot].transform.localPosition = localPosition;
                        _scrollListItemInstances[slot].gameObject.SetActive(true);
                        if (AIPlayersData.Instance.IsAIPlayer(FacebookService.Instance.FbFriendScores[index].fbid))
                        {
                            // AI entries get the stored AI name formatted to 13 characters and a
                            // photo from AIPlayersData.
                            _scrollListItemInstances[slot].SetName(Utility.NameStringFormatter(AIPlayersData.Instance.GetName(AIPlayersData.Instance.FacebookIdToIdx(FacebookService.Instance.FbFriendScores[index].fbid)), 13, false));
                            _scrollListItemInstances[slot].SetPhoto(AIPlayersData.Instance.GetAIPhoto(AIPlayersData.Instance.FacebookIdToIdx(FacebookService.Instance.FbFriendScores[index].fbid)));
                            _scrollListItemInstances[slot].SetRank(index + 1);
                        }
                        else if (FacebookService.Instance.FbFriendScores[index].fbid.Equals("-1") || FacebookService.Instance.FbFriendScores[index].fbid.Equals(UserDataManager.Instance.Data.FacebookId))
                        {
                            // An entry with id -1 or the player's own id is the player. The id -1
                            // shows as ME and the own id as the saved Facebook name; both load the
                            // player's own photo.
                            _scrollListItemInstances[slot].SetName(FacebookService.Instance.FbFriendScores[index].fbid.Equals("-1") ? "ME" : UserDataManager.Instance.Data.FacebookName);
                            _scrollListItemInstances[slot].SetPhoto(UserDataManager.Instance.Data.FacebookId);
                            _scrollListItemInstances[slot].SetRank(index + 1);
                        }
                        else if (FacebookService.Instance.FbAppFriends.ContainsKey(FacebookService.Instance.FbFriendScores[index].fbid))
                        {
                            _scrollListItemInstances[slot].SetPhoto(FacebookService.Instance.FbFriendScores[index].fbid);
                            _scrollListItemInstances[slot].SetRank(index + 1);
                            // Friend names are formatted to 22 characters, wider than AI names.
                            _scrollListItemInstances[slot].SetName(Utility.NameStringFormatter(FacebookService.Instance.FbAppFriends[FacebookService.Instance.FbFriendScores[index].fbid], 22, false));
                        }
                        else
                        {
                            // Entries that are not AI, not the player and not a known app friend
                            // are removed from the shared score list. The counter is stepped back
                            // so the entry that shifts into this index is rendered in the same
                            // slot, and the rest of this pass is rebuilt, since every later row
                            // now holds another entry.
                            FacebookService.Instance.FbFriendScores.RemoveAt(index);
                            i--;
                            bruteforce = true;
                        }
                        // If the removed entry was the last one, the index now equals the new
                        // count. The score text is therefore set only for an entry that still
                        // exists.
                        if (index < FacebookService.Instance.FbFriendScores.Count)
                        {
                            _scrollListItemInstances[slot].SetDetailString(FacebookService.Instance.FbFriendScores[index].score.ToString("n0"));
                        }
                    }
                }
                i++;
            }
        }
    }

    private void RefreshWeekEndingTime()
    {
        // 604800 is the seconds in a week and 3600 in an hour. secondsLeft is the number of seconds
        // left to the end of the current week as counted by UnixTimeToWeek. The days, hours and
        // minutes here come from that remaining time.
        int secondsLeft = ((Utility.UnixTimeToWeek(GeneralService.Instance.TryGetServerTime) + 1) * 604800) - GeneralService.Instance.TryGetServerTime;
        // Example: 200000 seconds left gives 2 days, 55 - 48 = 7 hours and 3333 - 420 - 2880 = 33
        // minutes, shown as "2 days & 7 hours".
        int daysLeft = secondsLeft / 86400;
        int hoursLeft = (secondsLeft / 3600) - (daysLeft * 24);
        int minutesLeft = ((secondsLeft / 60) - (hoursLeft * 60)) - (daysLeft * 1440);
        if (daysLeft > 0)
        {
            WeekEndingInTextMesh.text = "Week ending in " + daysLeft + ((daysLeft > 1) ? " days & " : " day & ") + hoursLeft + ((hoursLeft > 1) ? " hours" : " hour");
        }
        else if (hoursLeft > 0)
        {
            WeekEndingInTextMesh.text = "Week ending in " + hoursLeft + ((hoursLeft > 1) ? " hours & " : " hour & ") + minutesLeft + ((minutesLeft > 1) ? " mins" : " min");
        }
        else
        {
            // In the last branch minutesLeft may be 0, which shows "0 min".
            WeekEndingInTextMesh.text = "Week ending in " + minutesLeft + ((minutesLeft > 1) ? " mins" : " min");
        }
        WeekEndingInTextMesh.Commit();
    }

}
