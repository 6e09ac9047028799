/*
 * Shows the results screen after a round and grants its rewards. Each time the panel is enabled,
 * it reads the finished round's score and word lists from ScoreController. It then plays a
 * new-record effect, posts the score to Facebook and game services, works out random exp and coin
 * rewards scaled by owned lab upgrades, and sets the labels and rewarded-video buttons. A job adds
 * the base rewards to the user data a second later; a finished rewarded video adds the extra share
 * and hides its button, which can reflow the layout. The word list is a fixed pool of rows reused
 * while scrolling, and disabling the panel reports which ads were taken.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using GameAnalyticsSDK;
using VoxelBusters.NativePlugins;
using UnityEngine.Advertisements;


public class GameOverPanel : MonoBehaviour
{
	public float lineDistance = 40f;
	public int numberOfLinesInOnePage = 10;
	public tk2dTextMesh lastGameScoreTextMesh;
	public tk2dTextMesh lastGameRewardText;
	public GameObject lastGameExpRewardGO;
	public GameObject highScoreGO;
	public GameObject lastGameCoinRewardGO;
	public tk2dTextMesh lastGameCoinRewardText;
	public tk2dTextMesh lastGameExpRewardText;
	public tk2dTextMesh lastGameTotalWordsFormedTextMesh;
	public GameObject totalLastGameScoreGO;
	public tk2dUIScrollableArea itemScrollbarController;
	public tk2dUIItem itemOverlay;
	public WordsFoundScrollItem defaultTemplateItem;
	public tk2dSlicedSprite containerBg;
	public AudioClip rankingUpAudioClip;
	public Transform scrollList;
	public tk2dUIItem VideoLastGameTimesTwoItem;
	public tk2dUIItem VideoLastGameOriginalItem;

	/// <summary>
	/// Parent of the row pool; its world y compared with scrollContentOriginalY gives how far the
	/// list has scrolled.
	/// </summary>
	Transform contents;
	float scrollContentOriginalY;
	WordsFoundScrollItem[] wordsListItems;


	string[] newWordsFormed;
	string[] oldWordsFormed;
	/// <summary>
	/// New words already opened in the dictionary panel this round, so SetItem keeps their new tag
	/// off when rows are refilled; recreated on each enable.
	/// </summary>
	List<string> hasSeenNewWords;

	int totalNumberofWordsFormed;

	bool initialized;
	SecuredInt expGained;
	SecuredInt coinsGained;
	/// <summary>
	/// Which button started the current rewarded video; HandleShowResult reads it, so it is set
	/// before Advertisement.Show.
	/// </summary>
	bool expAdShown;
	SecuredBool getExpFromAds;
	SecuredBool getCoinsFromAds;
	/// <summary>
	/// Saved at first enable so each later enable can undo the centring that
	/// RemoveAdsRelatedGetRewards applies.
	/// </summary>
	Vector3 videoLastGameTimesTwoItemPosition;
	Vector3 videoLastGameOriginalItemPosition;

	void OnEnable()
	{
		// OnEnable runs every time the panel is shown, so subscribing here only once keeps
		// handlers from stacking up.
		if(!initialized)
		{
			initialized = true;

			itemOverlay.OnClick += OnScrollOverlayClicked;
			itemScrollbarController.OnScroll += OnScrollBarValueChanged;

			contents = defaultTemplateItem.transform.parent;
			scrollContentOriginalY = contents.position.y;

			// The template is slot 0 and the rest are copies under the same parent, so the list
			// never holds more than one page of rows however many words there are.
			wordsListItems = new WordsFoundScrollItem[numberOfLinesInOnePage];
			wordsListItems[0] = defaultTemplateItem;
			for(int i = 1; i < numberOfLinesInOnePage; i++) {
				wordsListItems[i] = Instantiate( defaultTemplateItem );
				wordsListItems[i].transform.parent = contents;
			}
			for (int i=0; i< wordsListItems.Length; i++)
			{
				// A for loop shares one variable across iterations, so each handler needs its own
				// copy or all of them would read the final index.
				int j = i;
				wordsListItems[i].UIItem.OnClick += delegate ()
				{

					// Reads the row's text and tag at click time, because rows are reused for
					// different words as the list scrolls.
					DictionaryMeaningPanel.Instance.FillInContent(wordsListItems[j].WordTextMesh.text, 
						wordsListItems[j].NewWordTag.activeInHierarchy);
					DictionaryMeaningPanel.Instance.AnimateIn();

					hasSeenNewWords.Add(wordsListItems[j].WordTextMesh.text);
					wordsListItems[j].NewWordTag.SetActive(false);
				};
			}
			VideoLastGameTimesTwoItem.OnClick += OnWatchExpAdButtonPressed;
			VideoLastGameOriginalItem.OnClick += OnWatchAdButtonPressed;
			videoLastGameTimesTwoItemPosition = VideoLastGameTimesTwoItem.transform.localPosition;
			videoLastGameOriginalItemPosition = VideoLastGameOriginalItem.transform.localPosition;
		}
		int lastGameScore = ScoreController.TotalScore;
		// Strictly greater, so tying the stored high score does not count as a record.
		bool newHighScore = lastGameScore > UserDataManager.Instance.Data.HighScore;
		if (newHighScore) {
			var pos = lastGameScoreTextMesh.transform.position + Vector3.back * 90f;
			// With t = 3 the effect fades in over 0.45s, fades out over the last 1.5s and grows
			// from 0.3 to 1.3 over the full 3s; the pooled object is recycled when the flow ends.
			float t = 3f;
			GameObject go = ObjectPoolManager.InstantiateGO (highScoreGO, pos, Quaternion.identity);
			go.transform.position = pos;
			go.transform.localScale = new Vector3 (0.3f, 0.3f, 1f);
			var tweenFlow = new TweenFlow ();
			tweenFlow.insert (0f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively (go, t * 0.15f, 0f, 1f));
			tweenFlow.insert (0f, SolvaraGoKit.TweenTk2dInstancesAlphaRecursively (go, t * 0.5f, 0f, null, t * 0.5f));
			tweenFlow.insert (0f, Go.to (go.transform, t,
				new TweenConfig ().scale (new Vector3 (1.3f, 1.3f, 1f))
				.setEaseType (EaseType.QuadOut)));
			tweenFlow.play ();
			tweenFlow.setOnCompleteHandler(delegate (AbstractTween obj) {
				ObjectPoolManager.RecycleToPool(go);
			});
			if ((UserDataManager.Instance.Data.TotalNumOfGamesPlayed) > 1)
			{
				List<FBFriendScore> scoreDataList = FacebookService.Instance.FbFriendScores;
				FacebookService.Instance.SendScore(lastGameScore, (bool success) =>
					{
						// Takes the first friend in list order, other than the "-1" entry and the
						// player, whose score the round beat; it runs whether or not the send
						// succeeded.
						for (int i = 0; i < scoreDataList.Count; i++)
						{
							if(scoreDataList[i].fbid != "-1" &&
								scoreDataList[i].fbid != UserDataManager.Instance.Data.FacebookId)
							if (lastGameScore > scoreDataList[i].score)
							{
								tk2dUIAudioManager.Instance.Play(rankingUpAudioClip, 1f);
								RankUpPanel.Instance.AnimateIn();
								RankUpPanel.Instance.UpdateRankUp(scoreDataList[i], i, lastGameScore);
								break;
							}
						}
					});
			}
		}

		// Like the Facebook post, this needs more than one game played, and it also needs a
		// signed-in user.
		if ((UserDataManager.Instance.Data.TotalNumOfGamesPlayed) > 1 &&
			NPBinding.GameServices.LocalUser.IsAuthenticated == true)
		{
			// Posting Google Play Score
			NPBinding.GameServices.ReportScoreWithGlobalID(GameGlobals.LeaderboardId, lastGameScore, (bool _success, string _error) => {
				if (_error != null)
				{
					Debug.Log("Unable to submit score to Game services");
				}
				else
				{
					if (_success)
					{
						Debug.Log("GPGS Submit score success");
					}
				}

		});
		}

		string [] storedWords = ScoreController.NewWordsFormed;
		string [] oldStoredWords = ScoreController.OldWordsFormed;
		newWordsFormed = storedWords;
		oldWordsFormed = oldStoredWords;
		// The lists are sorted each on its own; SetItem shows all new words first, then all old
		// ones.
		Array.Sort (newWordsFormed, string.Compare);
		Array.Sort (oldWordsFormed, string.Compare);
		totalNumberofWordsFormed = oldStoredWords.Length + storedWords.Length;
		hasSeenNewWords = new List<string> (newWordsFormed.Length);

		//EXP rewards
		expGained = (int)(lastGameScore * UnityRandom.Instance.Range(0.4f, 0.5f));
		// For example, 10 words with a base of 30 and a factor of 1.8 give 30 + 18 = 48 coins;
		// zero words give zero coins.
		coinsGained = (totalNumberofWordsFormed > 0 ? UnityRandom.Instance.Range(20, 40) : 0) + (int)(totalNumberofWordsFormed * UnityRandom.Instance.Range(1.5f, 2f));

		if (UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.TripleExpUpgrade))
		{
			// The multipliers are applied before the labels and the delayed grant, so both show
			// the boosted amount.
			expGained = (int)expGained * 3;
		}
		if (UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade))
		{
			
			coinsGained = (int)coinsGained * 2;
		}

		// No ad reward is taken yet this round: the buttons an earlier round hid or centred show
		// again where they were, and the list it moved down and grew goes back.
		getExpFromAds = false;
		getCoinsFromAds = false;
		if (VideoLastGameOriginalItem.gameObject.activeSelf == false &&
			VideoLastGameTimesTwoItem.gameObject.activeSelf == false)
		{
			// Undoes the shift that RemoveAdsRelatedGetRewards applies when both buttons are
			// hidden; that shift is in place exactly when both are hidden.
			scrollList.Translate(0, 150, 0);
			containerBg.dimensions -= new Vector2(0, 150);
			itemScrollbarController.VisibleAreaLength = itemScrollbarController.VisibleAreaLength - 150;
		}
		VideoLastGameOriginalItem.gameObject.SetActive(true);
		VideoLastGameTimesTwoItem.gameObject.SetActive(true);
		VideoLastGameOriginalItem.transform.localPosition = videoLastGameOriginalItemPosition;
		VideoLastGameTimesTwoItem.transform.localPosition = videoLastGameTimesTwoItemPosition;

		// A reward already multiplied by an upgrade has no ad to offer, so its button is hidden.
		RemoveAdsRelatedGetRewards(UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade),
			UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.TripleExpUpgrade));

		TurnOnLastGameReward(lastGameScore, newHighScore, coinsGained, expGained,
			UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade),
			UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.TripleExpUpgrade));

		Job.Make(CoFirstSetRewards(expGained, coinsGained));
	}

	/// <summary>
	/// Grants the base rewards after a one second delay. Ad boosts add only the extra part on top
	/// of this. It runs as a job, so leaving the panel within that second does not cancel it.
	/// </summary>
	IEnumerator CoFirstSetRewards(int expGained, int coinsGained)
	{
		yield return new WaitForSeconds (1f);
		// The amounts come in as parameters, so HandleShowResult multiplying the fields later does
		// not change what is granted here.
		UserDataManager.Instance.Data.Exp += expGained;
		UserDataManager.Instance.Data.Coins += coinsGained;
	}

	/// <summary>
	/// Hides the button for each reward already boosted; it never shows a button again. With no
	/// button left, the list moves down 150 and grows by 150 into the freed space; with one left,
	/// both sit at x = 0 at the coin button's height.
	/// </summary>
	void RemoveAdsRelatedGetRewards(bool doubledCoin, bool tripledExp)
	{
		if (doubledCoin == true)
		{
			VideoLastGameOriginalItem.gameObject.SetActive(false);
		}

		if (tripledExp == true)
		{
			VideoLastGameTimesTwoItem.gameObject.SetActive(false);
		}
		if (VideoLastGameOriginalItem.gameObject.activeSelf == false &&
			VideoLastGameTimesTwoItem.gameObject.activeSelf == false)
		{
			scrollList.Translate(0, -150, 0);
			containerBg.dimensions += new Vector2(0, 150);
			itemScrollbarController.VisibleAreaLength = itemScrollbarController.VisibleAreaLength + 150;
		}
		else
		{
			// Exactly one button is visible, so centring the pair puts that one in the middle.
			if (VideoLastGameOriginalItem.gameObject.activeSelf != VideoLastGameTimesTwoItem.gameObject.activeSelf)
			{
				Vector3 pos = VideoLastGameOriginalItem.transform.localPosition;
				pos.x = 0;
				VideoLastGameOriginalItem.transform.localPosition = pos;
				VideoLastGameTimesTwoItem.transform.localPosition = pos;
			}
		}
	}

	void OnWatchExpAdButtonPressed()
	{
		if (Advertisement.IsReady("rewardedVideo"))
		{
			// Both buttons use the same placement and callback, so this flag is the only thing
			// telling HandleShowResult which reward to give.
			expAdShown = true;
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			DialogFloatingPanel.Instance.AnimateIn();
			DialogFloatingPanel.Instance.UpdatePanel("Ads", "Sorry, there is no ads to show at the moment.", "Ok");
		}
	}

	void OnWatchAdButtonPressed()
	{
		if (Advertisement.IsReady("rewardedVideo"))
		{
			expAdShown = false;
			var options = new ShowOptions { resultCallback = HandleShowResult };
			Advertisement.Show("rewardedVideo", options);
		}
		else
		{
			DialogFloatingPanel.Instance.AnimateIn();
			DialogFloatingPanel.Instance.UpdatePanel("Ads", "Sorry, there is no ads to show at the moment.", "Ok");
		}
	}

	void OnDisable()
	{
		// If both upgrades are owned, the exp branch below is taken.
		bool exped = UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.TripleExpUpgrade);
		bool coined = UserDataManager.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade);
		if (!exped && !coined)
		{
			if (getExpFromAds && getCoinsFromAds)
			{
				GameAnalytics.NewDesignEvent("ad:noIAP:both");
			}
			else if (getExpFromAds)
			{
				GameAnalytics.NewDesignEvent("ad:noIAP:exp");
			}
			else if (getCoinsFromAds)
			{
				GameAnalytics.NewDesignEvent("ad:noIAP:coins");
			}
			else
			{
				GameAnalytics.NewDesignEvent("ad:noIAP:none");
			}
		}
		else if (exped)
		{
			if (getCoinsFromAds)
			{
				GameAnalytics.NewDesignEvent("ad:gotExpIAP:coins");
			}
			else
			{
				GameAnalytics.NewDesignEvent("ad:gotExpIAP:none");
			}
		}
		else if (coined)
		{
			if (getExpFromAds)
			{
				GameAnalytics.NewDesignEvent("ad:gotCoinIAP:exp");
			}
			else
			{
				GameAnalytics.NewDesignEvent("ad:gotCoinIAP:none");
			}
		}
	}

	void HandleShowResult(ShowResult result)
	{
		switch (result)
		{
			case ShowResult.Finished:
				Debug.Log("The ad was successfully shown.");
				// The base was granted once, so adding twice more makes three times; with 450
				// base, 900 is added and the label reads 1350.
				if(expAdShown)
				{
					getExpFromAds = true;
					UserDataManager.Instance.Data.Exp += (int)expGained * 2;
					expGained = (int)expGained * 3;
				}
				else
				{
					getCoinsFromAds = true;
					// Adding the base once more makes double; with 48 base, 48 is added and the
					// label reads 96.
					UserDataManager.Instance.Data.Coins += (int)coinsGained;
					coinsGained = (int)coinsGained * 2;
				}
				lastGameCoinRewardGO.SetActive(getCoinsFromAds);
				lastGameExpRewardGO.SetActive(getExpFromAds);
				// As in TurnOnLastGameReward, lastGameRewardText carries coins and
				// lastGameCoinRewardText carries exp.
				lastGameRewardText.text = "+" + coinsGained.ToString();
				lastGameCoinRewardText.text = "+" + expGained.ToString("d0");
				// Hides the buttons of ads already taken; a button hidden by an upgrade stays
				// hidden.
				RemoveAdsRelatedGetRewards(getCoinsFromAds, getExpFromAds);
				break;
			// Skipped and failed videos give no reward, and the button stays so the player can try
			// again.
			case ShowResult.Skipped:
				Debug.Log("The ad was skipped before reaching the end.");
				DialogFloatingPanel.Instance.AnimateIn();
				DialogFloatingPanel.Instance.UpdatePanel("Ad", "Video must be completed to qualify for the reward", "Ok");
				break;
			case ShowResult.Failed:
				Debug.LogError("The ad failed to be shown.");
				DialogFloatingPanel.Instance.AnimateIn();
				DialogFloatingPanel.Instance.UpdatePanel("Ad", "Video must be completed to qualify for the reward", "Ok");
				break;
		}
	}

	void OnScrollOverlayClicked() 
	{
		MainMenuSceneManager.Instance.SwitchScreens(MainMenuSceneManager.Screens.Play);
	}

	void OnScrollBarValueChanged(tk2dUIScrollableArea area) {
		if(!gameObject.activeInHierarchy)
			return;
		int lineNumber = (int) ((contents.position.y - scrollContentOriginalY) / lineDistance);


		SetItem(lineNumber, false);
	}


	/// <summary>
	/// Sets every result label for the round and fills the list from the top; doubledCoin and
	/// tripledExp only turn on the upgrade tags.
	/// </summary>
	void TurnOnLastGameReward(int currentScore, bool newRecord, int coinsGained, 
		int expGained, bool doubledCoin, bool tripledExp)
	{
		lastGameCoinRewardGO.SetActive(doubledCoin);
		lastGameExpRewardGO.SetActive(tripledExp);
		lastGameScoreTextMesh.text = ScoreController.TotalScore.ToString("d0");
		totalLastGameScoreGO.SetActive(newRecord);
		lastGameRewardText.text = "+" + coinsGained.ToString();
		lastGameCoinRewardText.text = "+" + expGained.ToString("d0");
		lastGameExpRewardText.text = "+" + newWordsFormed.Length.ToString("d0");
		lastGameTotalWordsFormedTextMesh.text = totalNumberofWordsFormed.ToString("d0");
		// One line per word; for example, 25 words at 40 give a content length of 1000.
		itemScrollbarController.ContentLength = totalNumberofWordsFormed * lineDistance;
		SetItem(0, true);
	}

	/// <summary>
	/// Shows the words from startIndex through one page on. Unless overwriteAll is set, a row
	/// already placed for its word and active is left as it is, so scrolling only rewrites rows
	/// that change.
	/// </summary>
	void SetItem(int startIndex, bool overwriteAll = false) {

		for(int i = 0; i < wordsListItems.Length; i++) {
			int wordIndex = startIndex + i;
			// Each word keeps a fixed slot: with 10 rows, word 13 uses slot 3, the row that word 3
			// used before it scrolled out.
			int itemIndex = wordIndex % numberOfLinesInOnePage;
			// Negative indices are skipped before the slot, which can be negative here, is used.
			if(wordIndex < 0) continue;
			if(wordIndex >= totalNumberofWordsFormed) {
				wordsListItems[itemIndex].gameObject.SetActive(false);
				continue;
			}
			float posY = -wordIndex * lineDistance;
			// TurnOnLastGameReward passes overwriteAll because a new round can put new words in
			// rows that are already at the right height.
			if(!overwriteAll) {
				if(wordsListItems[itemIndex].transform.localPosition.y == posY && wordsListItems[itemIndex].gameObject.activeInHierarchy) {
					continue;
				}
			}
			Vector3 pos = defaultTemplateItem.transform.localPosition;
			pos.y = posY;
			wordsListItems[itemIndex].transform.localPosition = pos;

			string word = null;
			// Indices below the new-word count map to new words; the rest map to old words, offset
			// by that count.
			if(wordIndex < newWordsFormed.Length) {
				word = newWordsFormed[wordIndex];
			} else if(wordIndex < totalNumberofWordsFormed) {
				word = oldWordsFormed[wordIndex - newWordsFormed.Length];
			}
			if(word == null) {
				wordsListItems[itemIndex].gameObject.SetActive(false);
				continue;
			}
			wordsListItems[itemIndex].gameObject.SetActive(true);
			wordsListItems[itemIndex].WordTextMesh.text = word;
			wordsListItems[itemIndex].WordTextMesh.Commit();

			// Only new words that have not been opened this round show the tag.
			if (wordIndex < newWordsFormed.Length && (hasSeenNewWords.Contains(word) == false))
			{
				wordsListItems[itemIndex].NewWordTag.SetActive(true);
			}
			else
			{
				wordsListItems[itemIndex].NewWordTag.SetActive(false);
			}
			wordsListItems[itemIndex].ScoreTextMesh.text = AlphabetData.GetScoreForString(word).ToString();
			wordsListItems[itemIndex].ScoreTextMesh.Commit();
		}
	}
}
