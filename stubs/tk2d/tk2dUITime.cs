// Stand-in for tk2d's UI time (demo only): the frame time the UI animates by.
using UnityEngine;

public static class tk2dUITime
{
    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }
}
