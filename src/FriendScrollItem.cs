/*
 * One leaderboard row that shows a name, rank, score text and profile photo. Photos load
 * asynchronously, and _loadingPhotoFbid holds the id the row is currently waiting for. A late
 * response for an id the row has since been reassigned away from is therefore dropped.
 */
using UnityEngine;

public class FriendScrollItem : SolvaraMonoBehaviour
{
    public tk2dTextMesh NameTextmesh;
    public tk2dTextMesh ScoreTextmesh;
    public Renderer FacebookPhoto;
    public tk2dTextMesh RankTextmesh;
    public tk2dTextMesh TimeRemainingTextMesh;
    public tk2dTextMesh BountyAmtTextMesh;
    private string _loadingPhotoFbid;

    public void SetName(string text)
    {
        NameTextmesh.text = text;
        NameTextmesh.Commit();
    }

    public void SetNameById(string fbid, int charLength = -1)
    {
        _loadingPhotoFbid = fbid;
        if (charLength < 0)
        {
            SetName(FacebookService.Instance.FbAppFriends[fbid]);
        }
        else
        {
            SetName(Utility.NameStringFormatter(FacebookService.Instance.FbAppFriends[fbid], charLength, false));
        }
    }

    public void SetDetailString(string text)
    {
        if (text == null)
        {
            text = string.Empty;
        }
        ScoreTextmesh.text = text;
        ScoreTextmesh.Commit();
    }

    public void SetPhoto(Texture2D photo)
    {
        _loadingPhotoFbid = null;
        // Setting a texture directly clears the awaited id, so a picture request still in flight
        // for this row can no longer overwrite it.
        FacebookPhoto.GetComponent<Renderer>().material.mainTexture = photo;
    }

    public void SetPhoto(string facebookId)
    {
        if (!FacebookService.Instance.IsLoggedIn)
        {
            // Without a session no request is made and the default photo is shown at once.
            FacebookPhoto.GetComponent<Renderer>().material.mainTexture = AIPlayersData.Instance.GetUserDefaultPhoto();
        }
        else
        {
            _loadingPhotoFbid = facebookId;
            FacebookService.Instance.RequestFacebookPicture(facebookId, delegate (bool success, string fbid, Texture2D texture) {
                // Rows are recycled while scrolling, so the texture is applied only if this row
                // still waits for the id that the response carries.
                if ((_loadingPhotoFbid != null) && _loadingPhotoFbid.Equals(fbid))
                {
                    FacebookPhoto.GetComponent<Renderer>().material.mainTexture = texture;
                }
            });
        }
    }

    public void SetRank(int rank)
    {
        RankTextmesh.text = rank + ".";
    }

    public void SetBountyAmt(string text)
    {
        BountyAmtTextMesh.text = text;
    }

    public string GetDetailString()
    {
        return ScoreTextmesh.text;
    }
}
