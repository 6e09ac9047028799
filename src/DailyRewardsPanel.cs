/*
 * Floating panel for the daily login reward, drawn as a row of stamps indexed by the stored
 * DailyRewardStack. IsDailyLoginRewardAvailable and the claim handler both compare the server day
 * with LastDayDailyRewardClaimed, so a reward is granted at most once per server day. AnimateIn
 * redraws the stamps through UpdateUI. A claim adds coins, plays effects, redraws, advances the
 * stack and closes the panel after one second.
 */
using UnityEngine;

public class DailyRewardsPanel : SolvaraMonoSingletonFloatingPanel<DailyRewardsPanel>
{

	public AudioClip ClaimAudio;
	public GameObject ParticleEffectPrefab;
	public tk2dUIItem ClaimBtn;
	public tk2dTextMesh[] CollectedStampText;
	public tk2dBaseSprite[] SunburstTransform;

	bool _isInitialised;

	#region public functions
	
	/// <summary>
	/// Returns false with no server time (negative timestamp) or when today's day number is not
	/// past the last claimed day.
	/// </summary>
	public static bool IsDailyLoginRewardAvailable()
	{
		// criteria
		int serverTimestamp = GeneralService.Instance.ServerTimestamp;

		// if no connection 
		if (serverTimestamp < 0)
			return false;

		int today = Utility.UnixTimeToDay(serverTimestamp);
		if (today <= UserDataManager.Instance.Data.LastDayDailyRewardClaimed)
			return false;

		return true;
	}

	public override void AnimateIn ()
	{
		base.AnimateIn ();

		// The button hook is added once, so reopening the panel does not make one click claim
		// twice.
		if (!_isInitialised) {	
			_isInitialised = true;

			ClaimBtn.OnClick += OnClaimBtnClicked;
		}

		// update ui
		UpdateUI ();
	}

	void UpdateUI ()
	{
		int dataDailyRewardStack = UserDataManager.Instance.Data.DailyRewardStack;

		// A stack at or past the stamp count restarts the cycle, e.g. a stack of 7 with 7 stamps
		// shows stamp 0 as today.
		if (dataDailyRewardStack >= CollectedStampText.Length)
			dataDailyRewardStack = 0;

		for (int i = 0; i < CollectedStampText.Length; i++) {
			// Old sunburst tweens are stopped first, so reopening does not stack spins on the same
			// transform.
			Go.killAllTweensWithTarget (SunburstTransform [i].transform);
			// mark it as collected
			if (i > dataDailyRewardStack) {
				// init as invisible
				CollectedStampText [i].GetComponent<Renderer> ().enabled = false;
				SunburstTransform [i].scale = Vector3.one;//hide sunbursts
			} else {
				if (i == dataDailyRewardStack) {
					CollectedStampText [i].text = "Today";
					CollectedStampText [i].color = Color.green;
					SunburstTransform [i].scale = new Vector3 (1.5f, 1.5f, 1.5f);
					// Today's sunburst spins 1800 degrees over 30 and repeats, with iterations set
					// to -1.
					Go.to (SunburstTransform [i].transform, 30, new TweenConfig ().localRotation (new Vector3 (0, 0, 1800), true).setIterations (-1));

				} else {
					CollectedStampText [i].text = "Claimed";
					CollectedStampText [i].color = Color.red;
					SunburstTransform [i].scale = Vector3.one;

				}
				CollectedStampText [i].GetComponent<Renderer> ().enabled = true;
				CollectedStampText [i].Commit ();
			}
		}
	}

	#region callback events

	void OnClaimBtnClicked ()
	{
		// criteria
		int serverTimestamp = GeneralService.Instance.ServerTimestamp;

		// if no connection 
		if (serverTimestamp < 0) {
			// No server time: close without a reward.
			AnimateOut ();
			return;
		}

		int today = Utility.UnixTimeToDay(serverTimestamp);

		if (today <= UserDataManager.Instance.Data.LastDayDailyRewardClaimed) {
			// Already claimed today: close without a reward.
			AnimateOut ();
			return;
		}
		// The claim day comes from TryGetServerTime, not from the timestamp checked above.
		UserDataManager.Instance.Data.LastDayDailyRewardClaimed = Utility.UnixTimeToDay(GeneralService.Instance.TryGetServerTime);

		int dataDailyRewardStack = UserDataManager.Instance.Data.DailyRewardStack;


		if (dataDailyRewardStack >= CollectedStampText.Length)
			dataDailyRewardStack = 0;


		//spawn explosion
		GameObject starMarker = Instantiate (ParticleEffectPrefab, SunburstTransform [dataDailyRewardStack].transform.position + Vector3.back * 5, Quaternion.identity);
		// The effect, spawned 5 units along -z from today's sunburst, is destroyed after 5
		// seconds. Coins then rise by 200 plus 50 per stack step, e.g. a stack of 3 gives 350.
		Destroy (starMarker, 5);

		// doing  stuff (adding reward)
		UserDataManager.Instance.Data.Coins += 200 + 50 * dataDailyRewardStack;

		// update
		UpdateUI ();

		// mark as  collected/claimed; the stored stack restarts with the cycle
		UserDataManager.Instance.Data.DailyRewardStack = dataDailyRewardStack + 1;

		// UpdateUI ran before the stack was advanced, so today's stamp stays highlighted until the
		// panel closes a second later.
		tk2dUIAudioManager.Instance.Play (ClaimAudio, 1);

		StartCoroutine (Utility.WaitForSecondsCallBackCoroutine (1f, () => {
			AnimateOut ();
		}));
	}


	#endregion

	#endregion
}
