/*
 * Keeps the game's power-ups and their activation buttons in step. PowerUpBase holds a charge
 * count that Trigger lowers by one, plus the load and running checks each power-up supplies.
 * PowerUpsController builds one PowerUpBase per entry of the static _attachedPowerUps list and
 * hands the same list to the panel, so entry i of _powerUpList is driven by button i. A click
 * triggers that entry, may grey its button while the power-up runs, and then refreshes every badge
 * through UpdateUIPanel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class PowerUpBase
{
	#region Public Implementation
	public int NumChargesLeft
	{
		get
		{
			return _numChargesLeft;
		}
		set
		{
			_numChargesLeft = value;
		}
	}

	public virtual void Trigger()
	{
		_numChargesLeft--;
	}

	public abstract bool IsResourcesLoaded();
	public abstract bool IsRunning();
	#endregion

	#region Variables
	/// <summary>
	/// Starts at 1; PowerUpVision may raise it in its constructor from the user's upgrade level.
	/// </summary>
	protected SecuredInt _numChargesLeft = 1;
	#endregion
}

public class PowerUpsController : SolvaraMonoSingleton<PowerUpsController>
{
	#region Editor Set Variables
	public UIPowerUpsActivationBtnsPanel PowerUpsActivationPanel;
	#endregion

	#region Static Functions
	/// <summary>
	/// Has effect only when called before MyStart, which reads the static list; Null and Total
	/// entries are dropped, so {Vision, Null, Shuffle} becomes {Vision, Shuffle}.
	/// </summary>
	public static void AssignAttachedPowerUps(PowerUpsEnum[] powerUpsEnum)
	{
		List<PowerUpsEnum> powerUpList = new List<PowerUpsEnum>(3);

		// it ignores uninitialized entries (0 - shuffle is not a bad default)
		for (int i = 0; i < powerUpsEnum.Length; i++)
		{
			if (powerUpsEnum[i] != PowerUpsEnum.Null && powerUpsEnum[i] != PowerUpsEnum.Total)
			{
				powerUpList.Add(powerUpsEnum[i]);
			}
		}
		_attachedPowerUps = powerUpList.ToArray ();
	}

	/// <summary>
	/// Used when AssignAttachedPowerUps was never called, and kept across controller instances
	/// because it is static.
	/// </summary>
	static PowerUpsEnum[] _attachedPowerUps = new PowerUpsEnum[] {PowerUpsEnum.Shuffle, PowerUpsEnum.Frenzy,
																  PowerUpsEnum.Inspiration, PowerUpsEnum.Freeze,
																  PowerUpsEnum.Vision};
	#endregion

	#region Public API
	/// <summary>
	/// Builds a new array on each get, so changes to the returned array do not reach _powerUpList.
	/// </summary>
	public PowerUpBase[] PowerUps
	{
		get
		{
			return _powerUpList.ToArray ();
		}
	}

	/// <summary>
	/// InitialisePowerUpList appends without clearing, so each call adds another full set of
	/// power-ups.
	/// </summary>
	public void MyStart()
	{
		// allocated the obj ref based on _attachedPowerUps enum types
		InitialisePowerUpList();

		int[] usesArray = new int[_powerUpList.Count];
		for (int i = 0; i < usesArray.Length; ++i)
		{
			usesArray [i] = _powerUpList[i].NumChargesLeft;
		}

		PowerUpsActivationPanel.MyStart (_attachedPowerUps, usesArray);
		PowerUpsActivationPanel.AlignButtons ();

		// Register to listen for OnClick Handlers
		for (int i = 0; i < PowerUpsActivationPanel.PowerUpBtns.Length; ++i)
		{
			PowerUpsActivationPanel.PowerUpBtns [i].uiItem.OnClickUIItem += HandleOnClickUIItem;
		}
	}

	void HandleOnClickUIItem(tk2dUIItem clickedItem)
	{
		// Get index for btn;
		int powerUpBtnIndex = -1;
		for (int i = 0; i < PowerUpsActivationPanel.PowerUpBtns.Length; ++i)
		{
			if (PowerUpsActivationPanel.PowerUpBtns [i].uiItem == clickedItem)
			{
				powerUpBtnIndex = i;
				break;
			}
		}

		if (powerUpBtnIndex < 0)
		{
			return;
		}
		// Trigger runs before the check below, so the count read there is already reduced; the
		// check matches bare class names from ToString, which for PowerUpVision, with no namespace
		// and no ToString override, is "PowerUpVision".
		_powerUpList [powerUpBtnIndex].Trigger ();

		// For vision and Shuffle only
		if (_powerUpList [powerUpBtnIndex].ToString ().Equals ("PowerUpShuffle") || _powerUpList [powerUpBtnIndex].ToString ().Equals ("PowerUpVision")) {
			// Only while charges remain is the button greyed and unhooked until IsRunning turns
			// false; at zero charges UpdateUIPanel disables it instead.
			if (_powerUpList [powerUpBtnIndex].NumChargesLeft >= 1) {
				StartCoroutine (DeactivateTillPowerUpIsCompleted (powerUpBtnIndex));
			}
		}

		UpdateUIPanel ();
	}

	// make powerUps uninteractable until it has ended
	IEnumerator DeactivateTillPowerUpIsCompleted(int index)
	{
		// Unhooking the click handler stops a second trigger while the first still runs; if
		// IsRunning is already false, the handler is restored in the same frame.
		tk2dSprite powerUpSprite = PowerUpsActivationPanel.PowerUpBtns [index].powerUpIconSprite;
		tk2dUIItem powerUpUIItem = PowerUpsActivationPanel.PowerUpBtns [index].uiItem;
		// make it turn gray when deactivated
		powerUpSprite.color = Color.gray;
		// remove onClickUIItem
		powerUpUIItem.OnClickUIItem -= HandleOnClickUIItem;
		// while not complete wait
		while (_powerUpList [index].IsRunning ())
			yield return null;

		// revert it back once it has finished
		powerUpSprite.color = Color.white;
		// add onClickUIItem
		powerUpUIItem.OnClickUIItem += HandleOnClickUIItem;
	}

	/// <summary>
	/// Walks _powerUpList by index, relying on button i belonging to power-up i.
	/// </summary>
	public void UpdateUIPanel()
	{
		// Update the PowerUpActivation Panel with the powerUps charges left
		for (int i = 0; i < _powerUpList.Count; ++i)
		{
			int chargesLeft = _powerUpList[i].NumChargesLeft;

			if (chargesLeft <= 0)
			{
				PowerUpsActivationPanel.DisableButton (PowerUpsActivationPanel.PowerUpBtns[i]);
			}
			else
			{
				PowerUpsActivationPanel.UpdateButtonBadge(PowerUpsActivationPanel.PowerUpBtns[i], _powerUpList[i].NumChargesLeft);
			}
		}
		PowerUpsActivationPanel.AlignButtons();
	}


	// Shake the hint buttons to remind the user when they are idle
	public void RemindUserActivateWordHint()
	{
		// remind user to activate wordhint if their idle
		for (int i = 0; i < _powerUpList.Count; ++i) 
		{
			// Shakes only Inspiration and Vision buttons that still have charges and are not
			// running.
			if (_powerUpList [i].ToString ().Equals ("PowerUpInspiration") || _powerUpList [i].ToString ().Equals ("PowerUpVision")) {
				if (_powerUpList [i].NumChargesLeft > 0 && !_powerUpList [i].IsRunning()) {
					PowerUpsActivationPanel.ShakeBtn (PowerUpsActivationPanel.PowerUpBtns [i]);
				}
			}
		}
	}

	#endregion

	#region Private Impl
	/// <summary>
	/// Adds one power-up per handled enum value in list order; a value with no case adds nothing.
	/// </summary>
	void InitialisePowerUpList()
	{
		for (int i = 0; i < _attachedPowerUps.Length; i++)
		{
			switch (_attachedPowerUps[i])
			{
				case PowerUpsEnum.Shuffle:
				{
					_powerUpList.Add (new PowerUpShuffle ());
					break;
				}
				case PowerUpsEnum.Inspiration:
				{
					_powerUpList.Add (new PowerUpInspiration ());
					break;
				}
				case PowerUpsEnum.Frenzy:
				{
					_powerUpList.Add (new PowerUpFrenzy ());
					break;
				}
				case PowerUpsEnum.Freeze:
				{
					_powerUpList.Add (new PowerUpFreeze ());
					break;
				}
				case PowerUpsEnum.Vision:
				{
					_powerUpList.Add (new PowerUpVision ());
					break;
				}
			}
		}
	}

	List<PowerUpBase> _powerUpList = new List<PowerUpBase>();

	#endregion
}
