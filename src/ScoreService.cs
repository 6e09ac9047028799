/*
 * Keeps the local user's weekly and all-time high scores, plus friends' scores, in two in-memory
 * lists of FriendScore, with the local user always stored under the id "-1". LoadDataFromDisk
 * fills the lists from an encrypted JSON file when the component starts, and SaveDataToDisk writes
 * them back on pause and destroy. SetHighScore updates the cache and then uploads through
 * SetHighScoreCoroutine. GetHighScores downloads friends' scores and merges them into the cache.
 * The flag _isScorePushedToServerSucessfully survives restarts, so a failed upload is sent again
 * on resume or at the next load.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// One cached score row, serialized as Fbid and Score; the id "-1" marks the local user everywhere
/// in ScoreService.
/// </summary>
[Serializable]
public class FriendScore : IComparable<FriendScore> {
	public string Fbid;
	public int Score;

	public FriendScore() {
	}

	public FriendScore(string fbid, int score) {
		Fbid = fbid;
		Score = score;
	}
	
	//High to low
	public int CompareTo(FriendScore other) {
		// The comparison is reversed so sorting is descending: for this=5 and other=9,
		// 9.CompareTo(5) is 1, so 9 sorts first.
		return other.Score.CompareTo(Score);
	}
}

/// <summary>
/// The score service uploads the local user's high score and downloads friends's score 
/// </summary>
public class ScoreService : SolvaraMonoSingleton<ScoreService> {
	/// <summary>
	/// Appended to Application.persistentDataPath, so it needs its leading slash.
	/// </summary>
	private static readonly string SAVE_PATH = "/scoreService.dat";
	private static readonly string SET_SCORE_URL = "score/send.php";
	private static readonly string GET_SCORES_URL = "score/getRecords.php";
	/// <summary>
	/// weeksPulled echoes the request array; result is null on failure and when there are no app
	/// friends.
	/// </summary>
	public delegate void OnGetHighScoreCompleteHandler(bool success, int[] weeksPulled, FriendScore[] result);

	public delegate void OnSetHighScoreCompleteHandler(bool success);

	public event OnSetHighScoreCompleteHandler OnSetHighScoreComplete;
	public event OnGetHighScoreCompleteHandler OnGetHighScoreComplete;
	
	/// <summary>
	/// Holds only rows for _loadedWeek; SetHighScore clears it when the week rolls over.
	/// </summary>
	private List<FriendScore> _friendsWeeklyHighScore;
	private List<FriendScore> _friendsAllTimeHighScore;

	/// <summary>
	/// LoadDataFromDisk always ends by setting this to the current server week, so -1 only survives
	/// until that load.
	/// </summary>
	private int _loadedWeek = -1;
	private int _userLastWeekScore;
	/// <summary>
	/// Set false after a failed upload; it is saved to disk and makes OnApplicationPause and
	/// LoadDataFromDisk send the score again.
	/// </summary>
	private bool _isScorePushedToServerSucessfully = true;
	
	/// <summary>
	/// returns the score that's shows in the `Last Week" tab in the leaderboard. Fetched from disk
	/// </summary>
	public int UserLastWeekScore {
		get { return _userLastWeekScore; }
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<FriendScore> WeeklyHighScore {
		// Null until LoadDataFromDisk runs; the wrapper is a view over the live list, so later
		// merges show through it.
		get { return _friendsWeeklyHighScore == null ? null : _friendsWeeklyHighScore.AsReadOnly(); }
	}

	public System.Collections.ObjectModel.ReadOnlyCollection<FriendScore> AllTimeHighScore {
		get { return _friendsAllTimeHighScore == null ? null : _friendsAllTimeHighScore.AsReadOnly(); }
	}

	protected override void Awake() {
		base.Awake();
		// Keeps the service and its cache alive across scene loads.
		DontDestroyOnLoad (this); //DDOL
	}

	private IEnumerator Start () {
		if (FacebookService.Instance.IsLoggedIn) {
			// When logged in, polls every 0.5s until user data has a FacebookId, because any
			// resend started by the load puts that id in the request.
			while (!UserDataManager.Instance.IsInitialized || 
					string.IsNullOrEmpty(UserDataManager.Instance.Data.FacebookId)) {
				yield return new WaitForSeconds (0.5f);
			}
		}

		// Until this runs both lists are null, so the getters and SetHighScore would fail on them.
		LoadDataFromDisk ();
	}

	void OnApplicationPause (bool pause) {
		if (pause) {
			// Persist the cache when the app goes to the background, since it may be killed
			// without OnDestroy.
			SaveDataToDisk ();
		} else {
			if (!_isScorePushedToServerSucessfully) {
				// On resume, retries a pending upload with the cached local weekly score for the
				// loaded week.
				StartCoroutine (SetHighScoreCoroutine (_loadedWeek, GetWeeklyScoreFromDisk ("-1")));
			}
		}
	}

	protected override void OnDestroy () {
		SaveDataToDisk ();
		base.OnDestroy ();
	}

	#region Getters
	/// <summary>
	/// Gets the weekly score of local user or friends. Return -1 if it doesn't exist.
	/// </summary>
	/// <returns>The weekly score from disk.</returns>
	/// <param name="fbId">Facebook ID of the user. If set to `-1` then local user score will be returned</param>
	public int GetWeeklyScoreFromDisk (string fbId) {
		// The cache stores the local user as "-1", so the real id is mapped to it before
		// searching.
		if (fbId == UserDataManager.Instance.Data.FacebookId) {
			fbId = "-1";
		}

		// Linear search; the first row with a matching id wins.
		for (int i = 0; i < _friendsWeeklyHighScore.Count; ++i) {
			if (_friendsWeeklyHighScore [i].Fbid.Equals (fbId)) {
				return _friendsWeeklyHighScore [i].Score;
			}
		}

		// -1 means no weekly row, unlike the all-time getter, which returns 0.
		return -1;
	}

	/// <summary>
	/// Gets the all time score of local user or friends. Return 0 if it doesn't exist.
	/// </summary>
	/// <returns>The weekly score from disk.</returns>
	/// <param name="fbId">Facebook ID of the user. If set to `-1` then local user score will be returned</param>
	public int GetAllTimeScoreFromDisk (string fbId) {
		if (fbId == UserDataManager.Instance.Data.FacebookId) {
			fbId = "-1";
		}

		for (int i = 0; i < _friendsAllTimeHighScore.Count; ++i) {
			if (_friendsAllTimeHighScore [i].Fbid.Equals (fbId)) {
				return _friendsAllTimeHighScore [i].Score;
			}
		}

		return 0;
	}
	#endregion
	
	#region Disk I/O

	/// <summary>
	/// Saves the on-memory score into disk, once it has been loaded from there
	/// </summary>
	private void SaveDataToDisk() {
		// Nothing is saved before a load has filled the lists, which keeps an empty state from
		// overwriting the file.
		if (_friendsWeeklyHighScore == null) {
			return;
		}
		Hashtable dataToSave = new Hashtable(3);
		dataToSave.Add ("loadedWeek", _loadedWeek);
		dataToSave.Add ("friendsWeeklyHighScore", _friendsWeeklyHighScore);
		dataToSave.Add ("friendsAllTimeHighScore", _friendsAllTimeHighScore);
		dataToSave.Add ("userLastWeekScore", _userLastWeekScore);
		dataToSave.Add ("isScorePushedToServerSucessfully", _isScorePushedToServerSucessfully);

		string jsonStr = Newtonsoft.Json.JsonConvert.SerializeObject(dataToSave);
		EncryptedFileStream.Write(Application.persistentDataPath + SAVE_PATH, jsonStr);
	}
	
	/// <summary>
	/// Reads the score from disk and initializes all score data. Please always call this during the
	/// initialization stage.
	/// </summary>
	private void LoadDataFromDisk() {
		Debug.Log("Reading ScoreService data");
		// Null when there is no file; the defaults at the end of this method then apply.
		string jsonStr = EncryptedFileStream.Read(Application.persistentDataPath + SAVE_PATH);
		if (jsonStr != null) {
			Hashtable loadedData = Newtonsoft.Json.JsonConvert.DeserializeObject<Hashtable>(jsonStr);
			_loadedWeek = Convert.ToInt32(loadedData["loadedWeek"]);
			// A missing key or a non-array value gives null and so an empty all-time list.
			Dictionary<string, object>[] htHighScoresArray = (loadedData["friendsAllTimeHighScore"] as Newtonsoft.Json.Linq.JArray)?.ToObject<Dictionary<string, object>[]>();
			_friendsAllTimeHighScore = new List<FriendScore>(htHighScoresArray == null ? 0 : htHighScoresArray.Length);
			if (htHighScoresArray != null && htHighScoresArray.Length > 0) {
				for (int i = 0; i < htHighScoresArray.Length; ++i) {
					_friendsAllTimeHighScore.Add(new FriendScore(htHighScoresArray[i]["Fbid"] as string, Convert.ToInt32(htHighScoresArray[i]["Score"])));
				}
			}

			//If we are still on the same week as last time, use the score in cache
			if (_loadedWeek == Utility.UnixTimeToWeek (GeneralService.Instance.TryGetServerTime)) {
				htHighScoresArray = (loadedData ["friendsWeeklyHighScore"] as Newtonsoft.Json.Linq.JArray)?.ToObject<Dictionary <string, object>[]>();
				_friendsWeeklyHighScore = new List<FriendScore> (htHighScoresArray == null ? 0 : htHighScoresArray.Length);
				if (htHighScoresArray != null && htHighScoresArray.Length > 0) {
					for (int i = 0; i < htHighScoresArray.Length; ++i) {
						_friendsWeeklyHighScore.Add (new FriendScore (htHighScoresArray [i] ["Fbid"] as string,
						                              Convert.ToInt32(htHighScoresArray [i] ["Score"])));
					}
				}

				if (loadedData.ContainsKey("userLastWeekScore")) {
					_userLastWeekScore = Convert.ToInt32(loadedData ["userLastWeekScore"]);
				}

				if (loadedData.ContainsKey("isScorePushedToServerSucessfully")) {
					_isScorePushedToServerSucessfully = (bool)loadedData["isScorePushedToServerSucessfully"];
				}

				// Only a positive unsent score is uploaded, and only while logged in.
				if (FacebookService.Instance.IsLoggedIn && !_isScorePushedToServerSucessfully) {
					int scoreCached = GetWeeklyScoreFromDisk ("-1");
					if (scoreCached > 0) {
						StartCoroutine (WaitForFacebookBeforeSendScore (_loadedWeek, scoreCached));
					}
				}
			}
			//the week had rolled over, the score is now last week's score
			else if (_loadedWeek == Utility.UnixTimeToWeek (GeneralService.Instance.TryGetServerTime) - 1)
			{
				// Saved week 41 and current week 42: the weekly rows are not restored, and only
				// the local "-1" score is kept as last week's score. A gap of two or more weeks
				// takes neither branch, so last week's score stays 0.
				htHighScoresArray = (loadedData ["friendsWeeklyHighScore"] as Newtonsoft.Json.Linq.JArray)?.ToObject<Dictionary <string, object>[]>();
				if (htHighScoresArray != null && htHighScoresArray.Length > 0) {
					for (int i = 0; i < htHighScoresArray.Length; ++i) {
						if (htHighScoresArray [i] ["Fbid"].Equals ("-1")) {
							_userLastWeekScore = Convert.ToInt32(htHighScoresArray [i] ["Score"]);
							break;
						}
					}
				}

				//If last week score on disk isn't even uploaded to server, then upload it now.
				if (FacebookService.Instance.IsLoggedIn) {
					// Read into a local, defaulting to true, so a file without the key starts no
					// upload and the field keeps its own value.
					bool isScorePushedToServerSucessfully = true;
					if (loadedData.ContainsKey("isScorePushedToServerSucessfully")) {
						isScorePushedToServerSucessfully = (bool)loadedData["isScorePushedToServerSucessfully"];
					}

					if (!isScorePushedToServerSucessfully && _userLastWeekScore > 0) {
						StartCoroutine (WaitForFacebookBeforeSendScore (_loadedWeek, _userLastWeekScore));
					}
				}
			}
		}

		// Covers a missing file and any week rollover: the list starts with one local row at 0.
		if (_friendsWeeklyHighScore == null) {
			_friendsWeeklyHighScore = new List<FriendScore>();
			_friendsWeeklyHighScore.Add(new FriendScore("-1", 0));
		}

		if (_friendsAllTimeHighScore == null) {
			_friendsAllTimeHighScore = new List<FriendScore>();
			_friendsAllTimeHighScore.Add (new FriendScore ("-1", 0));
		}

		// Stamps the current week so the next save records it.
		_loadedWeek = Utility.UnixTimeToWeek(GeneralService.Instance.TryGetServerTime);
	}

	private IEnumerator WaitForFacebookBeforeSendScore(int week, int score) {
		// Polls every 0.5s; the upload starts only once login is reported.
		while (!FacebookService.Instance.IsLoggedIn) {
			yield return new WaitForSeconds (0.5f);
		}
		
		StartCoroutine (SetHighScoreCoroutine (week, score));
	}
	#endregion
	
	#region Web I/O

	/// <summary>
	/// Caches and uploads the local user high score to the server. If score is lower than
	/// the current score, do not update cache and upload to server
	/// </summary>
	/// <param name="score">Score.</param>
	public void SetHighScore(int score) {
		int currentWeek = Utility.UnixTimeToWeek (GeneralService.Instance.TryGetServerTime);
		string fbId = "-1"; //We use "-1" to denote the local user

		// If the cache is one week old, the local weekly score becomes last week's score and the
		// weekly rows are dropped before the new score goes in.
		if (_loadedWeek == currentWeek - 1) {
			_userLastWeekScore = GetWeeklyScoreFromDisk ("-1");
			_friendsWeeklyHighScore.Clear ();
			_loadedWeek = currentWeek;
		}

		bool localUserExist = false;
		for (int i = 0; i < _friendsWeeklyHighScore.Count; ++i) {
			if (_friendsWeeklyHighScore [i].Fbid == fbId) {
				// An equal score also returns early, so nothing is uploaded, the all-time row is
				// untouched and no event fires.
				if (_friendsWeeklyHighScore[i].Score >= score) {
					// New score lower than the old score, don't update it. Otherwise the leaderboard
					// will look like it's resetting the high score when the user is actually
					// playing worse than the high score.
					return;
				} else {
					_friendsWeeklyHighScore [i].Score = score;
				}
				localUserExist = true;
				break;
			}
		}
		
		if (!localUserExist) {
			_friendsWeeklyHighScore.Add(new FriendScore(fbId, score));
		}
		
		localUserExist = false;
		for (int i = 0; i < _friendsAllTimeHighScore.Count; ++i) {
			if (_friendsAllTimeHighScore [i].Fbid == fbId) {
				// The all-time row keeps the larger value, e.g. stored 300 and new 250 stays 300.
				_friendsAllTimeHighScore [i].Score = Mathf.Max(score, _friendsAllTimeHighScore[i].Score);
				localUserExist = true;
				break;
			}
		}
		
		if (!localUserExist) {
			_friendsAllTimeHighScore.Add (new FriendScore (fbId, score));
		}
		
		// Offline, only the cache changes; the push flag is left as it was, so no resend is
		// queued.
		if(!FacebookService.Instance.IsLoggedIn) {
			return;
		}
		
		// Uploads the new score for the current week, not whatever the cache held.
		StartCoroutine(SetHighScoreCoroutine(currentWeek, score));
	}
	
	/// <summary>
	/// Uploads the high score of local user to the the server. Note that SetHighScore() over-writes disk cache
	/// while SetHightScoreCoroutine only handles pushing to the server.
	/// </summary>
	/// <returns>The high score coroutine.</returns>
	/// <param name="week">Week that the score is set. Ex. 0 for all time, etc</param>
	/// <param name="score">Score.</param>
	private IEnumerator SetHighScoreCoroutine(int week, int score) {
		WWWForm form = new WWWForm();

		// Two records are sent: the given week with the given score, and week 0 with the cached
		// all-time score.
		Hashtable[] dataToSend = new Hashtable[2];
		Hashtable ht = new Hashtable(3);
		ht.Add("fbid", UserDataManager.Instance.Data.FacebookId);
		ht.Add("week", week);
		ht.Add("score", score);
		dataToSend[0] = ht;

		
		ht = new Hashtable(3);
		ht.Add("fbid", UserDataManager.Instance.Data.FacebookId);
		ht.Add("week", 0);
		ht.Add("score", GetAllTimeScoreFromDisk("-1"));
		dataToSend[1] = ht;
		
		// A fresh IV for each request; the hash over payload, IV and key lets the server check the
		// fields together.
		string iv = SolvaraAES.Instance.GenerateEncryptionVectorString ();
		string load = SolvaraAES.Instance.Encrypt (Newtonsoft.Json.JsonConvert.SerializeObject(dataToSend), iv);
		form.AddField ("load", load);
		form.AddField ("iv", iv);
		form.AddField ("hash", Md5.Sum(load + iv + SolvaraAES.Instance.GetDefaultEncryptionKey()));

		string path = WwwUtility.AddServerUrl (SET_SCORE_URL);
		bool successfulOperation = false;
		// The callback returns true to stop the retries; a transport error or a body starting with
		// "false" counts as a failure.
		yield return StartCoroutine (WwwUtility.RepeatIfUnsucessfulCoroutine (path, form, delegate (WWW www) {
			if (www.error != null) {
				Debug.LogWarning ("SetHighScoreCoroutine Error! Retrying..\n" + www.error + "\n" + www.text);
			} else if (www.text != null && www.text.StartsWith("false")) {
				Debug.LogWarning ("SetHighScoreCoroutine Error! server returns " + www.text);
			} else {
				successfulOperation = true;
				Debug.Log ("SetHighScoreCoroutine complete " + www.text);
				return true;
			}
			return false;
		}));

		//Do not clear or modify local high score when server fails because server might come back online and
		//we need to retry updating server so the friends' leaderboard are up-to-date
		if (!successfulOperation) {
			// The flag drives the resend on resume or next load, and it is saved on pause and
			// destroy.
			_isScorePushedToServerSucessfully = false;
			Debug.LogWarning ("SetHighScoreCoroutine Error after multiple retries!");
		} else {
			_isScorePushedToServerSucessfully = true;
		}

		// Raised once, after the last try, with the final outcome.
		if (OnSetHighScoreComplete != null) {
			OnSetHighScoreComplete.Invoke (successfulOperation);
		}
	}
	
	/// <summary>
	/// Get the high score for friends in the given week. If success, GetHighScoreCompleteHandler
	/// will be called.
	/// </summary>
	/// <param name="weeksToPull">Weeks to pull. Ex - Week 0 == all time, etc.</param>
	public void GetHighScores(int[] weeksToPull) {
		// Not logged in: the failure event fires at once and no request is made.
		if (!FacebookService.Instance.IsLoggedIn) {
			if (OnGetHighScoreComplete != null)
			{
				OnGetHighScoreComplete(false, null, null);
			}
			return;
		}
		
		StartCoroutine(GetHighScoresCoroutine(weeksToPull));
	}
	
	/// <summary>
	/// Downloads the high scores from server. If success, the result will be sent as an event to GetHightScoreCompleteHandler.
	/// If unsuccess, all old score in the disk will be returned instead.
	/// </summary>
	/// <returns>The high scores coroutine.</returns>
	/// <param name="weeksToPull">Array of weeks to pull the scores from. If there are duplicates, they will all be sent as RC event</param>
	private IEnumerator GetHighScoresCoroutine(int[] weeksToPull) {
		// No app friends: reported as success with a null result and no request.
		if (FacebookService.Instance.FbAppFriends.Count <= 0) {
			if (OnGetHighScoreComplete != null) {
				OnGetHighScoreComplete.Invoke(true, weeksToPull, null);
			}
			yield break;
		}
		
		if (weeksToPull == null || weeksToPull.Length <= 0) {
			// Thrown inside the coroutine, so it only comes after the friends check.
			throw new NotImplementedException ();
		}
		
		WWWForm form = new WWWForm ();
		StringBuilder sb = new StringBuilder ();
		// Own id first, then each friend id, e.g. "A,B,C".
		sb.Append (UserDataManager.Instance.Data.FacebookId);
		foreach (string key in FacebookService.Instance.FbAppFriends.Keys) {
			sb.Append ("," + key);
		}
		string fbidsStr = sb.ToString ();
		form.AddField ("fbids", fbidsStr);

		// E.g. {0, 42} becomes "0,42"; index 0 is read unguarded, hence the check above.
		string weeksStr = weeksToPull [0].ToString ();
		for (int i = 1; i < weeksToPull.Length; ++i) {
			weeksStr += ("," + weeksToPull [i]);
		}
		form.AddField ("weeks", weeksStr);
		
		string iv = SolvaraAES.Instance.GenerateEncryptionVectorString ();
		form.AddField ("iv", iv);
		// The IV is sent in clear and used again below to decrypt the reply.
		form.AddField ("hash", Md5.Sum (fbidsStr + weeksStr + iv + SolvaraAES.Instance.GetDefaultEncryptionKey ()));

		string path = WwwUtility.AddServerUrl (GET_SCORES_URL);
		// Counts callback calls so the failure event fires only on the MaxTries-th failure, giving
		// the caller exactly one result.
		int numTries = 0; //The failure event is raised only after the last try
		yield return StartCoroutine (WwwUtility.RepeatIfUnsucessfulCoroutine (path, form, delegate (WWW www) {
			++numTries;
			if (www.error != null) {
				Debug.LogWarning ("GetHighScoresCoroutine Error! Retrying..\n" + www.error + "\n" + www.text);
				if (numTries == WwwUtility.MaxTries && OnGetHighScoreComplete != null) {
					OnGetHighScoreComplete.Invoke (false, weeksToPull, null);
				}
			} else if (www.text.StartsWith("error")) {
				Debug.LogWarning ("GetHighScoresCoroutine Error! server returns " + www.text);
				if (numTries == WwwUtility.MaxTries && OnGetHighScoreComplete != null) {
					OnGetHighScoreComplete.Invoke (false, weeksToPull, null);
				}
			} else {
				Debug.Log ("GetHighScoresCoroutine complete " + www.text);
				// The reply is decrypted with this request's IV; week and score arrive as strings
				// and are parsed with int.Parse.
				Hashtable[] dataReceived = Newtonsoft.Json.JsonConvert.DeserializeObject<Hashtable[]>(SolvaraAES.Instance.Decrypt (www.text, iv));
				FriendScore[] ret = new FriendScore[dataReceived == null ? 0 : dataReceived.Length];
				if (dataReceived != null) {
					for (int i = 0; i < dataReceived.Length; ++i) {
						Hashtable ht = dataReceived [i];
						string _fbid = ht ["fbid"] as string;
						int _week = int.Parse (ht ["week"] as string);
						int _score = int.Parse (ht ["score"] as string);
						// Maps the local user's row to "-1" so it lands on the cached local entry.
						if (_fbid.Equals (UserDataManager.Instance.Data.FacebookId)) {
							_fbid = "-1";
						}
						ret [i] = new FriendScore (_fbid, _score);
	
						// Only rows for the cached week update the weekly list; a row for week 41
						// while week 42 is loaded appears only in the returned array.
						if (_week > 0 && _week == _loadedWeek) {
							// weekly score that belongs to current week
							// `this' friend score already exists, replace it
							bool hsExists = false;
							for (int j = 0; j < _friendsWeeklyHighScore.Count; ++j) {
								if (_friendsWeeklyHighScore [j].Fbid.Equals (_fbid)) {
									_friendsWeeklyHighScore [j].Score = _score;
									hsExists = true;
									break;
								}
							}
							if (!hsExists) {
								_friendsWeeklyHighScore.Add (new FriendScore (_fbid, _score));
							}
						} else if (_week == 0) {
							//All time score
							//`this' friend score already exists, replace it
							bool hsExists = false;
							// The server value replaces the cached all-time score even when it is
							// lower.
							for (int j = 0; j < _friendsAllTimeHighScore.Count; ++j) {
								if (_friendsAllTimeHighScore [j].Fbid.Equals (_fbid)) {
									_friendsAllTimeHighScore [j].Score = _score;
									hsExists = true;
									break;
								}
							}
							if (!hsExists) {
								_friendsAllTimeHighScore.Add (new FriendScore (_fbid, _score));
							}
						}
					}
				}

				if (OnGetHighScoreComplete != null) {
					// ret holds every row in server order, unsorted and not filtered by week.
					OnGetHighScoreComplete.Invoke (true, weeksToPull, ret);
				}
				return true;
			}
			return false;
		}));
	}
	#endregion
}
