using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The first scene. Waits for the saved data and the word database, then opens the tutorial for a
/// player who has not played a game yet, else the main menu.
/// </summary>
public class PreloadSceneManager : MonoBehaviour
{
	private IEnumerator Start()
	{
		// WordLibrary extracts the database when first touched; its progress reaches 1 only once
		// the connection is open.
		while (!SolvaraMonoSingleton<UserDataManager>.Instance.IsInitialized || WordLibrary.Instance.UncompressSQLiteProgress < 1f)
		{
			yield return null;
		}
		if (SolvaraMonoSingleton<UserDataManager>.Instance.Data.TotalNumOfGamesPlayed == 0)
		{
			SceneManager.LoadScene("TutorialScene");
		}
		else
		{
			SceneManager.LoadScene("MainMenuScene");
		}
	}
}
