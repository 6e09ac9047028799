using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// A recorded game: mode, final score and the ordered moves.
/// </summary>
public class Replay
{
    public int gameMode;
    public int score;
    public int seed;

    public List<ReplayMoveBase> replayMoveList;

    // The moves keep their type names, so each comes back as the move it was.
    public static readonly JsonSerializerSettings JsonSettings = new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto };
}
