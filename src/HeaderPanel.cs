/*
 * Keeps the main menu header's level, experience bar, lives and coin displays in step with the
 * user data. Start waits until the data exists, fills each display once, then subscribes to the
 * data's change events and wires the three buttons. Coin and experience changes run as killable
 * Job coroutines whose handles live in fields, so a new change stops the running tween before
 * starting another. Lives text updates at once. OnDestroy unsubscribes and kills any running
 * tween.
 */
using UnityEngine;
using System.Collections;

public class HeaderPanel : SolvaraMonoSingleton<HeaderPanel>
{
	public tk2dTextMesh PlayerLevelTextMesh;
	public tk2dUIProgressBar PlayerlevelProgressBar;
	public tk2dTextMesh PlayerLivesTextMesh;
	public tk2dTextMesh PlayerCoinsTextMesh;

    /// <summary>
    /// Float copy of the shown coin count, so the tween can ease between whole numbers; Start seeds
    /// it from the real coins.
    /// </summary>
    private float _coinTextMeshValue;

    public tk2dUIItem AddCoinsBtn;
    public tk2dUIItem AddLivesBtn;
    public tk2dUIItem SettingsBtn;

    UserDataManager _userDataManager;

    Job _coinTweenJob;
    Job _expTweenJob;

	// Use this for initialization
	IEnumerator Start () {

        _userDataManager = UserDataManager.Instance;

        // Polls once per frame, since subscribing to the events needs Data to exist.
        while (_userDataManager.Data == null) {
            yield return null;
        }

		_userDataManager.Data.OnCoinsChanged += HandleOnCoinsChanged;
		_userDataManager.Data.OnLivesChanged += HandleOnLivesChanged;
		_userDataManager.Data.OnExpChanged += HandleOnExpChanged;

		PlayerLevelTextMesh.text = _userDataManager.Data.CalculateCurLvl().ToString();
		PlayerLevelTextMesh.Commit ();

		PlayerlevelProgressBar.Value = _userDataManager.Data.CalculateExpPercentageToReachNxtLvl();


		_coinTextMeshValue = _userDataManager.Data.Coins;
		PlayerCoinsTextMesh.text = _coinTextMeshValue.ToString ("n0");
		PlayerCoinsTextMesh.Commit();

		PlayerLivesTextMesh.text = _userDataManager.Data.Lives.ToString("n0");
		PlayerLivesTextMesh.Commit();

        SettingsBtn.OnClick += delegate { SettingsPanel.Instance.AnimateIn(); };
        AddCoinsBtn.OnClick += AddCoinsBtnOnClick;
        AddLivesBtn.OnClick += AddLivesBtnOnClick;
	}

    private void AddCoinsBtnOnClick()
    {
        MainMenuSceneManager.Instance.SwitchScreens(MainMenuSceneManager.Screens.Lab);
        LabPanel.Instance.SetTab(LabPanel.Tabs.GoodStuff, 6);
    }

    private void AddLivesBtnOnClick()
    {
        MainMenuSceneManager.Instance.SwitchScreens(MainMenuSceneManager.Screens.Lab);
        LabPanel.Instance.SetTab(LabPanel.Tabs.GoodStuff, 2);
    }

	void HandleOnCoinsChanged ()
	{
	    // Killing the old tween lets the new one start from the value currently shown instead of
	    // finishing the stale target first.
	    if (_coinTweenJob != null) {
	        _coinTweenJob.Kill();
	    }

        var coinsTo = _userDataManager.Data.Coins;
	    _coinTweenJob = Job.Make(TweenCoinTextMeshCoroutine(coinsTo));
	}

	void HandleOnLivesChanged ()
	{
        PlayerLivesTextMesh.text = _userDataManager.Data.Lives.ToString("n0");
        PlayerLivesTextMesh.Commit();
	}

	void HandleOnExpChanged ()
	{
	    if (_expTweenJob != null) {
	        _expTweenJob.Kill();
	    }

	    var valueTo = _userDataManager.Data.CalculateExpPercentageToReachNxtLvl();
	    _expTweenJob = Job.Make(TweenExpUICoroutine(valueTo));

		PlayerLevelTextMesh.text = _userDataManager.Data.CalculateCurLvl().ToString();
		PlayerLevelTextMesh.Commit();
	}

    protected override void OnDestroy()
    {
        if (_userDataManager != null && _userDataManager.Data != null) {
            _userDataManager.Data.OnCoinsChanged -= HandleOnCoinsChanged;
            _userDataManager.Data.OnLivesChanged -= HandleOnLivesChanged;
            _userDataManager.Data.OnExpChanged -= HandleOnExpChanged;
        }

        if (_coinTweenJob != null) {
            _coinTweenJob.Kill();
        }

        if (_expTweenJob != null) {
            _expTweenJob.Kill();
        }

        base.OnDestroy();
    }

    private IEnumerator TweenCoinTextMeshCoroutine(int valueTo)
    {
        // The check on this ends the loop once the component is destroyed. Each frame Lerp closes
        // deltaTime*3 of the remaining gap, for example from 100 toward 200 at deltaTime 0.02 the
        // first frame shows 106, and the loop stops when the rounded value equals the target.
        while (Mathf.RoundToInt(_coinTextMeshValue) != valueTo && this != null) {
            _coinTextMeshValue = Mathf.Lerp(_coinTextMeshValue, valueTo, Time.deltaTime * 3f);
            PlayerCoinsTextMesh.text = Mathf.RoundToInt(_coinTextMeshValue).ToString("n0");
            PlayerCoinsTextMesh.Commit();

            yield return null;
        }

        // Clearing the handle leaves the change handlers nothing to kill.
        _coinTweenJob = null;
    }

    IEnumerator TweenExpUICoroutine (float valueTo) {

        //If the displayed exp is greater than ToReachLvlBarValue
        //it means that the level has reset the bar and set it to zero.
        //Hence we need to add 1 so that the bar could display a different progression value.
        if (PlayerlevelProgressBar.Value > valueTo) {
            // For example, a bar at 0.8 with a target of 0.3 gets a target of 1.3, so amtToChange
            // is 0.5.
            valueTo++;
        }

        float amtToChange = valueTo - PlayerlevelProgressBar.Value;
        float valueChangedSoFar = 0;
        float initialValue = PlayerlevelProgressBar.Value;
        float prevFrameValue = initialValue;

        while (valueChangedSoFar < amtToChange && this != null) {
            // Lerp only approaches the total, so the 0.001 snap below is what lets the loop end.
            valueChangedSoFar = Mathf.Lerp(valueChangedSoFar, amtToChange, Time.deltaTime);

            if (amtToChange - valueChangedSoFar < 0.001f) {
                valueChangedSoFar = amtToChange;
            }

            // Values past 1 wrap back to the start: with an initial 0.8 and 0.4 changed so far,
            // the bar shows 0.2.
            if (valueChangedSoFar + initialValue > 1) {
                PlayerlevelProgressBar.Value = valueChangedSoFar + initialValue - 1;
            } else {
                PlayerlevelProgressBar.Value = valueChangedSoFar + initialValue;
            }

            // A drop from above 0.5 to below it marks that wrap, so the level label is refreshed
            // then.
            if (PlayerlevelProgressBar.Value < 0.5f && prevFrameValue > 0.5f) {
                PlayerLevelTextMesh.text = _userDataManager.Data.CalculateCurLvl().ToString();
                PlayerLevelTextMesh.Commit();
            }

            prevFrameValue = PlayerlevelProgressBar.Value;

            yield return null;
        }

        _expTweenJob = null;
    }
}
