using System.Collections;
using System.Collections.Generic;

namespace Hedgehog.Linq
{
    /// <summary>
    /// A one-to-one map that can be searched from either side.
    /// </summary>
    public class BiDictionary<TFirst, TSecond> : IEnumerable<KeyValuePair<TFirst, TSecond>>
    {
        private readonly Dictionary<TFirst, TSecond> _firstToSecond = new Dictionary<TFirst, TSecond>();
        private readonly Dictionary<TSecond, TFirst> _secondToFirst = new Dictionary<TSecond, TFirst>();

        public int Count
        {
            get { return _firstToSecond.Count; }
        }

        public bool TryAdd(TFirst first, TSecond second)
        {
            if (_firstToSecond.ContainsKey(first) || _secondToFirst.ContainsKey(second))
            {
                return false;
            }
            _firstToSecond.Add(first, second);
            _secondToFirst.Add(second, first);
            return true;
        }

        public bool TryGetByFirst(TFirst first, out TSecond second)
        {
            return _firstToSecond.TryGetValue(first, out second);
        }

        public bool TryGetBySecond(TSecond second, out TFirst first)
        {
            return _secondToFirst.TryGetValue(second, out first);
        }

        public bool TryRemoveByFirst(TFirst first)
        {
            TSecond second;
            if (!_firstToSecond.TryGetValue(first, out second))
            {
                return false;
            }
            _firstToSecond.Remove(first);
            _secondToFirst.Remove(second);
            return true;
        }

        public bool TryRemoveBySecond(TSecond second)
        {
            TFirst first;
            if (!_secondToFirst.TryGetValue(second, out first))
            {
                return false;
            }
            _secondToFirst.Remove(second);
            _firstToSecond.Remove(first);
            return true;
        }

        public void Clear()
        {
            _firstToSecond.Clear();
            _secondToFirst.Clear();
        }

        public IEnumerator<KeyValuePair<TFirst, TSecond>> GetEnumerator()
        {
            return _firstToSecond.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
