/*
 * Maps hardware keys to scene loads after a 0.3-second fade: F2 or Escape go to the main menu, F1
 * or Menu reload the game scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class AndroidHardwareKeysInGame : MonoBehaviour
{
	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.F2) || Input.GetKeyDown(KeyCode.Escape))
		{
			FadeCamera.FadeOut(delegate
			{
				SceneManager.LoadScene("MainMenuScene");
			}, 0.3f);
		}
		if (Input.GetKeyDown(KeyCode.F1) || Input.GetKeyDown(KeyCode.Menu))
		{
			FadeCamera.FadeOut(delegate
			{
				SceneManager.LoadScene("GameScene");
			}, 0.3f);
		}
	}
}
