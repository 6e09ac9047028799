using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A recorded game: mode, final score and the ordered moves.
/// </summary>
public class Replay
{
    public int gameMode;
    public int score;
    public int seed;

    public List<ReplayMoveBase> replayMoveList;
}
