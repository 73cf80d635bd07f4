using System.Collections.Generic;

namespace Scripts.Utils
{
    /// <summary>
    /// Pool of dictionaries; new ones are made with Comparer, returned ones are cleared.
    /// </summary>
    public class DictionaryPool<K, V>
    {
        private readonly Stack<Dictionary<K, V>> _dictionaries = new Stack<Dictionary<K, V>>();

        public IEqualityComparer<K> Comparer { get; set; }

        public Dictionary<K, V> Borrow()
        {
            return _dictionaries.Count > 0 ? _dictionaries.Pop() : new Dictionary<K, V>(Comparer);
        }

        public void Return(Dictionary<K, V> dictionary)
        {
            dictionary.Clear();
            _dictionaries.Push(dictionary);
        }
    }
}
