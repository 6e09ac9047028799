// Host-side only: a text on the arrow that Vision lays between two tiles (the TileLinkArrow prefab),
// naming the two cells it links, so that `show` prints where the arrows lie.
using UnityEngine;

public class ArrowCaption : MonoBehaviour
{
    public tk2dTextMesh Caption;

    /// <summary>
    /// PowerUpVision puts each arrow 30 units back from the middle of its two tiles, turned from the
    /// first towards the second: the pair whose middle and direction match is the one shown,
    /// as "S>A 2,3>3,3" (letters, then cells).
    /// </summary>
    void LateUpdate()
    {
        TileBoardController controller = TileBoardController.Reference;
        if (controller == null)
            return;
        TileBoard board = controller.TileBoardInstance;
        float angle = transform.eulerAngles.z * Mathf.Deg2Rad;
        Vector3 dir = new Vector3((float)System.Math.Cos(angle), (float)System.Math.Sin(angle), 0f);
        Vector3 middle = transform.position + dir * 30f;
        middle.z = 0f;
        for (int x = 0; x < TileBoard.BOARD_NUM_TILE_WIDTH; x++)
            for (int y = 0; y < TileBoard.BOARD_NUM_TILE_HEIGHT; y++)
                for (int dx = -1; dx <= 1; dx++)
                    for (int dy = -1; dy <= 1; dy++)
                    {
                        WordTileObject from = board.GetTile(x, y);
                        WordTileObject to = board.GetTile(x + dx, y + dy);
                        if ((dx == 0 && dy == 0) || from == null || to == null)
                            continue;
                        Vector3 a = board.TileToWorldPoint(x, y);
                        Vector3 b = board.TileToWorldPoint(x + dx, y + dy);
                        Vector3 m = (a + b) / 2f;
                        m.z = 0f;
                        Vector3 step = b - a;
                        step.z = 0f;
                        if ((m - middle).magnitude < 5f && Vector3.Dot(step.normalized, dir) > 0.99f)
                        {
                            Caption.text = from.DisplayAlphabet + ">" + to.DisplayAlphabet + " " + x + "," + y + ">" + (x + dx) + "," + (y + dy);
                            return;
                        }
                    }
        Caption.text = "";
    }
}
