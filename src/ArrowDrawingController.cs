/*
 * Draws a chain of arrows between tile centres while the user traces a line on the tile board,
 * driven by three events from TileboardInputController that Awake subscribes to. coveredPoints
 * holds the world positions visited, at depth ZLayer, and arrows holds one pooled arrow per
 * segment. Once the line has a point, there is one fewer arrow than points. Backtracking recycles
 * the newest arrows and their end points, and releasing the line clears both.
 */
using System.Collections.Generic;
using UnityEngine;

public class ArrowDrawingController:SolvaraMonoSingleton<ArrowDrawingController>
{
    public static readonly float ZLayer = 1f;
    public GameObject ArrowPrefab;

    List<GameObject> arrows = new List<GameObject>();
    Stack<Vector3> coveredPoints = new Stack<Vector3>();

    protected override void Awake()
    {
        base.Awake();
        // The pool must exist before any draw event can call InstantiateGO.
        ObjectPoolManager.CreatePool(ArrowPrefab, 24);
        TileboardInputController.Instance.OnUserDrawOnTile += HandleUserInputManagerInstanceOnUserDrawOnTile;
        TileboardInputController.Instance.OnUserBacktrackTile += HandleUserInputManagerInstanceOnUserBacktrackTile;
        TileboardInputController.Instance.OnUserReleaseLine += HandleUserInputManagerInstanceOnUserReleaseLine;
    }

    void HandleUserInputManagerInstanceOnUserDrawOnTile(PointInt tileCoord)
    {
        AddPoint(
          TileBoardController.Instance.TileBoardInstance.TileToWorldPoint(tileCoord)
          );
    }

    void HandleUserInputManagerInstanceOnUserBacktrackTile(int numBacktrackIterations)
    {
        RemoveLastFewPoints(numBacktrackIterations);
    }

    void HandleUserInputManagerInstanceOnUserReleaseLine()
    {
		ClearLine();
    }

    void StartPoint(Vector2 startCoord)
    {
        coveredPoints.Push(new Vector3(startCoord.x, startCoord.y, ZLayer));
    }

    public void AddPoint(Vector2 coord)
    {
      Vector3 newPoint = new Vector3(coord.x, coord.y, ZLayer);

      // The first point has no previous point to join, so it creates no arrow.
      if (coveredPoints.Count <= 0)
      {
        coveredPoints.Push(newPoint);
        return;
      }

      GameObject newArrow = ObjectPoolManager.InstantiateGO(ArrowPrefab);

      // The arrow sits halfway between the two points. Example: from (0,0) to (2,0), arrowDisp is
      // (1,0,0), so the arrow goes at (1,0,ZLayer) with an angle of 0 degrees; to (0,2) the angle
      // is 90 degrees.
      Vector3 arrowDisp = (newPoint - coveredPoints.Peek()) / 2;

      newArrow.transform.position = (arrowDisp + coveredPoints.Peek());
      // Rotate adds this angle to the object's current rotation rather than setting it.
      newArrow.transform.Rotate(Vector3.forward, Mathf.Atan2(arrowDisp.y, arrowDisp.x) * Mathf.Rad2Deg, Space.Self);
      newArrow.transform.parent = this.transform;

      arrows.Add(newArrow);
      coveredPoints.Push(newPoint);
    }

    public void RemoveLastFewPoints(int iterations)
    {
        // note: make sure that you dont remove more than you already have.
        for (int i = 0; i < iterations && arrows.Count > 0; i++)
			{
			    ObjectPoolManager.RecycleToPool(arrows[arrows.Count - 1]);
			    arrows.RemoveAt(arrows.Count-1);
                coveredPoints.Pop();
			}
    }

	public void ClearLine()
	{
		for (int i = 0; i < arrows.Count; i++)
		{
            ObjectPoolManager.RecycleToPool(arrows[i]);
        }
		arrows.Clear();
        // Emptying the stack too means the next AddPoint starts a fresh line without an arrow.
        coveredPoints.Clear();
    }
}
