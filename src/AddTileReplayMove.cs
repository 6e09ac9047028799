/// <summary>
/// Replay move that stores the x and y coordinates copied from a PointInt.
/// </summary>
[System.Reflection.Obfuscation(Exclude = true)]
public class AddTileReplayMove : ReplayMoveBase {
	public int x;

	public int y;

	public AddTileReplayMove() {
	}

	public AddTileReplayMove(PointInt point) {
		this.x = point.x;
		this.y = point.y;
	}
}
