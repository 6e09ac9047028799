/*
 * Keeps the player's Facebook session, friend names, leaderboard scores and profile pictures for
 * the game in one instance that outlives scene loads. Start waits for the user data store, then
 * initializes the Facebook SDK. A returning player is logged in, and data flows through RequestMe,
 * then RequestFacebookAppFriends, then RequestScores, each started from the previous one's
 * callback. A player who never signed in instead gets a local board of AI scores plus their own
 * under id "-1". _friendsName and _friendsScore are the shared state the requests fill and the
 * properties expose, and pictures are cached as JPG files under the persistent data path.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using Newtonsoft.Json;
using Ucss;
using System.IO;

public class FacebookService : SolvaraMonoSingleton<FacebookService>
{
    /// <summary>
    /// Age in days after which a cached picture is fetched again; the check is strictly greater, so
    /// a file 7.5 days old is refetched but one exactly 7 days old is not.
    /// </summary>
    private static readonly int PHOTO_EXPIRY_DAYS = 7;
    private static readonly string APP_ID = "YOUR_FACEBOOK_APP_ID";

    public bool IsLoggedIn
    {
        get
        {
            return FB.IsLoggedIn;
        }
    }

    public bool HasLoggedInBefore
    {
        get
        {
            return UserDataManager.Instance.Data.IsSignedInFacebook;
        }
    }

    public bool IsDoneRequestingData
    {
        get
        {
            // Each start-up path here sets both flags: the offline branches set them together,
            // while the online path sets one in RequestFacebookAppFriends and the other in either
            // callback of RequestScores.
            return _doneRequestingAppFriends && _doneRequestingScores;
        }
    }

    public string FacebookId
    {
        get
        {
            return UserDataManager.Instance.Data.FacebookId;
        }
    }

    public string FacebookName
    {
        get
        {
            return UserDataManager.Instance.Data.FacebookName;
        }
    }

    /// <summary>
    /// Returns the live dictionary, so callers see entries that later requests add.
    /// </summary>
    public Dictionary<string, string> FbAppFriends
    {
        get
        {
            return _friendsName;
        }
    }

    public List<FBFriendScore> FbFriendScores
    {
        get
        {
            return _friendsScore;
        }
    }

    protected override void Awake()
    {
        base.Awake();
        // Keeps the service across scene loads so the cached friends, scores and in-flight picture
        // ids persist.
        DontDestroyOnLoad(gameObject);
    }

    private IEnumerator Start()
    {
        // FB.Init's callback reads and writes UserDataManager data, so init waits until that store
        // reports ready, checking once per frame.
        while (!UserDataManager.Instance.IsInitialized)
        {
            yield return null;
        }

        FB.Init(delegate
        {
            // The OR-assign lets an active session mark the player signed in, but an inactive one
            // never clears a stored sign-in.
            UserDataManager.Instance.Data.IsSignedInFacebook |= IsLoggedIn;

            Debug.Log("HasLoggedInBefore: " + HasLoggedInBefore);
            Debug.Log("IsLoggedIn: " + IsLoggedIn);

            if (HasLoggedInBefore)
            {
                if (!IsLoggedIn)
                {
                    // A player who signed in before but whose session was not restored is asked to
                    // log in again, and the result goes through OnLoginCallback.
                    Login(OnLoginCallback);
                }
                else
                {
                    OnLoginCallback(true);
                }
            }
            else
            { 
                // The offline board uses the AI players under their indices "0", "1" and so on,
                // plus the local high score under "-1", sorted with FBFriendScore's own
                // comparison.
                for (int i = 0; i < AIPlayersData.Instance.NumAI; i++)
                {
                    _friendsScore.Add(new FBFriendScore(i.ToString(), AIPlayersData.Instance.GetAIHighscore(i)));
                }

                _friendsScore.Add(new FBFriendScore("-1", UserDataManager.Instance.Data.HighScore));
                _friendsScore.Sort();

                // The "Me" entry is seen by readers of FbAppFriends; GetNameFromMemory answers
                // "-1" from FacebookName before it consults this dictionary.
                _friendsName["-1"] = "Me";



                _doneRequestingAppFriends = _doneRequestingScores = true;
            }

        });
    }

    /// <summary>
    /// The branch depends on the stored sign-in flag and the live session, not on the argument.
    /// With both, the three requests run one after another through nested callbacks, so
    /// RequestScores sends the ids the first two gathered; otherwise the same offline board as in
    /// Start is built.
    /// </summary>
    private void OnLoginCallback(bool success)
    {
        if (HasLoggedInBefore && IsLoggedIn)
        {
            RequestMe(delegate(bool requestMeSuccess)
            {
                RequestFacebookAppFriends(delegate(bool requestFacebookAppFriendsSuccess)
                {
                    RequestScores();
                });
            });
        }
        else
        {
            for (int i = 0; i < AIPlayersData.Instance.NumAI; i++)
            {
                _friendsScore.Add(new FBFriendScore(i.ToString(), AIPlayersData.Instance.GetAIHighscore(i)));
            }

            _friendsScore.Add(new FBFriendScore("-1", UserDataManager.Instance.Data.HighScore));
            _friendsScore.Sort();

            _friendsName["-1"] = "Me";

            _doneRequestingAppFriends = _doneRequestingScores = true;
        }
    }

    /// <summary>
    /// Resolves a display name. The player's own id or "-1" gives the stored FacebookName, any
    /// other id is looked up in _friendsName, and an unknown id gives an empty string. fbid must
    /// not be null, since Equals is called on it.
    /// </summary>
    public string GetNameFromMemory(string fbid)
    {
        if (fbid.Equals(FacebookId) || fbid.Equals("-1"))
        {
            return FacebookName;
        }

        string result = string.Empty;

        if (_friendsName != null && _friendsName.TryGetValue(fbid, out result))
        {
            return result;
        }

        return result;
    }

    #region Saved Requests
    private string _facebookName;
    /// <summary>
    /// Maps Facebook id to display name. RequestMe and RequestFacebookAppFriends fill it, and its
    /// keys, minus those starting with "-", are the ids RequestScores asks the server for.
    /// </summary>
    private Dictionary<string, string> _friendsName = new Dictionary<string, string>();
    /// <summary>
    /// Leaderboard entries, re-sorted after each change; RequestScores replaces the whole list with
    /// the server's answer plus AI entries.
    /// </summary>
    private List<FBFriendScore> _friendsScore = new List<FBFriendScore>();

    private bool _doneRequestingAppFriends = false;
    private bool _doneRequestingScores = false;
    #endregion

    #region Requests
    public delegate void OnRequestCompleteDelegate(bool success);
    /// <summary>
    /// The callback receives the resolved id, with "-1" already replaced by the player's id, and
    /// the downloaded texture, or null on failure.
    /// </summary>
    public delegate void OnRequestPhotoCompleteDelegate(bool success, string fbid, Texture2D texture);
    #endregion

    public void Login(OnRequestCompleteDelegate onComplete = null)
    {
        FB.LogInWithPublishPermissions(new string[] { "publish_actions" }, delegate(ILoginResult result)
        {
            bool success = !result.Cancelled && result.Error == null;
            if (success)
            {
                // The user id is taken from the raw JSON of the login result, and only its
                // "user_id" key is read.
                var dict = JsonConvert.DeserializeObject<Hashtable>(result.RawResult);
                UserDataManager.Instance.Data.FacebookId = dict["user_id"] as string;
            }
            else
            {
                Debug.LogWarning(result.Error);
            }

            // With no callback given, a successful login marks the player signed in first and falls
            // through to OnLoginCallback(true), which then requests the online data.
            if (onComplete != null)
            {
                onComplete(success);
            }
            else if (success)
            {
                UserDataManager.Instance.Data.IsSignedInFacebook = true;
                OnLoginCallback(true);
            }

            // This flag is set only after onComplete has run, so a callback that reads
            // HasLoggedInBefore on a first login still sees the old value.
            if (success)
            {
                UserDataManager.Instance.Data.IsSignedInFacebook = true;
            }
        });
    }

    public void RequestMe(OnRequestCompleteDelegate onComplete = null)
    {
        // Fetches the logged-in profile. Only the name is read; it is stored and mirrored into
        // _friendsName under the stored id. onComplete receives true whether or not a name came
        // back, so the chain in OnLoginCallback goes on regardless.
        FB.API("/me", HttpMethod.GET, delegate(IGraphResult result)
        {
            Debug.Log("RequestMe: " + result.RawResult);

            IDictionary<string, object> dict = result.ResultDictionary;

            if (dict != null && dict.ContainsKey("name"))
            {
                UserDataManager.Instance.Data.FacebookName = dict["name"] as string;
                _friendsName[UserDataManager.Instance.Data.FacebookId] = UserDataManager.Instance.Data.FacebookName;
            }

            if (onComplete != null)
            {
                onComplete(true);
            }
        }, null);
    }

    public void RequestFacebookAppFriends(OnRequestCompleteDelegate onComplete = null)
    {
        // Each friend entry's id and name are copied into _friendsName, overwriting an existing
        // name for that id; entries whose id is not a string are skipped.
        FB.API("/me/friends", HttpMethod.GET, delegate(IGraphResult result)
        {
            IDictionary<string, object> dict = result.ResultDictionary;

            List<object> data = dict != null && dict.ContainsKey("data") ? dict["data"] as List<object> : null;
            lock (_friendsName)
            {
                if (data != null)
                {
                    for (int i = 0; i < data.Count; i++)
                    {
                        Dictionary<string, object> myDict = data[i] as Dictionary<string, object>;

                        string myFbId = myDict["id"] as string;
                        if (myFbId != null)
                        {
                            if (_friendsName.ContainsKey(myFbId))
                            {
                                _friendsName[myFbId] = myDict["name"] as string;
                            }
                            else
                            {
                                _friendsName.Add(myFbId, myDict["name"] as string);
                            }
                        }
                    }
                }
            }

            Debug.Log("RequestFacebookAppFriends complete. Total: " + _friendsName.Count);

            // Set even when the response had no data, so IsDoneRequestingData can still turn true
            // after a failed request.
            _doneRequestingAppFriends = true;

            if (onComplete != null)
            {
                onComplete(true);
            }
        }, null);
    }

    #region Photo Functions
    /// <summary>
    /// Holds ids whose picture download is in flight. A second request for the same id returns at
    /// once without calling its onComplete, and the id is removed in both the success and the error
    /// callback.
    /// </summary>
    HashSet<string> _pullFbPictureIdsCurrentlyRunning = new HashSet<string>();

    /// <summary>
    /// Returns a new texture from the cached file, or null when none is cached. A stale file still
    /// returns its old bytes this time, while a background refetch replaces it for later reads.
    /// </summary>
    public Texture2D GetFacebookPictureFromDisk(string facebookId = null)
    {
        // "-1" or no id stands for the local player, so the picture is read from the file named
        // after the stored id.
        if (facebookId == null || facebookId.Equals("-1"))
        {
            facebookId = FacebookId;
        }

        string path = Application.persistentDataPath + "/Fb/" + facebookId + ".jpg";

        //	Check for the file existence.
        if (!File.Exists(path))
        {
            return null;
        }

        FileStream file = new FileStream(path, FileMode.Open);
        //	Get the texture out.
        byte[] byteArray = new byte[file.Length];
        file.Read(byteArray, 0, (int)file.Length);
        file.Close();

        RequestPictureIfOld(facebookId, path);

        // The 128x128 size is only the starting size; LoadImage resizes the texture to the stored
        // image.
        Texture2D result = new Texture2D(128, 128, TextureFormat.RGB24, false);
        result.LoadImage(byteArray);

        return result;
    }

    /// <summary>
    /// Age is the file's creation time measured against local time. For example, a file created 8
    /// days ago gives TotalDays 8, which is over 7, and starts a download with no callback.
    /// </summary>
    void RequestPictureIfOld(string facebookId, string path)
    {
        DateTime currTime = DateTime.Now;
        DateTime fileCreatedTime = File.GetCreationTime(path);
        TimeSpan difference = currTime - fileCreatedTime;
        if (difference.TotalDays > PHOTO_EXPIRY_DAYS)
        {
            print("Repull photo: " + facebookId);
            RequestFacebookPicture(facebookId);
        }
    }

    /// <summary>
    /// Encodes at JPG quality 75 and writes to Fb/&lt;id&gt;.jpg, the path
    /// GetFacebookPictureFromDisk reads. The directory is created on first save, and an existing
    /// file is deleted before the new one is written.
    /// </summary>
    void SaveFacebookPictureToDisk(string facebookId, Texture2D texture)
    {
        var encoder = new JPGEncoder(texture, 75f);
        encoder.doEncoding();
        var dataToSave = encoder.GetBytes();

        var destination = Application.persistentDataPath + "/Fb/" + facebookId + ".jpg";
        var directory = System.IO.Path.GetDirectoryName(destination);

        System.IO.Directory.CreateDirectory(directory);

        if (System.IO.File.Exists(destination))
        {
            System.IO.File.Delete(destination);
        }

        FileStream file = new FileStream(destination, FileMode.Create);
        file.Write(dataToSave, 0, dataToSave.Length);
        file.Close();
    }

    /// <summary>
    /// Downloads a 128x128 profile picture, caches it on disk and passes the texture to onComplete.
    /// "-1" is replaced first so that the cache file and the in-flight set use the real id.
    /// </summary>
    public void RequestFacebookPicture(string facebookId, OnRequestPhotoCompleteDelegate onComplete = null)
    {
        if (facebookId.Equals("-1"))
        {
            facebookId = FacebookId;
        }

        if (_pullFbPictureIdsCurrentlyRunning.Contains(facebookId))
        {
            return;
        }


        _pullFbPictureIdsCurrentlyRunning.Add(facebookId);
        var url = string.Format("https://graph.facebook.com/{0}/picture?width=128&height=128", facebookId);

        UCSS.HTTP.GetTexture(url,
            delegate (Texture2D texture, string transactionId)
            {
                SaveFacebookPictureToDisk(facebookId, texture);
                _pullFbPictureIdsCurrentlyRunning.Remove(facebookId);

                if (onComplete != null)
                {
                    onComplete(true, facebookId, texture);
                }
            }, delegate (string error, string transactionId)
            {
                Debug.LogWarning("GetFacebookPictureCoroutine failed.");

                if (onComplete !=null)
                {
                    onComplete(false, facebookId, null);
                }

                _pullFbPictureIdsCurrentlyRunning.Remove(facebookId);
            });
    }
    #endregion
    #region Score Functions
    /// <summary>
    /// Records a new score, and the stored high score only rises. Offline players get their "-1"
    /// entry raised. Players with an id post the score and raise their own entry, and onComplete
    /// gets true without waiting for the server.
    /// </summary>
    public void SendScore(int score, OnRequestCompleteDelegate onComplete = null)
    {
        UserDataManager.Instance.Data.HighScore = Mathf.Max(UserDataManager.Instance.Data.HighScore, score);

        if (!UserDataManager.Instance.Data.IsSignedInFacebook) 
        {
            for (int i = 0; i < _friendsScore.Count; ++i)
            {
                if (_friendsScore[i].fbid.Equals("-1"))
                {
                    _friendsScore[i].score = Mathf.Max(_friendsScore[i].score, score);
                    break;
                }
            }
            _friendsScore.Sort();
        }

        // With no id, or an id starting with "-", nothing is sent to the server, and onComplete
        // gets false.
        if (UserDataManager.Instance.Data.FacebookId == null || UserDataManager.Instance.Data.FacebookId.StartsWith("-"))
        {
            if (onComplete != null)
            {
                onComplete(false);
            }

            return;
        }

        Hashtable myTable = new Hashtable();
        myTable.Add("fbId", UserDataManager.Instance.Data.FacebookId);
        myTable.Add("score", score);

        WWWForm postForm = new WWWForm();
        // Each request gets a fresh IV, sent beside the encrypted JSON in the "iv" field.
        string iv = SolvaraAES.Instance.GenerateEncryptionVectorString();
        Debug.Log(JsonConvert.SerializeObject(myTable));
        postForm.AddField("data", SolvaraAES.Instance.Encrypt(JsonConvert.SerializeObject(myTable), iv));
        postForm.AddField("iv", iv);

        // The server reply is ignored, and the local board is updated right away instead of after
        // the post returns.
        UCSS.HTTP.PostForm(GameGlobals.ServerUrl + "/score/send.php", postForm, delegate (string text, string transactionId)
        {
        });

        for (int i = 0; i < _friendsScore.Count; ++i)
        {
            if (_friendsScore[i].fbid.Equals(UserDataManager.Instance.Data.FacebookId))
            {
                _friendsScore[i].score = Mathf.Max(_friendsScore[i].score, score);
                break;
            }
        }

        _friendsScore.Sort();

        if (onComplete != null)
        {
            onComplete(true);
        }
    }

    /// <summary>
    /// Asks the server for the scores of the player and every known friend. The player's name is
    /// added to _friendsName first when the id is longer than four characters, so their id is among
    /// those sent, and ids starting with "-" are left out.
    /// </summary>
    public void RequestScores(OnRequestCompleteDelegate onComplete = null)
    {
        if (UserDataManager.Instance.Data.FacebookId != null && UserDataManager.Instance.Data.FacebookId.Length > 4)
        {
            _friendsName[UserDataManager.Instance.Data.FacebookId] = UserDataManager.Instance.Data.FacebookName;
        }

        WWWForm myForm = new WWWForm();

        List<string> fbIdsToSend = new List<string>();
        foreach (var pair in _friendsName)
        {
            if (pair.Key.StartsWith("-"))
            {
                continue;
            }

            fbIdsToSend.Add(pair.Key);
        }

        string iv = SolvaraAES.Instance.GenerateEncryptionVectorString();
        Debug.Log(JsonConvert.SerializeObject(fbIdsToSend));
        myForm.AddField("data", SolvaraAES.Instance.Encrypt(JsonConvert.SerializeObject(fbIdsToSend), iv));
        myForm.AddField("iv", iv);

        UCSS.HTTP.PostForm(GameGlobals.ServerUrl + "/score/getRecords.php", myForm, delegate (string text, string transactionId)
        {
            // The reply is decrypted with the IV captured for this request, so each reply is read
            // with its own request's vector.
            string decryptedText = SolvaraAES.Instance.Decrypt(text, iv);
            Debug.Log(decryptedText);

            _friendsScore = JsonConvert.DeserializeObject<List<FBFriendScore>>(decryptedText);

            for (int i = 0; i < _friendsScore.Count; ++i )
            {
                if (_friendsScore[i].fbid.Equals(UserDataManager.Instance.Data.FacebookId))
                {
                    // A server score above the local high score raises it, and a lower one leaves
                    // it unchanged.
                    UserDataManager.Instance.Data.HighScore = Mathf.Max(UserDataManager.Instance.Data.HighScore, _friendsScore[i].score);
                    break;
                }
            }

            // AI entries are appended to the server list, so the board mixes AI index ids with
            // Facebook ids.
            for (int i = 0; i < AIPlayersData.Instance.NumAI; i++)
            {
                _friendsScore.Add(new FBFriendScore(i.ToString(), AIPlayersData.Instance.GetAIHighscore(i)));
            }

            _friendsScore.Sort();

            _doneRequestingScores = true;

            if (onComplete != null)
            {
                onComplete(true);
            }

        }, delegate(string error, string transactionId)
        {
            Debug.Log(error);
            // On failure the flag is still set so IsDoneRequestingData can turn true, and the
            // previous board stays in place.
            _doneRequestingScores = true;

            if (onComplete != null)
            {
                onComplete(false);
            }
        });
    }
    #endregion

    public void ShareScreenshot()
    {
        StartCoroutine(ShareScreenshotCoroutine());
    }

    /// <summary>
    /// Waiting for the end of the frame lets ReadPixels read the fully rendered screen before it is
    /// encoded as JPEG and saved.
    /// </summary>
    private IEnumerator ShareScreenshotCoroutine()
    {
        yield return new WaitForEndOfFrame();

        var screenTexture = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, true);
        screenTexture.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        screenTexture.Apply();

        byte[] dataToSave = screenTexture.EncodeToJPG();

        var destination = System.IO.Path.Combine(Application.persistentDataPath, "SpellWords.png");
        var text = "#SpellWords";

        System.IO.File.WriteAllBytes(destination, dataToSave);

        if (!Application.isEditor)
        {

            AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
            AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
            intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));

            AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
            AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "file://" + destination);
            intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_STREAM"), uriObject);
            intentObject.Call<AndroidJavaObject>("setType", "image/jpeg");

            AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivity.Call("startActivity", intentObject);
        }
    }

    /// <summary>
    /// Opens the share dialog with the game link. onComplete is invoked only when the share is
    /// neither cancelled nor failed, and then with true.
    /// </summary>
    public void SendInvitations(OnRequestCompleteDelegate onComplete)
    {
        FB.ShareLink(new Uri("http://spellwords.example/index.php/apps/spell-words/"), "Spellwords", "Join me in Spellwords!", callback: delegate (IShareResult result)
        {
            if (!result.Cancelled && result.Error == null)
            {
                if (onComplete != null)
                {
                    onComplete(!result.Cancelled && result.Error == null);
                }
            }
        });
    }
}
