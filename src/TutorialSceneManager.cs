/*
 * Runs the tutorial as a sequence of lessons. Each lesson places its pooled prefab and spawns a
 * fixed word's tiles on the shared tile board. Any board modification counts as finishing the
 * current lesson: its object is recycled and the next lesson starts. After the last lesson it
 * counts one played game, ends scoring and fades to a scene chosen by whether the word database
 * has loaded. Awake creates the pools and subscribes before Start spawns lesson 0.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialSceneManager : MonoBehaviour
{
	private GameObject _currentLessonObject;

	/// <summary>
	/// Static, so the value outlives this component; Start resets it to 0 for each run.
	/// </summary>
	private static int _currentLesson = 0;

	private TileBoardController _tileBoardController;

	public GameObject[] LessonPrefabs = new GameObject[5];

	private void Awake()
	{
		_tileBoardController = TileBoardController.Instance;
		foreach (GameObject lessonPrefab in LessonPrefabs)
		{
			// One pooled object per prefab is enough, because only one lesson object is live at a
			// time.
			ObjectPoolManager.CreatePool(lessonPrefab, 1);
		}
		_tileBoardController.OnTileBoardModified += HandleTileBoardModified;
	}

	private void Start()
	{
		_currentLesson = 0;
		_currentLessonObject = ObjectPoolManager.InstantiateGO(LessonPrefabs[_currentLesson], new Vector3(540f, 960f, 1f), Quaternion.identity);
		ScoreController.Instance.MyStart();
		StartCoroutine(SpawnLessonTiles(_currentLesson));
		MainMenuSceneManager.DefaultScreen = MainMenuSceneManager.Screens.Play;
	}

	/// <summary>
	/// Both tile arrays are ignored. Only the fact that the board changed advances the lesson.
	/// </summary>
	private void HandleTileBoardModified(WordTileObject[] oldTiles, WordTileObject[] newTiles)
	{
		ObjectPoolManager.RecycleToPool(_currentLessonObject);
		_currentLesson++;
		// With five prefabs, lessons 0 to 4 run, and the fifth board modification leads to the
		// end-of-tutorial branch.
		if (_currentLesson < LessonPrefabs.Length)
		{
			_currentLessonObject = ObjectPoolManager.InstantiateGO(LessonPrefabs[_currentLesson], new Vector3(540f, 960f, 1f), Quaternion.identity);
			StartCoroutine(SpawnLessonTiles(_currentLesson));
			return;
		}
		UserDataManager.Instance.Data.TotalNumOfGamesPlayed++;
		Debug.Log("HEREREEE");
		ScoreController.Instance.EndGame();
		// If the database is loaded, the game returns to the main menu. Otherwise it goes through
		// the preload scene first.
		if (WordLibrary.Instance.IsSqlLiteLoaded)
		{
			FadeCamera.FadeOut(delegate
			{
				SceneManager.LoadScene("MainMenuScene");
			}, 2f);
		}
		else
		{
			FadeCamera.FadeOut(delegate
			{
				SceneManager.LoadScene("PreloadScene");
			}, 2f);
		}
	}

	/// <summary>
	/// x and y are board grid coordinates. The delay staggers the scale-up animation.
	/// </summary>
	private void SpawnTile(int x, int y, char letter, float delay)
	{
		WordTileObject tile = _tileBoardController.CreateWordTileObject(new PointInt(x, y), letter);
		tile.AnimateScaleUpNAppearAtPosition(delay);
	}

	/// <summary>
	/// The offset adds to the board's current position. Lesson 1 moves it by +100 and lesson 3 by
	/// -100, which returns it to where it started.
	/// </summary>
	private void ShiftTileBoard(float offsetX)
	{
		Transform boardTransform = _tileBoardController.TileBoardInstance.transform;
		boardTransform.localPosition = new Vector3(boardTransform.localPosition.x + offsetX, boardTransform.localPosition.y, boardTransform.localPosition.z);
	}

	/// <summary>
	/// Tiles appear 0.15 seconds apart. Every lesson after the first waits one second before
	/// spawning, and a lesson number without a case spawns nothing.
	/// </summary>
	private IEnumerator SpawnLessonTiles(int lesson)
	{
		switch (lesson)
		{
		case 0:
			SpawnTile(1, 1, 'F', 0f);
			SpawnTile(2, 1, 'U', 0.15f);
			SpawnTile(3, 1, 'N', 0.3f);
			break;
		case 1:
			ShiftTileBoard(100f);
			yield return new WaitForSeconds(1f);
			SpawnTile(0, 1, 'B', 0f);
			SpawnTile(1, 0, 'E', 0.15f);
			SpawnTile(2, 1, 'S', 0.3f);
			SpawnTile(3, 0, 'T', 0.45f);
			break;
		case 2:
			yield return new WaitForSeconds(1f);
			SpawnTile(3, 1, 'W', 0f);
			SpawnTile(2, 1, 'O', 0.15f);
			SpawnTile(1, 1, 'R', 0.3f);
			SpawnTile(0, 1, 'D', 0.45f);
			break;
		case 3:
			ShiftTileBoard(-100f);
			yield return new WaitForSeconds(1f);
			SpawnTile(0, 1, 'S', 0f);
			SpawnTile(1, 1, 'U', 0.15f);
			SpawnTile(2, 1, 'P', 0.3f);
			SpawnTile(3, 1, 'E', 0.45f);
			SpawnTile(4, 1, 'R', 0.6f);
			break;
		case 4:
			yield return new WaitForSeconds(1f);
			SpawnTile(0, 1, 'S', 0f);
			SpawnTile(1, 1, 'P', 0.15f);
			SpawnTile(2, 1, 'E', 0.3f);
			SpawnTile(3, 1, 'L', 0.45f);
			SpawnTile(4, 1, 'L', 0.6f);
			break;
		}
	}
}
