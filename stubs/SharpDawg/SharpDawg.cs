// Stand-in for DotNetPerls.SharpDawg, the game's word graph: a letter tree built from the word list Assets/words.txt.
using System;
using System.Collections.Generic;
using System.IO;

namespace DotNetPerls
{
    public class SharpDawg
    {
        // The word list: plain text, one word a line, in its original case.
        private const string WordListFile = "words.txt";
        private const string FilteredName = "filtered";

        // Node 0 is the root. Each node has a letter, its first child, its next sibling (-1 for
        // none) and whether the letters from the root to it form a word.
        private readonly List<char> _letter;
        private readonly List<int> _firstChild;
        private readonly List<int> _nextSibling;
        private readonly List<bool> _endsWord;

        public SharpDawg(int size)
        {
            int capacity = Math.Max(size, 1);
            _letter = new List<char>(capacity);
            _firstChild = new List<int>(capacity);
            _nextSibling = new List<int>(capacity);
            _endsWord = new List<bool>(capacity);
            Clear();
        }

        // Every word of the list, upper-cased.
        public void Initialize(string path)
        {
            Load(path, false);
        }

        // "filtered": only the words written without capitals (the hint list), upper-cased.
        public void Initialize(string path, string name)
        {
            if (name != FilteredName)
            {
                throw new ArgumentException("Unknown word graph: " + name, "name");
            }
            Load(path, true);
        }

        public bool ContainsWord(string word)
        {
            if (string.IsNullOrEmpty(word))
            {
                return false;
            }
            int node = 0;
            for (int i = 0; i < word.Length; i++)
            {
                node = FindChild(node, char.ToUpperInvariant(word[i]));
                if (node < 0)
                {
                    return false;
                }
            }
            return _endsWord[node];
        }

        // Follows letter c from prevNode (0 = root). curNode is the node reached, or -1 when no
        // word goes on with c. Returns whether the letters up to that node form a word.
        public bool CheckIfWordAndGetCurCharNode(char c, int prevNode, out int curNode)
        {
            curNode = -1;
            if (prevNode < 0 || prevNode >= _letter.Count)
            {
                return false;
            }
            curNode = FindChild(prevNode, char.ToUpperInvariant(c));
            return curNode > 0 && _endsWord[curNode];
        }

        public bool IsNodeLastCharOfWord(int node)
        {
            return node > 0 && node < _endsWord.Count && _endsWord[node];
        }

        private void Load(string dir, bool filtered)
        {
            Clear();
            foreach (string line in File.ReadLines(Path.Combine(dir, WordListFile)))
            {
                string word = line.Trim();
                if (word.Length == 0 || (filtered && !IsPlainLowerCase(word)))
                {
                    continue;
                }
                AddWord(word.ToUpperInvariant());
            }
        }

        private static bool IsPlainLowerCase(string word)
        {
            for (int i = 0; i < word.Length; i++)
            {
                if (!char.IsLetter(word[i]) || !char.IsLower(word[i]))
                {
                    return false;
                }
            }
            return true;
        }

        private void AddWord(string word)
        {
            int node = 0;
            for (int i = 0; i < word.Length; i++)
            {
                int child = FindChild(node, word[i]);
                if (child < 0)
                {
                    child = NewNode(word[i]);
                    _nextSibling[child] = _firstChild[node];
                    _firstChild[node] = child;
                }
                node = child;
            }
            _endsWord[node] = true;
        }

        private int FindChild(int node, char c)
        {
            for (int child = _firstChild[node]; child >= 0; child = _nextSibling[child])
            {
                if (_letter[child] == c)
                {
                    return child;
                }
            }
            return -1;
        }

        private int NewNode(char c)
        {
            _letter.Add(c);
            _firstChild.Add(-1);
            _nextSibling.Add(-1);
            _endsWord.Add(false);
            return _letter.Count - 1;
        }

        private void Clear()
        {
            _letter.Clear();
            _firstChild.Clear();
            _nextSibling.Clear();
            _endsWord.Clear();
            NewNode('\0');
        }
    }
}
