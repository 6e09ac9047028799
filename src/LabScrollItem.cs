/*
 * Fills one lab row from either a power-up upgrade level or a premium item, and turns the row's
 * buy and info buttons into the matching action. LabPanel reuses each instance for many rows, so
 * each UpdateData overload resets every field it shows and records which source is attached.
 * BuyBtnPressed reads that record to choose between the IAP service and a coin-based upgrade. Coin
 * upgrades go through the shared DialogFloatingPanel, whose buttons this row subscribes to only
 * while its confirmation is open. A completed upgrade asks the owning LabPanel to refresh one
 * second later.
 */
using UnityEngine;

public class LabScrollItem : SolvaraMonoBehaviour
{
    public GameObject LabUpgradeParticleEffectPrefab;
    public tk2dTextMesh Title;
    public tk2dTextMesh Level;
    public tk2dTextMesh Description;
    public tk2dSprite Icon;
    public tk2dTextMesh IconAmt;
    public tk2dBaseSprite IconBg;
    public tk2dUIItem BuyBtn;
    public tk2dTextMesh BuyCost;
    public tk2dSprite CurrencySprite;
    public tk2dBaseSprite BuyBtnFill;
    public tk2dUIItem MoreInfoBtn;

    /// <summary>
    /// Only one of these two is meaningful at a time: power-up rows clear the premium item, and
    /// premium rows set the power-up to Null.
    /// </summary>
    private PowerUpsEnum _attachedPowerUp;
    private PremiumItem _attachedPremiumItem;
    private LabPanel _labPanel;

    private static readonly Color _defaultIconBgColor = new Color(1, 1, 0.69f, 1);

    /// <summary>
    /// Handlers are attached here rather than in UpdateData, so repeated data updates add no extra
    /// subscriptions.
    /// </summary>
    void Start()
    {
        BuyBtn.OnClick += BuyBtnPressed;
        MoreInfoBtn.OnClick += InfoBtnPressed;
    }

    public void AttachLabPanelReference(LabPanel labPanel)
    {
        _labPanel = labPanel;
    }

    /// <summary>
    /// Shows the next level to buy rather than the owned one: at owned level 3 the row reads Level
    /// 4 and is priced at GetUpgradeCost(4). At level 10 or above the row is shown as maxed out.
    /// </summary>
    public void UpdateData(PowerUpsEnum powerUp)
    {
        _attachedPowerUp = powerUp;
        _attachedPremiumItem = null;
        //reset any adjustments from before
        Icon.SetSprite(PowerUpsData.GetIconSpriteName(powerUp));
        Title.text = powerUp.ToString();
        Title.Commit();
        IconBg.color = _defaultIconBgColor;

        var curLevel = PowerUpsData.GetUserUpgradeLevel(powerUp);
        if (curLevel < 10)
        {
            Level.text = "Level " + (curLevel + 1);
            Level.Commit();

            IconAmt.text = (curLevel + 1).ToString();
            IconAmt.Commit();

            var levelReq = PowerUpsData.GetUnlockLevel(powerUp, curLevel + 1);
            var userLvl = SolvaraMonoSingleton<UserDataManager>.Instance.Data.CalculateCurLvl();
            // The description is still shown while the upgrade is locked, prefixed by the player
            // level it needs.
            if (userLvl < levelReq)
            {
                Description.text = "Unlocks at level " + levelReq + ".\n" + PowerUpsData.GetUpgradeDescription(powerUp, curLevel + 1);
                Description.Commit();
            }
            else
            {
                Description.text = PowerUpsData.GetUpgradeDescription(powerUp, curLevel + 1);
                Description.Commit();
            }

            var upgradeCost = PowerUpsData.GetUpgradeCost(curLevel + 1);
            // A cost of zero or less is labelled FREE and drawn without the currency icon.
            if (upgradeCost > 0)
            {
                SetPriceCost(PowerUpsData.GetUpgradeCost(curLevel + 1).ToString("n0"), true);
            }
            else
            {
                SetPriceCost("FREE", false);
            }
            // The fill is green only when both the level requirement and the coin cost are met,
            // matching the checks BuyBtnPressed makes.
            if (userLvl >= levelReq && SolvaraMonoSingleton<UserDataManager>.Instance.Data.Coins >= upgradeCost)
            {
                BuyBtnFill.color = Color.green;
            }
            else
            {
                BuyBtnFill.color = Color.red;
            }
            // Hidden elements are moved far off-screen instead of being deactivated, so each
            // update must move them back, as here.
            BuyBtn.transform.localPosition = Vector3.zero;
        }
        else
        {
            Level.text = "Level 10";
            Level.Commit();

            IconAmt.text = "10";
            IconAmt.Commit();

            Description.text = "Maximum upgrade achieved!";
            Description.Commit();

            BuyBtn.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
        }

        // The info button only applies to power-ups; the premium overload moves it away.
        MoreInfoBtn.transform.localPosition = Vector3.zero;
    }

    public void UpdateData(PremiumItem premiumItemData)
    {
        _attachedPowerUp = PowerUpsEnum.Null;
        _attachedPremiumItem = premiumItemData;
        //reset any adjustments from before
        Icon.SetSprite(premiumItemData.imageName);
        // White is treated as no tint and falls back to the default background colour.
        if (premiumItemData.color == Color.white)
        {
            IconBg.color = _defaultIconBgColor;
        }
        else
        {
            IconBg.color = premiumItemData.color;
        }

        // A quantity of zero or less shows no amount.
        if (premiumItemData.quantity > 0)
        {
            IconAmt.text = premiumItemData.quantity.ToString("n0");
        }
        else
        {
            IconAmt.text = string.Empty;
        }
        IconAmt.Commit();
        Title.text = premiumItemData.Name;
        Title.Commit();
        Description.text = premiumItemData.Description;
        Description.Commit();

        if (premiumItemData.isAvailable)
        {
            // GET stays as the label until the IAP service is initialised and can supply the
            // product's price string.
            string price = "GET";
            if (SolvaraMonoSingleton<IAPService>.Instance.IsInitialized())
            {
                price = SolvaraMonoSingleton<IAPService>.Instance.GetProductPriceString(premiumItemData.productId);
            }
            SetPriceCost(price, false);
        }
        else
        {
            SetPriceCost(premiumItemData.backgroundColor != null ? premiumItemData.backgroundColor : string.Empty, false);
        }

        // Premium rows always show a green buy button; availability is only checked when the
        // button is pressed.
        BuyBtnFill.color = Color.green;
        BuyBtn.transform.localPosition = Vector3.zero;

        Level.text = string.Empty;
        Level.Commit();
        MoreInfoBtn.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
    }

    /// <summary>
    /// With the icon, the text shifts left by half the icon width and the icon sits at half the
    /// text width, roughly centring the pair. A z of -0.2 keeps both in front of the button fill.
    /// </summary>
    private void SetPriceCost(string cost, bool addCurrencyIcon)
    {
        BuyCost.text = cost;
        BuyCost.Commit();

        if (addCurrencyIcon)
        {
            Vector3 buyCostSize = BuyCost.GetEstimatedMeshBoundsForString(BuyCost.text).size;
            BuyCost.transform.localPosition = new Vector3(-CurrencySprite.GetBounds().size.x / 2, 0, -0.2f);
            CurrencySprite.transform.localPosition = new Vector3(buyCostSize.x / 2, 0, -0.2f);
        }
        else
        {
            CurrencySprite.transform.localPosition = new Vector3(10000f, 10000f, 10000f);
            BuyCost.transform.localPosition = new Vector3(0, 0, -0.2f);
        }
    }

    private void BuyBtnPressed()
    {
        // Premium items are checked first, because power-up rows always clear
        // _attachedPremiumItem.
        if (_attachedPremiumItem != null)
        {
            if (_attachedPremiumItem.type == PremiumItemTypeEnum.Exp)
            {
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.Exp += 1000000;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades[LabUpgradesEnum.InspirationLvlUpgrade] = 10;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades[LabUpgradesEnum.FreezeLvlUpgrade] = 10;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades[LabUpgradesEnum.ShuffleLvlUpgrade] = 10;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades[LabUpgradesEnum.FrenzyLvlUpgrade] = 10;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades[LabUpgradesEnum.VisionLvlUpgrade] = 10;
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.SetStoredPowerUpCount(PowerUpsEnum.Vision, 5);
            }
            else if (_attachedPremiumItem.type == PremiumItemTypeEnum.Restore)
            {
                SolvaraMonoSingleton<IAPService>.Instance.RestorePurchases();
            }
            else if (_attachedPremiumItem.isAvailable)
            {
                SolvaraMonoSingleton<IAPService>.Instance.BuyProduct(_attachedPremiumItem.productId);
            }
        }
        else if (_attachedPowerUp != PowerUpsEnum.Null)
        {
            var curLvl = PowerUpsData.GetUserUpgradeLevel(_attachedPowerUp);
            int lvlReq = PowerUpsData.GetUnlockLevel(_attachedPowerUp, curLvl + 1);
            var upgradeCost = PowerUpsData.GetUpgradeCost(curLvl + 1);
            var userLvl = SolvaraMonoSingleton<UserDataManager>.Instance.Data.CalculateCurLvl();
            // Checks run in order: the level requirement, then coins, then whether a paid
            // confirmation is needed. A zero cost skips the dialog entirely.
            if (userLvl < lvlReq)
            {
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Unable to purchase",
                    "You have not met the level requirements to purchase this upgrade.",
                    "Close");
            }
            else if (SolvaraMonoSingleton<UserDataManager>.Instance.Data.Coins < upgradeCost)
            {
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Unable to purchase",
                    "You do not have enough crystals to purchase this upgrade. Play more games or visit the Good Stuff tab to get more crystals.",
                    "Close");
            }
            else if (upgradeCost > 0)
            {
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Confirm Purchase?",
                    "Do you wish to purchase upgrade for " + upgradeCost.ToString("n0") + " Crystals?",
                    "Ok", "Cancel");

                // The dialog is shared by every row, so removing before adding keeps one
                // subscription per row even after repeated presses. DialogCancelBtnOnClick removes
                // both handlers again.
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.OkBtn.OnClick -= DialogOkBtnOnClick;
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.OkBtn.OnClick += DialogOkBtnOnClick;
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.CancelBtn.OnClick -= DialogCancelBtnOnClick;
                SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.CancelBtn.OnClick += DialogCancelBtnOnClick;
            }
            else
            {
                // Free upgrades apply at once and also set the stored count of this power-up to 2.
                PowerUpsData.SetUserUpgradeLevel(_attachedPowerUp, 1);
                SolvaraMonoSingleton<UserDataManager>.Instance.Data.SetStoredPowerUpCount(_attachedPowerUp, 2);

                // Vector3.back * 20 places the effect 20 units nearer the camera, so it draws over
                // the row; it is destroyed after 2 seconds.
                GameObject effect = (GameObject)Instantiate(LabUpgradeParticleEffectPrefab, transform.position + Vector3.back * 20, Quaternion.identity);
                Destroy(effect, 2);

                // The refresh waits one second so the effect plays before the row content changes.
                // It relies on AttachLabPanelReference having been called.
                StartCoroutine(Utility.WaitForSecondsCallBackCoroutine(1, () =>
                {
                    _labPanel.Refresh();
                }));
            }
        }

    }

    void DialogOkBtnOnClick()
    {
        // The cost is read before the level changes, so it matches the level being bought rather
        // than the one after it.
        var curLvl = PowerUpsData.GetUserUpgradeLevel(_attachedPowerUp);
        var upgradeCost = PowerUpsData.GetUpgradeCost(curLvl + 1);
        PowerUpsData.SetUserUpgradeLevel(_attachedPowerUp, 1);
        SolvaraMonoSingleton<UserDataManager>.Instance.Data.Coins -= upgradeCost;

        GameObject effect = (GameObject)Instantiate(LabUpgradeParticleEffectPrefab, transform.position + Vector3.back * 20, Quaternion.identity);
        Destroy(effect, 2);

        StartCoroutine(Utility.WaitForSecondsCallBackCoroutine(1, () =>
        {
            _labPanel.Refresh();
        }));
        // Unsubscribes both handlers, so dialogs later opened by other rows do not trigger this
        // row's purchase.
        DialogCancelBtnOnClick();
    }

    void DialogCancelBtnOnClick()
    {
        SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.OkBtn.OnClick -= DialogOkBtnOnClick;
        SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.CancelBtn.OnClick -= DialogCancelBtnOnClick;
    }

    /// <summary>
    /// Shows details for the attached power-up; premium rows move this button off-screen.
    /// </summary>
    private void InfoBtnPressed()
    {
        SolvaraMonoSingletonFloatingPanel<PowerUpDescriptionPanel>.Instance.AnimateIn();
        SolvaraMonoSingletonFloatingPanel<PowerUpDescriptionPanel>.Instance.UpdateUI(_attachedPowerUp);
    }
}
