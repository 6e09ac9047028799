// TutorialScene, which PreloadScene opens for a new player: the board in tutorial mode, the score
// panels, the toasts and TutorialSceneManager with its five lessons.
//
// TutorialSceneManager places each lesson at (540, 960), so this scene's camera looks at that point.
// Lesson1 and Lesson4 sweep a pointer over tiles 140 units below the lesson's origin, along the
// board's second row (y = 1), which puts the board's bottom edge at 960 - 140 - 1.5 * 214 = 499.
using UnityEngine;
using static Build;

public static class TutorialScene
{
    public static readonly Vector3 BoardPosition = new Vector3(540f, 499f, 0f);

    public static void Build()
    {
        MainCamera(540f, 960f);
        Board.Create(BoardPosition, true);
        Board.CreateScore(new Vector3(540f, 1840f, 0f), new Vector3(540f, 400f, 0f));
        Board.CreateToasts();

        GameObject go = Go("TutorialSceneManager", null, false);
        go.AddComponent<TutorialSceneManager>().LessonPrefabs = new GameObject[]
        {
            Lesson(1, "Drag across the letters to spell FUN", 3, true),
            Lesson(2, "Letters join in any direction: spell BEST", 0, false),
            Lesson(3, "Words can run backwards: spell WORD", 0, false),
            Lesson(4, "Longer words score more: spell SUPER", 5, false),
            Lesson(5, "One more: spell SPELL", 0, false),
        };
        go.SetActive(true);
    }

    /// <summary>
    /// A lesson prefab: its instruction above the board and, when <paramref name="tiles"/> is not
    /// 0, a pointer and that many tile highlights along row 1 driven by Lesson1 or Lesson4.
    /// </summary>
    static GameObject Lesson(int number, string instruction, int tiles, bool lesson1)
    {
        GameObject root = Prefab("Lesson" + number);
        Text(root.transform, "LessonText", instruction, 0f, 700f);
        if (tiles == 0)
            return root;

        var highlights = new tk2dSprite[tiles];
        for (int i = 0; i < tiles; i++)
        {
            highlights[i] = Child<tk2dSprite>(root.transform, "Tile" + i);
            highlights[i].transform.localPosition = new Vector3((i - (tiles - 1) / 2f) * TileBoard.TILE_WIDTH, -140f, -0.1f);
        }
        Transform pointer = Child<tk2dSprite>(root.transform, "Pointer").transform;
        if (lesson1)
        {
            var hint = root.AddComponent<Lesson1>();
            hint.Pointer = pointer;
            hint.Tiles = highlights;
        }
        else
        {
            var hint = root.AddComponent<Lesson4>();
            hint.Pointer = pointer;
            hint.Tiles = highlights;
        }
        return root;
    }
}
