/*
 * Drives the pre-game panel. It shows the player's lives as animated heart icons with a countdown
 * to the next free life, lets the player fill three power-up slots, and starts the game. Each
 * power-up is paid for when it is loaded, from a stored free charge or else from coins. The
 * payment method is recorded per slot so that unloading can refund it. loadedPowerUps mirrors the
 * saved loaded power-ups in UserDataManager; Start restores them once user data exists and runs
 * again on every enable. OnPlayClicked spends a life, hands the slots to PowerUpsController,
 * clears the saved slots and loads GameScene.
 */
using System;
using System.Collections;
using GameAnalyticsSDK;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PlayPanel : MonoBehaviour {
	/// <summary>
	/// Power-up held in each of the three slots, kept in step with the saved value through
	/// SetLoadedPowerUp; PowerUpsEnum.Null marks an empty slot.
	/// </summary>
	private PowerUpsEnum[] loadedPowerUps = new PowerUpsEnum[3];

	/// <summary>
	/// Parallel to loadedPowerUps: how each slot's power-up was paid for, which decides the refund
	/// in OnSlotButtonClicked.
	/// </summary>
	private PowerUpConsumptionMethod[] consumptionMethods = new PowerUpConsumptionMethod[3];

	public tk2dUIItem playButton;

	public Transform[] lifeIcons;

	public Transform extraLivesIcon;

	public tk2dTextMesh extraLivesText;

	public tk2dTextMesh nextLifeText;

	public tk2dUIItem[] powerUpButtons;

	public tk2dTextMesh[] powerUpCostTexts;

	public tk2dSprite[] powerUpButtonSprites;

	public tk2dUIItem[] slotButtons;

	public tk2dTextMesh[] slotNameTexts;

	public tk2dTextMesh[] slotDescriptionTexts;

	public tk2dSprite[] slotIcons;

	/// <summary>
	/// Sprite ids are cached in static fields by Awake, looked up in the sprite collection of the
	/// first slot icon, and then used by SetSlotPowerUp.
	/// </summary>
	private static int shuffleSpriteId = 0;

	private static int inspirationSpriteId = 0;

	private static int frenzySpriteId = 0;

	private static int freezeSpriteId = 0;

	private static int visionSpriteId = 0;

	/// <summary>
	/// While true, the next UpdateLives first moves every icon out of view and builds livesShown.
	/// </summary>
	private bool firstLivesUpdate = true;

	/// <summary>
	/// One entry per life icon plus a final entry, at index lifeIcons.Length, for the extra-lives
	/// icon.
	/// </summary>
	private bool[] livesShown;

	private Job nextLifeTimerJob;

	private void Awake() {
		this.playButton.OnClick += OnPlayClicked;
		for (int i = 0; i < this.powerUpButtons.Length; i = i + 1) {
			this.powerUpButtons[i].OnClickUIItem += OnPowerUpButtonClicked;
		}
		for (int i = 0; i < this.slotNameTexts.Length; i = i + 1) {
			this.slotButtons[i].OnClickUIItem += OnSlotButtonClicked;
		}
		// Null means no payment is recorded for the slot, so clearing it refunds nothing until a
		// load sets Coins or FreeCharges.
		for (int i = 0; i < this.consumptionMethods.Length; i = i + 1) {
			this.consumptionMethods[i] = PowerUpConsumptionMethod.Null;
		}
		PlayPanel.shuffleSpriteId = this.slotIcons[0].GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Shuffle));
		PlayPanel.inspirationSpriteId = this.slotIcons[0].GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Inspiration));
		PlayPanel.frenzySpriteId = this.slotIcons[0].GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Frenzy));
		PlayPanel.freezeSpriteId = this.slotIcons[0].GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Freeze));
		PlayPanel.visionSpriteId = this.slotIcons[0].GetSpriteIdByName(PowerUpsData.GetIconSpriteName(PowerUpsEnum.Vision));
	}

	/// <summary>
	/// Waits until user data exists, then loads the slots. A saved loaded power-up is kept as is.
	/// Otherwise the power-up saved as assigned is paid for again through TryLoadPowerUp.
	/// </summary>
	private IEnumerator Start() {
		while (UserDataManager.Instance.Data == null) {
			yield return null;
		}
		// Removing before adding keeps exactly one UpdateLives handler, since this coroutine runs
		// from both OnEnable and Unity's own Start call.
		UserDataManager.Instance.Data.OnLivesChanged -= UpdateLives;
		UserDataManager.Instance.Data.OnLivesChanged += UpdateLives;
		for (int i = 0; i < this.loadedPowerUps.Length; i = i + 1) {
			this.loadedPowerUps[i] = UserDataManager.Instance.Data.GetLoadedPowerUp(i);
			if (this.loadedPowerUps[i] != PowerUpsEnum.Null) {
				// A slot restored from saved data with no method recorded in this session is
				// treated as coin-paid, so clearing it refunds the usage cost.
				if (this.consumptionMethods[i] == PowerUpConsumptionMethod.Null) {
					this.consumptionMethods[i] = PowerUpConsumptionMethod.Coins;
				}
				continue;
			}
			PowerUpsEnum assignedPowerUp = UserDataManager.Instance.Data.GetAssignedPowerUp(i);
			// An assigned Vision with no stored charges is skipped here, so no dialog is shown on
			// load.
			if (assignedPowerUp == PowerUpsEnum.Null || assignedPowerUp == PowerUpsEnum.Vision && UserDataManager.Instance.Data.GetStoredPowerUpCount(PowerUpsEnum.Vision) <= 0) {
				continue;
			}
			TryLoadPowerUp(i, assignedPowerUp);
		}
		UpdateLives();
		UpdatePowerUpCosts();
		UpdateSlots();
		yield return null;
		// One timer for the panel's life, however often Start runs again.
		if (this.nextLifeTimerJob == null) {
			this.nextLifeTimerJob = Job.Make(UpdateNextLifeTimer());
		}
	}

	private void OnEnable() {
		StartCoroutine(Start());
	}

	private void OnDestroy() {
		// Only touches the data if the manager still exists, since it may be torn down first on
		// scene unload or quit.
		if (UserDataManager.Reference) {
			UserDataManager.Instance.Data.OnLivesChanged -= UpdateLives;
		}
	}

	/// <summary>
	/// Refreshes the next-life countdown once a second for as long as the panel object lives.
	/// </summary>
	private IEnumerator UpdateNextLifeTimer() {
		while (true) {
			// A destroyed Unity object compares equal to null, which ends the loop.
			if (this == null) {
				break;
			}
			int curLifeCount = UserDataManager.Instance.Data.Lives;
			if (curLifeCount < 5) {
				nextLifeText.GetComponent<Renderer>().enabled = true;
				// Seconds remaining are the regeneration period minus the time elapsed since the
				// last life was gained.
				int secondsLeft = GameGlobals.TimeBeforeNewLifeIsGenerated - (GeneralService.Instance.TryGetServerTime - UserDataManager.Instance.Data.LastTimeLifeWasGained);
				if (nextLifeText.gameObject.activeInHierarchy) {
					int minutes = secondsLeft / 60;
					// E.g. 125 seconds left gives minutes 2 and seconds 5, shown as "2:05" because
					// the "0#" format pads to two digits.
					int seconds = secondsLeft - minutes * 60;
					nextLifeText.text = "Next Free Life: " + minutes + ":" + seconds.ToString("0#");
					nextLifeText.Commit();
				}
			} else {
				nextLifeText.GetComponent<Renderer>().enabled = false;
			}
			yield return new WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// With no lives it offers to buy more. Otherwise it spends a life, hands the slots to the game
	/// and loads GameScene.
	/// </summary>
	private void OnPlayClicked() {
		int lives = UserDataManager.Instance.Data.Lives;
		if (lives <= 0) {
			DialogFloatingPanel.Instance.AnimateIn();
			DialogFloatingPanel.Instance.UpdatePanel("Lives", "Would you like to purchase additional hearts?", "Ok", "Cancel");
			DialogFloatingPanel.Instance.OkBtn.OnClick += OnBuyLivesConfirmed;
			DialogFloatingPanel.Instance.CancelBtn.OnClick += OnBuyLivesCancelled;
		} else {
			// At 5 lives the countdown is hidden and not running, so the clock is stamped to now
			// and regeneration for the life spent starts from this moment.
			if (lives == 5) {
				UserDataManager.Instance.Data.LastTimeLifeWasGained = GeneralService.Instance.TryGetServerTime;
			}
			UserDataManager.Instance.Data.Lives--;
			// The power-ups were already paid for when loaded, so the saved slots are cleared and
			// will not be restored or paid for again next time.
			PowerUpsController.AssignAttachedPowerUps(this.loadedPowerUps);
			for (int i = 0; i < this.loadedPowerUps.Length; i++) {
				UserDataManager.Instance.Data.SetLoadedPowerUp(i, PowerUpsEnum.Null);
			}
			FadeCamera.FadeOut(delegate {
				SceneManager.LoadScene("GameScene");
			}, 0.3f);
			// Stops a second click from spending another life during the fade.
			playButton.enabled = false;
			GameAnalytics.NewProgressionEvent(GAProgressionStatus.Start, "BasicMode");
			// The counters are incremented before sending, so the values reported include this
			// game.
			GameAnalytics.NewDesignEvent("GamesPlayedToday", ++UserDataManager.Instance.Data.GamesPlayedToday);
			GameAnalytics.NewDesignEvent("GamesPlayedTotal", ++UserDataManager.Instance.Data.TotalNumOfGamesPlayed);
			for (int j = 0; j < this.loadedPowerUps.Length; j++) {
				if (this.loadedPowerUps[j] != PowerUpsEnum.Null) {
					GameAnalytics.NewDesignEvent("PowerUpsUsed:" + this.loadedPowerUps[j]);
				}
			}
		}
	}

	private void OnBuyLivesConfirmed() {
		MainMenuSceneManager.Instance.SwitchScreens(MainMenuSceneManager.Screens.Lab);
		// Opens the shop screen on the GoodStuff tab.
		LabPanel.Instance.SetTab(LabPanel.Tabs.GoodStuff, 2);
	}

	private void OnBuyLivesCancelled() {
	}

	/// <summary>
	/// Loads the clicked button's power-up into the first empty slot only. If that load fails or no
	/// slot is empty, nothing changes.
	/// </summary>
	private void OnPowerUpButtonClicked(tk2dUIItem clickedItem) {
		// Stays 0 if the clicked item is not found among the buttons.
		int buttonIndex = 0;
		for (int i = 0; i < this.powerUpButtons.Length; i++) {
			if (this.powerUpButtons[i].Equals(clickedItem)) {
				buttonIndex = i;
				break;
			}
		}
		for (int j = 0; j < this.loadedPowerUps.Length; j++) {
			if (this.loadedPowerUps[j] != PowerUpsEnum.Null)
				continue;
			PowerUpsEnum powerUp = this.GetPowerUpForButton(buttonIndex);
			if (this.TryLoadPowerUp(j, powerUp)) {
				// Saving it as assigned lets Start load it again automatically on a later visit.
				UserDataManager.Instance.Data.SetAssignedPowerUp(j, powerUp);
				UpdateSlots();
				UpdatePowerUpCosts();
			}
			break;
		}
	}

	/// <summary>
	/// Empties the clicked slot and refunds how it was paid for. Coins get the usage cost back;
	/// free charges pass +1, the counterpart of the -1 passed when TryLoadPowerUp took the charge.
	/// </summary>
	private void OnSlotButtonClicked(tk2dUIItem clickedItem) {
		int slot = 0;
		for (int i = 0; i < this.slotButtons.Length; i++) {
			if (this.slotButtons[i].Equals(clickedItem)) {
				slot = i;
				break;
			}
		}
		if (this.loadedPowerUps[slot] != PowerUpsEnum.Null) {
			switch (this.consumptionMethods[slot]) {
			case PowerUpConsumptionMethod.Coins: {
				int usageCost = PowerUpsData.GetUsageCost(this.loadedPowerUps[slot]);
				UserDataManager.Instance.Data.Coins += usageCost;
				break;
			}
			case PowerUpConsumptionMethod.FreeCharges:
				UserDataManager.Instance.Data.SetStoredPowerUpCount(this.loadedPowerUps[slot], 1);
				break;
			}
			// The button was unsubscribed while the power-up was in a slot. Subscribing it again
			// lets the power-up be picked once more.
			this.EnablePowerUpButton(this.loadedPowerUps[slot]);
			this.loadedPowerUps[slot] = PowerUpsEnum.Null;
			UserDataManager.Instance.Data.SetLoadedPowerUp(slot, PowerUpsEnum.Null);
			UserDataManager.Instance.Data.SetAssignedPowerUp(slot, PowerUpsEnum.Null);
			UpdateSlots();
			UpdatePowerUpCosts();
		}
	}

	/// <summary>
	/// Requires upgrade level 1 or more. A stored free charge is used first, coins second. On
	/// success it updates the saved and in-memory slot and records the method. On failure nothing
	/// is changed or charged.
	/// </summary>
	private bool TryLoadPowerUp(int slot, PowerUpsEnum powerUp) {
		if (PowerUpsData.GetUserUpgradeLevel(powerUp) < 1) {
			return false;
		}
		// The dialog is only a hint about how to earn free Vision charges; the method continues
		// past it.
		if (powerUp == PowerUpsEnum.Vision && UserDataManager.Instance.Data.GetStoredPowerUpCount(powerUp) <= 0) {
			if (!FacebookService.Instance.IsLoggedIn) {
				DialogFloatingPanel.Instance.UpdatePanel("Vision", "Login to Facebook and send your friends hearts to receive free Vision power-ups!", "Ok", null);
				DialogFloatingPanel.Instance.AnimateIn();
			} else if (UserDataManager.Instance.Data.GetStoredPowerUpCount(powerUp) <= 0) {
				DialogFloatingPanel.Instance.UpdatePanel("Vision", "Send your friends hearts to receive free Vision power-ups!", "Ok", null);
				DialogFloatingPanel.Instance.AnimateIn();
			}
		}
		if (UserDataManager.Instance.Data.GetStoredPowerUpCount(powerUp) > 0) {
			UserDataManager.Instance.Data.SetStoredPowerUpCount(powerUp, -1);
			UserDataManager.Instance.Data.SetLoadedPowerUp(slot, powerUp);
			this.consumptionMethods[slot] = PowerUpConsumptionMethod.FreeCharges;
			this.loadedPowerUps[slot] = powerUp;
			return true;
		}
		int coins = UserDataManager.Instance.Data.Coins;
		int usageCost = PowerUpsData.GetUsageCost(powerUp);
		// E.g. 100 coins against a cost of 40 leaves 60 coins and marks the slot Coins; 30 coins
		// returns false with nothing changed.
		if (coins >= usageCost) {
			UserDataManager.Instance.Data.Coins -= usageCost;
			UserDataManager.Instance.Data.SetLoadedPowerUp(slot, powerUp);
			this.consumptionMethods[slot] = PowerUpConsumptionMethod.Coins;
			this.loadedPowerUps[slot] = powerUp;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Slides life icons in or out so that exactly the first `lives` icons are shown, plus the
	/// extra-lives icon above 5 lives. Only icons whose state changes are animated.
	/// </summary>
	private void UpdateLives() {
		// Skipped while inactive; Start calls it again when the panel is next enabled.
		if (!base.gameObject.activeInHierarchy) {
			return;
		}
		if (this.firstLivesUpdate) {
			this.firstLivesUpdate = false;
			livesShown = new bool[lifeIcons.Length + 1];
			for (int i = 0; i < lifeIcons.Length; i = i + 1) {
				// Moves the icons out of view once. The ±100 relative tweens below move them back
				// and forth between that spot and their layout spot.
				lifeIcons[i].localPosition += new Vector3(0f, -100f, 0f);
			}
			extraLivesIcon.localPosition += new Vector3(-100f, 0f, 0f);
		}
		int lives = UserDataManager.Instance.Data.Lives;
		float delay = 0f;
		for (int i = 0; i < this.lifeIcons.Length; i++) {
			if (!this.livesShown[i] && i < lives) {
				Go.to(this.lifeIcons[i], 1f, new TweenConfig().localPosition(new Vector3(0f, 100f, 0f), true).setEaseType(EaseType.QuadOut).setDelay(delay));
				this.livesShown[i] = true;
				// Changed icons are staggered by 0.2 s. E.g. going from 2 to 4 lives raises icons
				// 2 and 3 with delays 0 and 0.2.
				delay += 0.2f;
			} else if (this.livesShown[i] && i >= lives) {
				Go.to(this.lifeIcons[i], 1f, new TweenConfig().localPosition(new Vector3(0f, -100f, 0f), true).setEaseType(EaseType.QuadOut).setDelay(delay));
				this.livesShown[i] = false;
				delay += 0.2f;
			}
		}
		if (!this.livesShown[lifeIcons.Length] && lives > 5) {
			Go.to(this.extraLivesIcon, 1f, new TweenConfig().localPosition(new Vector3(100f, 0f, 0f), true).setEaseType(EaseType.QuadOut).setDelay(delay));
			this.livesShown[lifeIcons.Length] = true;
			// The "+N" text is set when the icon slides in, e.g. 7 lives shows "+2".
			this.extraLivesText.text = "+" + (lives - 5);
			this.extraLivesText.Commit();
		} else if (this.livesShown[lifeIcons.Length] && lives <= 5) {
			Go.to(this.extraLivesIcon, 1f, new TweenConfig().localPosition(new Vector3(-100f, 0f, 0f), true).setEaseType(EaseType.QuadOut).setDelay(delay));
			this.livesShown[lifeIcons.Length] = false;
		}
	}

	/// <summary>
	/// Redraws every slot from loadedPowerUps and greys out the buttons of loaded power-ups so one
	/// power-up cannot fill two slots.
	/// </summary>
	private void UpdateSlots() {
		for (int i = 0; i < this.loadedPowerUps.Length; i = i + 1) {
			if (this.loadedPowerUps[i] != PowerUpsEnum.Null) {
				this.slotIcons[i].GetComponent<Renderer>().enabled = true;
				this.SetSlotPowerUp(this.loadedPowerUps[i], i);
				this.slotDescriptionTexts[i].text = PowerUpsData.GetShortDescriptionForPowerUp(this.loadedPowerUps[i]);
				// Removing an event handler that is not subscribed is a no-op in C#, so repeating
				// this on every refresh is harmless.
				this.DisablePowerUpButton(this.loadedPowerUps[i]);
			} else {
				this.slotNameTexts[i].text = "Empty";
				this.slotNameTexts[i].Commit();
				this.slotDescriptionTexts[i].text = "Pick a Powerup!";
				this.slotIcons[i].GetComponent<Renderer>().enabled = false;
			}
			this.slotDescriptionTexts[i].Commit();
		}
	}

	/// <summary>
	/// Labels each button with its state in this order: "Locked" below level 1, then the
	/// free-charge count, then the coin cost in red when unaffordable. A Vision with no charges
	/// shows a red "0 Left" because it has no coin price shown.
	/// </summary>
	private void UpdatePowerUpCosts() {
		int coins = UserDataManager.Instance.Data.Coins;
		for (int i = 0; i < this.powerUpButtons.Length; i = i + 1) {
			PowerUpsEnum powerUp = this.GetPowerUpForButton(i);
			if (PowerUpsData.GetUserUpgradeLevel(powerUp) < 1) {
				this.powerUpCostTexts[i].text = "Locked";
				this.powerUpCostTexts[i].color = Color.black;
			} else {
				int freeCharges = UserDataManager.Instance.Data.GetStoredPowerUpCount(powerUp);
				if (freeCharges > 0) {
					this.powerUpCostTexts[i].text = freeCharges + " Free";
					this.powerUpCostTexts[i].color = Color.black;
				} else if (powerUp != PowerUpsEnum.Vision) {
					int usageCost = PowerUpsData.GetUsageCost(powerUp);
					if (usageCost > coins) {
						this.powerUpCostTexts[i].color = Color.red;
					} else {
						this.powerUpCostTexts[i].color = Color.black;
					}
					this.powerUpCostTexts[i].text = PowerUpsData.GetUsageCost(powerUp).ToString();
				} else {
					this.powerUpCostTexts[i].color = Color.red;
					this.powerUpCostTexts[i].text = "0 Left";
				}
			}
			this.powerUpCostTexts[i].Commit();
		}
		this.powerUpCostTexts[4].Commit();
	}

	/// <summary>
	/// The button index for each power-up must match GetPowerUpForButton, or the wrong button would
	/// be greyed out and unhooked.
	/// </summary>
	private void DisablePowerUpButton(PowerUpsEnum powerUp) {
		switch (powerUp) {
		case PowerUpsEnum.Inspiration:
			this.powerUpButtons[0].OnClickUIItem -= OnPowerUpButtonClicked;
			this.powerUpButtonSprites[0].color = Color.gray;
			break;
		case PowerUpsEnum.Freeze:
			this.powerUpButtons[1].OnClickUIItem -= OnPowerUpButtonClicked;
			this.powerUpButtonSprites[1].color = Color.gray;
			break;
		case PowerUpsEnum.Shuffle:
			this.powerUpButtons[2].OnClickUIItem -= OnPowerUpButtonClicked;
			this.powerUpButtonSprites[2].color = Color.gray;
			break;
		case PowerUpsEnum.Frenzy:
			this.powerUpButtons[3].OnClickUIItem -= OnPowerUpButtonClicked;
			this.powerUpButtonSprites[3].color = Color.gray;
			break;
		case PowerUpsEnum.Vision:
			this.powerUpButtons[4].OnClickUIItem -= OnPowerUpButtonClicked;
			this.powerUpButtonSprites[4].color = Color.gray;
			break;
		}
	}

	private void EnablePowerUpButton(PowerUpsEnum powerUp) {
		switch (powerUp) {
		case PowerUpsEnum.Inspiration:
			this.powerUpButtons[0].OnClickUIItem += OnPowerUpButtonClicked;
			this.powerUpButtonSprites[0].color = Color.white;
			break;
		case PowerUpsEnum.Freeze:
			this.powerUpButtons[1].OnClickUIItem += OnPowerUpButtonClicked;
			this.powerUpButtonSprites[1].color = Color.white;
			break;
		case PowerUpsEnum.Shuffle:
			this.powerUpButtons[2].OnClickUIItem += OnPowerUpButtonClicked;
			this.powerUpButtonSprites[2].color = Color.white;
			break;
		case PowerUpsEnum.Frenzy:
			this.powerUpButtons[3].OnClickUIItem += OnPowerUpButtonClicked;
			this.powerUpButtonSprites[3].color = Color.white;
			break;
		case PowerUpsEnum.Vision:
			this.powerUpButtons[4].OnClickUIItem += OnPowerUpButtonClicked;
			this.powerUpButtonSprites[4].color = Color.white;
			break;
		}
	}

	/// <summary>
	/// Fixed button order that Disable/EnablePowerUpButton repeat; indexes outside 0–4 give Null.
	/// </summary>
	private PowerUpsEnum GetPowerUpForButton(int buttonIndex) {
		switch (buttonIndex) {
		case 0:
			return PowerUpsEnum.Inspiration;
		case 1:
			return PowerUpsEnum.Freeze;
		case 2:
			return PowerUpsEnum.Shuffle;
		case 3:
			return PowerUpsEnum.Frenzy;
		case 4:
			return PowerUpsEnum.Vision;
		default:
			return PowerUpsEnum.Null;
		}
	}

	/// <summary>
	/// The slot name is the enum member's name. A power-up with no case here keeps the slot's
	/// previous sprite.
	/// </summary>
	private void SetSlotPowerUp(PowerUpsEnum powerUp, int slot) {
		this.slotNameTexts[slot].text = powerUp.ToString();
		this.slotNameTexts[slot].Commit();
		switch (powerUp) {
		case PowerUpsEnum.Shuffle:
			this.slotIcons[slot].SetSprite(shuffleSpriteId);
			break;
		case PowerUpsEnum.Inspiration:
			this.slotIcons[slot].SetSprite(inspirationSpriteId);
			break;
		case PowerUpsEnum.Frenzy:
			this.slotIcons[slot].SetSprite(frenzySpriteId);
			break;
		case PowerUpsEnum.Freeze:
			this.slotIcons[slot].SetSprite(freezeSpriteId);
			break;
		case PowerUpsEnum.Vision:
			this.slotIcons[slot].SetSprite(visionSpriteId);
			break;
		}
	}

	public enum PowerUpConsumptionMethod {
		Coins = 0,
		FreeCharges = 1,
		Null = 2
	}
}
