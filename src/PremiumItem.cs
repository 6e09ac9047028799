/*
 * Plain data for one store product; color stays white unless the catalogue sets it.
 */
using UnityEngine;

public class PremiumItem 
{
	#region Variables

	public string productId;
	public string Name;
	public string imageName;
	public string Description;
	public string backgroundColor;
	public bool isAvailable;
	public PremiumItemTypeEnum type;
	public Color color = Color.white;
	public SecuredInt quantity;

	#endregion
}
