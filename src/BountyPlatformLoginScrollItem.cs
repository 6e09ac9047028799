/*
 * Sign-in row of the bounty list; UpdateUI sets its logo and button label, and BountyPanel hooks
 * ClaimBtn.
 */
using UnityEngine;

public class BountyPlatformLoginScrollItem : MonoBehaviour {

	public tk2dSprite PlatformLogo;

	public tk2dTextMesh ButtonText;

	public tk2dUIItem ClaimBtn;

	public void UpdateUI()
	{
		PlatformLogo.SetSprite("googlePlayLogo");
		ButtonText.text = "Log Into Google Play";
	}
}
