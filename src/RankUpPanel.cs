/*
 * Announces that the user passed a friend. UpdateRankUp fills the user's row at the new rank and
 * the friend's row one rank lower. The friend's name and photo come from AI player data for AI ids
 * and from the app friend list otherwise. The two rows are then tweened into each other's places.
 */
using UnityEngine;

public class RankUpPanel : SolvaraMonoSingletonFloatingPanel<RankUpPanel>
{
  public FriendScrollItem MyRank;
  public FriendScrollItem FriendRank;
  public tk2dUIItem OkBtn;

  private bool _isInitialised = false;

  public override void AnimateIn()
  {
    base.AnimateIn();

    // Wires the OK button only once, however many times the panel opens.
    if (!_isInitialised)
    {
      _isInitialised = true;
      OkBtn.OnClick += HandleBtnButtonPressedEvent;
    }
  }

  private void HandleBtnButtonPressedEvent()
  {
    AnimateOut();
  }

  public void UpdateRankUp(FBFriendScore item, int newRank, int newScore)
  {
    MyRank.SetName(Utility.NameStringFormatter(UserDataManager.Instance.Data.FacebookName ?? "Me", 12, false));
    MyRank.SetPhoto(UserDataManager.Instance.Data.FacebookId);
    MyRank.SetRank(newRank);
    MyRank.SetDetailString(newScore.ToString());

    if (AIPlayersData.Instance.IsAIPlayer(item.fbid))
    {
      FriendRank.SetName(AIPlayersData.Instance.GetName(AIPlayersData.Instance.FacebookIdToIdx(item.fbid)));
      FriendRank.SetPhoto(AIPlayersData.Instance.GetAIPhoto(AIPlayersData.Instance.FacebookIdToIdx(item.fbid)));
      FriendRank.SetRank(newRank + 1);
      FriendRank.SetDetailString(item.score.ToString());
    }
    else
    {
      FriendRank.SetName(Utility.NameStringFormatter(FacebookService.Instance.FbAppFriends[item.fbid], 18, false));
      FriendRank.SetPhoto(item.fbid);
      FriendRank.SetRank(newRank + 1);
      FriendRank.SetDetailString(item.score.ToString());
    }

    // Each target keeps its own x and z and takes the other row's y as read when the tween is set
    // up, so the rows swap heights over two seconds.
    Go.to(MyRank.transform, 2.0f,
      new TweenConfig().localPosition(
        new Vector3(MyRank.transform.localPosition.x, FriendRank.transform.localPosition.y, MyRank.transform.localPosition.z),
        false).setEaseType(EaseType.ExpoIn));
    Go.to(FriendRank.transform, 2.0f,
      new TweenConfig().localPosition(
        new Vector3(FriendRank.transform.localPosition.x, MyRank.transform.localPosition.y, FriendRank.transform.localPosition.z),
        false).setEaseType(EaseType.ExpoIn));
  }
}
