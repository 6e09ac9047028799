using UnityEngine;

/// <summary>
/// In-app purchases, asked of the store's billing service (BillingStandIn). A paid purchase grants
/// the catalogue item by its type and is saved at once.
/// </summary>
public class IAPService : SolvaraMonoSingleton<IAPService>
{
	#region Methods

	/// <summary>
	/// False while no product list with prices has come from the store; the billing service here
	/// has none, so the lab buttons read "GET".
	/// </summary>
	public bool IsInitialized()
	{
		return false;
	}

	public string GetProductPriceString(string productId)
	{
		return "GET";
	}

	public void BuyProduct(string productId)
	{
		PremiumItem item = IAPData.GetPremiumItem(productId);
		if (item == null || !item.isAvailable)
		{
			return;
		}
		if (!BillingStandIn.IsPaid(productId))
		{
			SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.AnimateIn();
			SolvaraMonoSingletonFloatingPanel<DialogFloatingPanel>.Instance.UpdatePanel("Purchase failed",
				"The purchase was not completed.",
				"Close");
			return;
		}
		GrantItem(item);
	}

	/// <summary>
	/// Grants again each permanent upgrade the store reports paid that the player does not own.
	/// </summary>
	public void RestorePurchases()
	{
		for (int i = 0; i < IAPData.MAX_INDEX; i++)
		{
			PremiumItem item = IAPData.GetPremiumItem(i);
			bool isPermanent = item.type == PremiumItemTypeEnum.PermanentDoubleCoin || item.type == PremiumItemTypeEnum.PermanentTripleExp;
			if (isPermanent && item.isAvailable && BillingStandIn.IsPaid(item.productId))
			{
				GrantItem(item);
			}
		}
	}

	private void GrantItem(PremiumItem item)
	{
		UserData data = SolvaraMonoSingleton<UserDataManager>.Instance.Data;
		switch (item.type)
		{
		case PremiumItemTypeEnum.Heart:
			data.Lives += item.quantity;
			break;
		case PremiumItemTypeEnum.Crystal:
			data.Coins += item.quantity;
			break;
		case PremiumItemTypeEnum.PermanentDoubleCoin:
			data.NewLabUpgrades[LabUpgradesEnum.DoubleCoinsUpgrade] = 1;
			break;
		case PremiumItemTypeEnum.PermanentTripleExp:
			data.NewLabUpgrades[LabUpgradesEnum.TripleExpUpgrade] = 1;
			break;
		}
		data.IAPIds.Add(item.productId);
		SolvaraMonoSingleton<UserDataManager>.Instance.SaveLocalData();

		// Shows the new state, e.g. "BOUGHT" on a permanent upgrade.
		LabPanel labPanel = SolvaraMonoSingleton<LabPanel>.Reference;
		if (labPanel != null && labPanel.isActiveAndEnabled)
		{
			labPanel.Refresh();
		}
	}

	#endregion
}
