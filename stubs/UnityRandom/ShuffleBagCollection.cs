// Stand-in for URandom.ShuffleBagCollection<T> (UnityRandom asset): draws the added items in a random order, each once per round.
using System;
using System.Collections.Generic;
using NPack;

namespace URandom
{
    public class ShuffleBagCollection<T>
    {
        private readonly List<T> _items;
        private readonly MersenneTwister _twister;
        // Items at indices below _left have not been drawn in this round.
        private int _left;

        public ShuffleBagCollection(int initCapacity, MersenneTwister mt)
        {
            _items = new List<T>(Math.Max(initCapacity, 0));
            _twister = mt;
        }

        public void Add(T item)
        {
            Add(item, 1);
        }

        // Puts amount copies of item in the bag; the bag is full again afterwards.
        public void Add(T item, int amount)
        {
            for (int i = 0; i < amount; i++)
            {
                _items.Add(item);
            }
            _left = _items.Count;
        }

        // The next item; when every item has been drawn, a new round starts.
        public T Next()
        {
            if (_items.Count == 0)
            {
                throw new InvalidOperationException("The shuffle bag is empty.");
            }
            if (_left == 0)
            {
                _left = _items.Count;
            }
            int pick = _twister.Next(_left);
            _left--;
            T chosen = _items[pick];
            _items[pick] = _items[_left];
            _items[_left] = chosen;
            return chosen;
        }
    }
}
