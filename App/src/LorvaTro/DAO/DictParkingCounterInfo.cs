/*
 * Wraps a Dictionary from int keys to lists of ParkingCounterInfo and forwards every dictionary,
 * collection and enumeration member to it through interface casts. Missing keys, duplicates and
 * enumeration order therefore behave exactly as in Dictionary.
 */
using System;
using System.Collections.Generic;

namespace LorvaTro.DAO
{
    [Serializable]
    public class DictParkingCounterInfo : IDictionary<int, List<ParkingCounterInfo>>, ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>, IEnumerable<KeyValuePair<int, List<ParkingCounterInfo>>>, System.Collections.IEnumerable
    {
        /// <summary>
        /// Type name held as a string; nothing in this class reads it.
        /// </summary>
        public static string ClassName = "DictParkingCounterInfo";

        /// <summary>
        /// Protected so subclasses can reach the inner dictionary directly.
        /// </summary>
        protected Dictionary<int, List<ParkingCounterInfo>> m_dict;

        /// <summary>
        /// Keys and Values are the dictionary's live views, so they change as entries are added or
        /// removed.
        /// </summary>
        public ICollection<int> Keys => m_dict.Keys;

        public ICollection<List<ParkingCounterInfo>> Values => m_dict.Values;

        public int Count => m_dict.Count;

        public bool IsReadOnly => ((IDictionary<int, List<ParkingCounterInfo>>)m_dict).IsReadOnly;

        /// <summary>
        /// Get throws KeyNotFoundException for a missing key; set adds the key or replaces its
        /// list.
        /// </summary>
        public List<ParkingCounterInfo> this[int key]
        {
            get
            {
                return ((IDictionary<int, List<ParkingCounterInfo>>)m_dict)[key];
            }
            set
            {
                ((IDictionary<int, List<ParkingCounterInfo>>)m_dict)[key] = value;
            }
        }

        public DictParkingCounterInfo()
        {
            m_dict = new Dictionary<int, List<ParkingCounterInfo>>();
        }

        /// <summary>
        /// Capacity only presizes storage; a negative value throws ArgumentOutOfRangeException.
        /// </summary>
        public DictParkingCounterInfo(int capacity)
        {
            m_dict = new Dictionary<int, List<ParkingCounterInfo>>(capacity);
        }

        public bool ContainsKey(int key)
        {
            return ((IDictionary<int, List<ParkingCounterInfo>>)m_dict).ContainsKey(key);
        }

        /// <summary>
        /// Throws ArgumentException when the key already exists; use the indexer to replace a list.
        /// </summary>
        public void Add(int key, List<ParkingCounterInfo> value)
        {
            ((IDictionary<int, List<ParkingCounterInfo>>)m_dict).Add(key, value);
        }

        public bool Remove(int key)
        {
            return ((IDictionary<int, List<ParkingCounterInfo>>)m_dict).Remove(key);
        }

        /// <summary>
        /// Returns false and a null list when the key is absent.
        /// </summary>
        public bool TryGetValue(int key, out List<ParkingCounterInfo> value)
        {
            return ((IDictionary<int, List<ParkingCounterInfo>>)m_dict).TryGetValue(key, out value);
        }

        public void Add(KeyValuePair<int, List<ParkingCounterInfo>> item)
        {
            ((ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).Add(item);
        }

        public void Clear()
        {
            ((ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).Clear();
        }

        /// <summary>
        /// Lists are compared by reference, so a pair holding an equal but different List instance
        /// is not found; Remove(item) follows the same rule.
        /// </summary>
        public bool Contains(KeyValuePair<int, List<ParkingCounterInfo>> item)
        {
            return ((ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).Contains(item);
        }

        public void CopyTo(KeyValuePair<int, List<ParkingCounterInfo>>[] array, int arrayIndex)
        {
            ((ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).CopyTo(array, arrayIndex);
        }

        public bool Remove(KeyValuePair<int, List<ParkingCounterInfo>> item)
        {
            return ((ICollection<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).Remove(item);
        }

        /// <summary>
        /// Enumerates in the inner dictionary's order, which is not sorted by key.
        /// </summary>
        public IEnumerator<KeyValuePair<int, List<ParkingCounterInfo>>> GetEnumerator()
        {
            return ((IEnumerable<KeyValuePair<int, List<ParkingCounterInfo>>>)m_dict).GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)m_dict).GetEnumerator();
        }
    }
}
