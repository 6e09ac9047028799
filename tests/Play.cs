// Test helper: drives the host like a player (commands) and finds where a word lies on the board.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine;

public static class Play
{
    /// <summary>Runs host commands; returns what they printed.</summary>
    public static string Do(params string[] commands)
    {
        var output = new StringWriter();
        foreach (string command in commands)
            Host.Execute(command, output);
        return output.ToString();
    }

    /// <summary>Drags the list's words of four letters or more that lie on the board, in list order, until done.</summary>
    public static void WordsUntil(Func<bool> done)
    {
        foreach (string word in File.ReadLines(Path.Combine(Application.dataPath, "words.txt")))
        {
            string cells = word.Length >= 4 && word == word.ToLowerInvariant() ? Cells(word.ToUpperInvariant()) : null;
            if (cells != null)
                Do("drag " + cells);
            if (done())
                break;
        }
    }

    /// <summary>"x,y x,y ..." of a path of neighbouring tiles spelling word, or null.</summary>
    public static string Cells(string word)
    {
        TileBoard board = TileBoardController.Reference.TileBoardInstance;
        var path = new List<PointInt>();
        for (int x = 0; x < TileBoard.BOARD_NUM_TILE_WIDTH; x++)
            for (int y = 0; y < TileBoard.BOARD_NUM_TILE_HEIGHT; y++)
                if (Walk(board, word, new PointInt(x, y), path))
                {
                    var cells = new StringBuilder();
                    foreach (PointInt p in path)
                        cells.Append(p.x + "," + p.y + " ");
                    return cells.ToString().Trim();
                }
        return null;
    }

    static bool Walk(TileBoard board, string word, PointInt p, List<PointInt> path)
    {
        WordTileObject tile = board.GetTile(p);
        if (tile == null || tile.DisplayAlphabet != word[path.Count] || path.Contains(p))
            return false;
        path.Add(p);
        if (path.Count == word.Length)
            return true;
        for (int dx = -1; dx <= 1; dx++)
            for (int dy = -1; dy <= 1; dy++)
                if (Walk(board, word, new PointInt(p.x + dx, p.y + dy), path))
                    return true;
        path.RemoveAt(path.Count - 1);
        return false;
    }
}
