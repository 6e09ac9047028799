// Stand-in for NPack.MersenneTwister (UnityRandom asset): the MT19937 generator, same seed gives the same sequence.
using System;

namespace NPack
{
    /// <summary>
    /// Fills a 624-word state from one int seed and rebuilds all of it in Twist once every word has
    /// been used. NextUInt tempers each word before returning it, and NextDouble and Next scale
    /// that value down.
    /// </summary>
    public class MersenneTwister
    {
        private const int N = 624;
        private const int M = 397;
        private const uint MatrixA = 0x9908b0dfU;
        private const uint UpperMask = 0x80000000U;
        private const uint LowerMask = 0x7fffffffU;

        private readonly uint[] _state = new uint[N];
        private int _index;

        public MersenneTwister(int seed)
        {
            _state[0] = unchecked((uint)seed);
            for (int i = 1; i < N; i++)
            {
                uint prev = _state[i - 1];
                _state[i] = unchecked(1812433253U * (prev ^ (prev >> 30)) + (uint)i);
            }
            _index = N;
        }

        // The next 32-bit output of MT19937.
        public uint NextUInt()
        {
            if (_index >= N)
            {
                Twist();
            }
            uint y = _state[_index++];
            y ^= y >> 11;
            y ^= (y << 7) & 0x9d2c5680U;
            y ^= (y << 15) & 0xefc60000U;
            y ^= y >> 18;
            return y;
        }

        // A double in [0, 1).
        public double NextDouble()
        {
            return NextUInt() * (1.0 / 4294967296.0);
        }

        // An int in [0, maxExclusive); 0 when maxExclusive is 0 or less.
        public int Next(int maxExclusive)
        {
            if (maxExclusive <= 0)
            {
                return 0;
            }
            return (int)(NextDouble() * maxExclusive);
        }

        private void Twist()
        {
            for (int i = 0; i < N; i++)
            {
                uint y = (_state[i] & UpperMask) | (_state[(i + 1) % N] & LowerMask);
                uint next = _state[(i + M) % N] ^ (y >> 1);
                if ((y & 1U) != 0)
                {
                    next ^= MatrixA;
                }
                _state[i] = next;
            }
            _index = 0;
        }
    }
}
