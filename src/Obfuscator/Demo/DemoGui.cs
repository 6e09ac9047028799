/*
 * Button handlers for a demo menu: the two start handlers log and load the demo game scene, the
 * two end handlers log and quit; two of them carry DoNotRename.
 */
namespace Obfuscator.Demo
{
	using Obfuscator.Attribute;
	using UnityEngine;

	public class DemoGui : MonoBehaviour
	{
		[DoNotRename]
		public void GameStart_OnClick()
		{
			Debug.Log("Start GAME!");
			Application.LoadLevel("Demo_Gui_GameScene");
		}

		public void GameStart_WithoutAttribute_OnClick()
		{
			Debug.Log("Start GAME without Attribute!");
			Application.LoadLevel("Demo_Gui_GameScene");
		}

		[DoNotRename]
		public void EndGame_OnClick()
		{
			Debug.Log("End GAME!");
			Application.Quit();
		}

		public void EndGame_WithoutAttribute_OnClick()
		{
			Debug.Log("End GAME without Attribute!");
			Application.Quit();
		}
	}
}
