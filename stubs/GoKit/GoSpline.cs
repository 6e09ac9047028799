// Stand-in for GoKit's GoSpline: a path through nodes. Three nodes make a quadratic curve that starts at
// the first, bends toward the middle one and ends at the last; otherwise (or with useStraightLines)
// straight segments from node to node, spaced by length.
using UnityEngine;

public class GoSpline
{
    readonly Vector3[] _nodes;
    readonly bool _straight;

    public GoSpline(Vector3[] nodes, bool useStraightLines = false)
    {
        _nodes = (Vector3[])nodes.Clone();
        _straight = useStraightLines || nodes.Length != 3;
    }

    // t from 0 (first node) to 1 (last node).
    internal Vector3 getPointOnPath(float t)
    {
        if (_nodes.Length == 0) return Vector3.zero;
        if (_nodes.Length == 1) return _nodes[0];
        if (!_straight)
        {
            float u = 1f - t;
            return _nodes[0] * (u * u) + _nodes[1] * (2f * u * t) + _nodes[2] * (t * t);
        }
        if (t <= 0f) return _nodes[0];
        if (t >= 1f) return _nodes[_nodes.Length - 1];
        float total = 0f;
        for (int i = 1; i < _nodes.Length; i++)
            total += (_nodes[i] - _nodes[i - 1]).magnitude;
        float left = t * total;
        for (int i = 1; i < _nodes.Length; i++)
        {
            float len = (_nodes[i] - _nodes[i - 1]).magnitude;
            if (left <= len && len > 0f)
                return _nodes[i - 1] + (_nodes[i] - _nodes[i - 1]) * (left / len);
            left -= len;
        }
        return _nodes[_nodes.Length - 1];
    }
}
