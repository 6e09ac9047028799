// Stand-in for the UnityRandom asset's UnityRandom class in the modified form the game calls (static Instance, int and float Range).
using System;
using NPack;

public class UnityRandom
{
    private static UnityRandom _instance;

    private readonly MersenneTwister _twister;

    // A shared generator seeded from the clock.
    public static UnityRandom Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UnityRandom();
            }
            return _instance;
        }
    }

    public UnityRandom() : this(Environment.TickCount)
    {
    }

    public UnityRandom(int seed)
    {
        _twister = new MersenneTwister(seed);
    }

    // An int from min up to max, max excluded; min when max is not above min.
    public int Range(int min, int max)
    {
        if (max <= min)
        {
            return min;
        }
        long span = (long)max - min;
        return (int)(min + (long)(_twister.NextDouble() * span));
    }

    // A float from min up to max.
    public float Range(float min, float max)
    {
        return min + (float)(_twister.NextDouble() * (max - min));
    }
}
