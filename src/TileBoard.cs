/*
 * Holds a fixed 5 by 5 grid of WordTileObject references in a jagged array indexed [x][y], where
 * null means an empty cell. Get, set and remove calls are bounds-checked. It also maps between
 * cells and positions. The board transform marks the horizontal centre and the bottom edge, so
 * cell (0,0) centres at (-428, 107) from it and cell (4,4) at (428, 963). SetTile fills only empty
 * cells, so a tile is moved by calling RemoveTile first.
 */
using UnityEngine;

public class TileBoard : SolvaraMonoBehaviour 
{
    public static readonly int TILE_WIDTH = 214;
    public static readonly int TILE_WIDTH_HALF = TILE_WIDTH / 2;

    /// <summary>
    /// Radius of the circle around a cell centre used by the shrunk hit test in WorldToTilePoint;
    /// the squared value lets that test skip a square root.
    /// </summary>
    public static readonly int TILE_COLLISION_SPHERE_RADIUS = 85;
    public static readonly int TILE_COLLISION_SPHERE_RADIUS_SQR = TILE_COLLISION_SPHERE_RADIUS * TILE_COLLISION_SPHERE_RADIUS;

    public static readonly int BOARD_NUM_TILE_WIDTH = 5;
    public static readonly int BOARD_NUM_TILE_HEIGHT = 5;

    public static readonly int BOARD_WIDTH_PIXEL = BOARD_NUM_TILE_WIDTH * TILE_WIDTH;
    public static readonly int BOARD_HEIGHT_PIXEL = BOARD_NUM_TILE_HEIGHT * TILE_WIDTH;

    /// <summary>
    /// The outer index is the column x and the inner index is the row y; every slot is null after
    /// Awake.
    /// </summary>
    private WordTileObject[][] _tileGridObjects;

    // ====
    public int TotalTiles { get { return BOARD_NUM_TILE_WIDTH * BOARD_NUM_TILE_HEIGHT; } }

    private void Awake()
    {
        // Awake allocates the grid so it exists before any Start code calls into the board.
        _tileGridObjects = new WordTileObject[BOARD_NUM_TILE_WIDTH][];
        for (int i = 0; i < BOARD_NUM_TILE_WIDTH; i++)
        {
            _tileGridObjects[i] = new WordTileObject[BOARD_NUM_TILE_HEIGHT];
        }
    }

	// === Public Functions

    public WordTileObject GetTile(PointInt point)
    {
        return GetTile(point.x, point.y);
    }

	// if position not valid or not exist, return null,
    public WordTileObject GetTile(int x, int y)
    {
        if (x < 0 ||
            x >= BOARD_NUM_TILE_WIDTH ||
            y < 0 ||
            y >= BOARD_NUM_TILE_HEIGHT)
        {
            return null;
        }

        return _tileGridObjects[x][y];
    }

    /// <summary>
    /// Reads the index row by row: index 7 gives x = 7 % 5 = 2 and y = 7 / 5 = 1.
    /// </summary>
    public WordTileObject GetTile(int index)
    {
		// if position not valid or not exist, return null,
        if (index < 0 ||
            index >= TotalTiles)
        {
            return null;
        }

        return _tileGridObjects[index % BOARD_NUM_TILE_WIDTH][index / BOARD_NUM_TILE_HEIGHT];
    }

    /// <summary>
    /// Uses the same mapping as GetTile(int index) without a range check, so 27 gives (2, 5), which
    /// is off the board.
    /// </summary>
    public PointInt IndexToBoardCoordinate(int index)
    {
        // not do checking
        return new PointInt(index % BOARD_NUM_TILE_WIDTH, index / BOARD_NUM_TILE_HEIGHT);
    }

    /// <summary>
    /// The cell must be on the board and occupied, because the array is read directly.
    /// </summary>
    public char GetTileChar(int x, int y)
    {
        return _tileGridObjects[x][y].DisplayAlphabet;
    }

    /// <summary>
    /// Returns one slot per point, in order; off-board or empty points give null slots.
    /// </summary>
    public WordTileObject[] GetTiles(PointInt[] point)
    {
        WordTileObject[] connectedTileObjects = new WordTileObject[point.Length];
        for (int i = 0; i < point.Length; i++)
        {
            connectedTileObjects[i] = GetTile(point[i]);
        }
        
        return connectedTileObjects;
    }

    public bool SetTile(PointInt point, WordTileObject tile)
    {
        return SetTile(point.x, point.y, tile);
    }

    /// <summary>
    /// Returns false for a null tile, an off-board cell or an occupied cell, so an occupied cell
    /// must be emptied with RemoveTile before it is refilled.
    /// </summary>
    public bool SetTile(int x, int y, WordTileObject tile)
    {
        // WILL NOT SET TILE FOR NULL OBJECT 

        if (tile == null)
        {
            return false;
        }

        if (x < 0 ||
            x >= BOARD_NUM_TILE_WIDTH ||
            y < 0 ||
            y >= BOARD_NUM_TILE_HEIGHT)
        {
            return false;
        }

        if (_tileGridObjects[x][y] != null)
        {
            Debug.LogWarning("Set on invalid tile location");
            return false;
        }

        _tileGridObjects[x][y] = tile;
        return true;
    }

    public WordTileObject RemoveTile(PointInt point)
    {
        return RemoveTile(point.x, point.y);
    }

	// this will always work unless if tile is invalid, will return the WordTileObject
    public WordTileObject RemoveTile(int x, int y)
    {
        if (x < 0 ||
            x >= BOARD_NUM_TILE_WIDTH ||
            y < 0 ||
            y >= BOARD_NUM_TILE_HEIGHT)
        {
            return null;
        }

        // An empty on-board cell also returns null, because the stored null is returned as is.
        WordTileObject wordTileObject = _tileGridObjects[x][y];
        _tileGridObjects[x][y] = null;

        return wordTileObject;
    }

    /// <summary>
    /// Returns whether worldPoint lies on the board, and with shrinkTileCollisionTesting whether it
    /// also lies inside the circle of its cell; tilePoint is set even when the result is false.
    /// </summary>
    public bool WorldToTilePoint(Vector3 worldPoint, out PointInt tilePoint, bool shrinkTileCollisionTesting = false)
    {
        tilePoint = new PointInt(0, 0);

        // from position move to bottom left corner
        Vector3 localPositionInTileBoard = worldPoint - this.transform.position;
        // Adding half the board width, 535, moves the origin from the horizontal centre to the
        // left edge; y already counts from the bottom edge.
        localPositionInTileBoard.x += (TILE_WIDTH * BOARD_NUM_TILE_WIDTH)/2.0f;

        // The int cast truncates toward zero, so a point just left of the board still gives column
        // 0; the range check below rejects it.
        tilePoint.x = (int) localPositionInTileBoard.x / TILE_WIDTH;
        tilePoint.y = (int) localPositionInTileBoard.y / TILE_WIDTH;

		// if not on board, return FALSE
        if (localPositionInTileBoard.x < 0 || localPositionInTileBoard.y < 0 ||
            localPositionInTileBoard.x >= BOARD_WIDTH_PIXEL || localPositionInTileBoard.y >= BOARD_HEIGHT_PIXEL)
        {
            return false;
        }
        else 
        {
            if(shrinkTileCollisionTesting)
            {
                // Example: local (200, 107) is in cell (0, 0), 93 units from its centre. 93² =
                // 8649 is not below 85² = 7225, so the test fails.
                int xSquared = (int) localPositionInTileBoard.x - (tilePoint.x * TILE_WIDTH + TILE_WIDTH_HALF);
                int ySquared = (int) localPositionInTileBoard.y - (tilePoint.y * TILE_WIDTH + TILE_WIDTH_HALF);
                xSquared *= xSquared;
                ySquared *= ySquared;

                if(xSquared+ySquared < TILE_COLLISION_SPHERE_RADIUS_SQR)
                {
                    return true;
                }

                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Gives a cell centre relative to the board transform; z comes only from offset.
    /// </summary>
    public Vector3 TileToLocalPoint(PointInt tilePoint, Vector3 offset=new Vector3())
    {
        return new Vector3(tilePoint.x * TILE_WIDTH + TILE_WIDTH_HALF - (TILE_WIDTH * BOARD_NUM_TILE_WIDTH)/2.0f + offset.x,
                           tilePoint.y * TILE_WIDTH + TILE_WIDTH_HALF + offset.y,
                           offset.z);
    }

    public Vector3 TileToWorldPoint(PointInt tilePoint, Vector3 offset=new Vector3())
    {
        return TileToWorldPoint(tilePoint.x, tilePoint.y, offset);
    }

    public Vector3 TileToWorldPoint(int x, int y, Vector3 offset=new Vector3())
    {
        return new Vector3(this.transform.position.x + x * TILE_WIDTH + TILE_WIDTH_HALF - (TILE_WIDTH * BOARD_NUM_TILE_WIDTH)/2.0f + offset.x,
                           this.transform.position.y + y * TILE_WIDTH + TILE_WIDTH_HALF + offset.y,
                           this.transform.position.z + offset.z);
    }

    void OnDrawGizmosSelected()
    {
        for (int i = 0; i < BOARD_NUM_TILE_WIDTH; i++)
        {
            for (int j = 0; j < BOARD_NUM_TILE_HEIGHT; j++)
            {
                Gizmos.color = Color.white;
                Gizmos.DrawWireCube(TileToWorldPoint(new PointInt(i, j)), new Vector3(TILE_WIDTH, TILE_WIDTH, 0));

                Gizmos.color = Color.green;
                Gizmos.DrawWireSphere(TileToWorldPoint(new PointInt(i, j)), TILE_COLLISION_SPHERE_RADIUS);
            }
        }
    }
}
