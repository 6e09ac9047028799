/*
 * Builds the store catalogue: each index from 0 to 9 maps to a freshly built PremiumItem, and a
 * product id is resolved by scanning those indices in order. The two permanent upgrades read the
 * user's saved lab upgrades on every call, so the user data singleton must be available before
 * either lookup runs.
 */
using UnityEngine;

public static class IAPData 
{
	#region Properties
	//Cashed
	public static readonly int MAX_INDEX = 10;
	
	#endregion
	
	#region Methods
	
	public static PremiumItem GetPremiumItem(int index)
	{
		switch(index)
		{
			case 0:
				// Cases 0 and 1 are permanent multipliers with quantity 0 and a shared custom
				// color.
				PremiumItem premiumItem = new PremiumItem{productId = "spellwords_double_coin", Name = "Double Coins", imageName = "labIconx2Crystal", Description = "Earn double crystals every game!", type = PremiumItemTypeEnum.PermanentDoubleCoin, isAvailable = true, quantity = 0, color = new Color(0.76f, 0.365f, 1f, 1f)};
				// An upgrade the user already owns is flagged by backgroundColor "BOUGHT" and
				// isAvailable false; otherwise it stays available.
				if(SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.DoubleCoinsUpgrade))
				{
					premiumItem.backgroundColor = "BOUGHT";
					premiumItem.isAvailable = false;                                                                                                    
                }
				return premiumItem;
            case 1:
                PremiumItem premiumItem2 = new PremiumItem { productId = "spellwords_triple_exp", Name = "Triple Experience", imageName = "labIconx3Exp", Description = "Earn triple experience every game!", type = PremiumItemTypeEnum.PermanentTripleExp, isAvailable = true, quantity = 0, color = new Color(0.76f, 0.365f, 1f, 1f) };
                if (SolvaraMonoSingleton<UserDataManager>.Instance.Data.NewLabUpgrades.ContainsKey(LabUpgradesEnum.TripleExpUpgrade))
                {
                    premiumItem2.backgroundColor = "BOUGHT";
                    premiumItem2.isAvailable = false;
                }
                return premiumItem2;
            case 2:
				// Consumable packs carry their amount in quantity and keep the default white
				// color.
				return new PremiumItem{productId = "spellwords_heart10", Name = "10 Hearts", imageName = "labIconHearts", Description = "More games!", type = PremiumItemTypeEnum.Heart, quantity = 10, isAvailable = true};
			case 3:
				return new PremiumItem{productId = "spellwords_heart30", Name = "30 Hearts", imageName = "labIconMoreHearts", Description = "20+10 Bonus Hearts!", type = PremiumItemTypeEnum.Heart, quantity = 30, isAvailable = true};
			case 4:
				return new PremiumItem{productId = "spellwords_heart200", Name = "200 Hearts", imageName = "labIconMoreHearts", Description = "130+70 Bonus Hearts!", type = PremiumItemTypeEnum.Heart, quantity = 200, isAvailable = true};
			case 5:
				return new PremiumItem{productId = "spellwords_heart400", Name = "400 Hearts", imageName = "labIconMoreHearts", Description = "200+200 Bonus Hearts!", type = PremiumItemTypeEnum.Heart, quantity = 400, isAvailable = true};
			case 6:
				return new PremiumItem{productId = "spellwords_crystal200", Name = "200 Crystals", imageName = "labIcon200Crystal", Description = "200 Crystals to boost your games!", type = PremiumItemTypeEnum.Crystal, quantity = 200, isAvailable = true};
			case 7:
				return new PremiumItem{productId = "spellwords_crystal600", Name = "600 Crystals", imageName = "labIcon500Crystal", Description = "400+200 Bonus Crystals!", type = PremiumItemTypeEnum.Crystal, quantity = 600, isAvailable = true};
			case 8:
				return new PremiumItem{productId = "spellwords_crystal4000", Name = "4,000 Crystals", imageName = "labIcon12000Crystal", Description = "2400+1600 Bonus Crystals!", type = PremiumItemTypeEnum.Crystal, quantity = 4000, isAvailable = true};
			case 9:
				return new PremiumItem{productId = "spellwords_crystal8000", Name = "8,000 Crystals", imageName = "labIcon12000Crystal", Description = "4000+4000 Bonus Crystals!", type = PremiumItemTypeEnum.Crystal, quantity = 8000, isAvailable = true};
			default:
				// Out-of-range indices return a blank item rather than null, with empty strings
				// and default type and quantity.
				return new PremiumItem{productId = string.Empty, Name = string.Empty, imageName = string.Empty, Description = string.Empty};
		}
	}
	
	public static PremiumItem GetPremiumItem(string productId)
	{
		// Each step rebuilds one item, so an id found at index 3 costs four constructions.
		for (int i = 0; i < MAX_INDEX;i++)
		{
			PremiumItem premiumItem = GetPremiumItem(i);
			if(premiumItem.productId.Equals(productId))
				return premiumItem;
		}
		// Unknown, empty or null ids return null, unlike the blank item from the index overload.
		return null;
	}
	
	#endregion
}
