/*
 * Records the player's tile input during a round, or plays a stored round back. On Start, a replay
 * set through ReplayToLoad is turned into JSON and handed to a ReplayPlayer. That player parses it
 * and, in a coroutine, feeds each move to the tile input controller at its recorded time. With no
 * replay, a ReplayRecorder subscribes to input events and, when time runs out, saves the moves
 * with score and seed to prefs as JSON. The replay is held in a static field, so it can be set
 * before this controller starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using Newtonsoft.Json;

public class ReplayController : SolvaraMonoSingleton<ReplayController>
{
	#region variables
	/// <summary>
	/// Static, so a replay chosen before the scene loads is still there when Start runs; null means
	/// record instead of play.
	/// </summary>
	static Replay _replayToLoad;
	private ReplayRecorder _recorder;
	private ReplayPlayer _player;
	#endregion

	#region properties
	public static bool IsThereReplayToLoad { get { return _replayToLoad != null; } }
	public bool _IsThereReplayToLoad { get { return _replayToLoad != null; } }
	public static Replay ReplayToLoad {
		get { return _replayToLoad; }
		set { _replayToLoad = value; } 
	}
	#endregion

	#region unity methods
	void Start() {
		if (IsThereReplayToLoad) {
			// The replay object is turned back into JSON because the player only takes a string.
			_player = new ReplayPlayer(JsonConvert.SerializeObject(ReplayToLoad, Replay.JsonSettings));
		} else {
			_recorder = new ReplayRecorder();
			_recorder.StartRecording();
		}
	}

	// A replay is played once: the round after it is a new one.
	protected override void OnDestroy() {
		if (_player != null) _replayToLoad = null;
		base.OnDestroy();
	}
	#endregion
}

[Obfuscation (Exclude = true)]
public class ReplayMoveBase {
	public float time;

	/// <summary>
	/// Each move stamps its time from level load, which is the same clock ReplayPlayer waits
	/// against.
	/// </summary>
	public ReplayMoveBase() {
		time = Time.timeSinceLevelLoad;
	}
}

[Obfuscation (Exclude = true)]
public class BacktrackTileReplayMove : ReplayMoveBase {
	public int iterations;

	public BacktrackTileReplayMove() {}
	public BacktrackTileReplayMove(int iteration) {
		iterations = iteration;
	}
}

[Obfuscation (Exclude = true)]
public class ConnectLineReplayMove : ReplayMoveBase {
	public ConnectLineReplayMove() {}
}

public class ReplayPlayer
{
	/// <summary>
	/// Moves in recorded order; playback walks them front to back.
	/// </summary>
	public ReplayMoveBase[] replayMoveArr;

	public ReplayPlayer(string rawJson) {
		ParseReplayJson(rawJson);

		// Playback starts in a coroutine right after parsing, so the player needs no further call.
		Job.Make(_AttemptToPlayReplay());
	}

	void ParseReplayJson(string json) {
		// Each move's constructor stamps the current time; its recorded time is then read over it.
		replayMoveArr = JsonConvert.DeserializeObject<Replay>(json, Replay.JsonSettings).replayMoveList.ToArray();
	}

	private IEnumerator _AttemptToPlayReplay() {
		for(int fa = 0; fa < replayMoveArr.Length; ++fa) {
			// Waits the gap between the move's recorded time and now, both measured from level
			// load, so timing errors don't add up: a move at 5.2 s reached at 3.0 s waits 2.2 s.
			yield return new WaitForSeconds(replayMoveArr[fa].time - Time.timeSinceLevelLoad);

			// Moves are matched by type, add-tile first, then backtrack, then release; a move of
			// any other type is skipped.
			AddTileReplayMove addTileMove = replayMoveArr[fa] as AddTileReplayMove;
			if(addTileMove != null) {
				TileboardInputController.Instance.AddPoint(new PointInt(addTileMove.x, addTileMove.y));
				continue;
			}

			BacktrackTileReplayMove backtrackMove = replayMoveArr[fa] as BacktrackTileReplayMove;
			if(backtrackMove != null) {
				TileboardInputController.Instance.RemoveLastFewPoints(backtrackMove.iterations);
				continue;
			}

			ConnectLineReplayMove connectMove = replayMoveArr[fa] as ConnectLineReplayMove;
			if(connectMove != null) {
				TileboardInputController.Instance.ConnectTiles();
				continue;
			}
		}
	}
}

public class ReplayRecorder
{
	/// <summary>
	/// Starts with room for 256 moves and grows past that as needed.
	/// </summary>
	public List<ReplayMoveBase> replayMoveList = new List<ReplayMoveBase>(256);

	public ReplayRecorder() {

	}

	#region private methods
	/// <summary>
	/// Hooks the three input events and the time-over event; each input event appends one move.
	/// </summary>
	public void StartRecording() {
		TileboardInputController.Instance.OnUserDrawOnTile += OnUserDrawTile;
		TileboardInputController.Instance.OnUserBacktrackTile += OnUserBackTrack;
		TileboardInputController.Instance.OnUserReleaseLine += OnUserRelease;

		TimeController.Instance.OnTimeOver += _SaveReplayToStorage;
	}

	/// <summary>
	/// Removes the handlers added in StartRecording.
	/// </summary>
	public void EndRecording() {
		TileboardInputController.Instance.OnUserDrawOnTile -= OnUserDrawTile;
		TileboardInputController.Instance.OnUserBacktrackTile -= OnUserBackTrack;
		TileboardInputController.Instance.OnUserReleaseLine -= OnUserRelease;
		TimeController.Instance.OnTimeOver -= _SaveReplayToStorage;
	}

	void OnUserDrawTile (PointInt coord) {
		replayMoveList.Add(new AddTileReplayMove(coord));
	}
	void OnUserBackTrack(int numBacktrackIterations) {
		replayMoveList.Add(new BacktrackTileReplayMove(numBacktrackIterations));
	}
	void OnUserRelease() {
		replayMoveList.Add(new ConnectLineReplayMove());
	}

	/// <summary>
	/// On time over, the list itself, not a copy, goes into the Replay with game mode 0, and the
	/// JSON, with type names, is stored under the save key and flushed.
	/// </summary>
	void _SaveReplayToStorage() {
		Replay replay = new Replay();
		replay.gameMode = 0;
		replay.score = ScoreController.TotalScore;
		replay.seed = GameManager.Instance.RandomSeed;
		replay.replayMoveList = replayMoveList;
		PreviewLabs.PlayerPrefs.SetString(GameGlobals.SaveGameKey, JsonConvert.SerializeObject(replay, Replay.JsonSettings));
		PreviewLabs.PlayerPrefs.Flush();
	}
	#endregion private methods
}
