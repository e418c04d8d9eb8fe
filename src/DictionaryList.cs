/*
 * Keeps values in insertion order while also allowing lookup by key. Every entry lives in three
 * places at once: a key list and a value list that share positions, and a dictionary from key to
 * value. Position-based access and enumeration use the lists, key-based access uses the
 * dictionary, and each mutating method updates all three so they stay in step.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Solrator {
	public class DictionaryList<TKey, TValue> : ICollection<TValue> {
		private List<TKey>				keyList;
		private List<TValue>			valueList;
		private Dictionary<TKey, TValue> dictionary;

		public DictionaryList() {
			keyList		= new List<TKey>();
			valueList	= new List<TValue>();
			dictionary	= new Dictionary<TKey, TValue>();
		}

		public List<TKey> KeyList {
			get {
				return keyList;
			}
		}

		/// <summary>
		/// Comes from the dictionary, whose enumeration order is not specified; KeyList gives the
		/// keys in position order.
		/// </summary>
		public ICollection<TKey> Keys {
			get {
				return dictionary.Keys;
			}
		}

		public List<TValue> ValueList {
			get {
				return valueList;
			}
		}

		public ICollection<TValue> Values {
			get {
				return dictionary.Values;
			}
		}

		public TValue this[int index] {
			get {
				return valueList[index];
			}
			// Replaces the value at a position under the key already stored there; the key itself
			// cannot be changed this way.
			set {
				valueList[index] = value;
				dictionary[keyList[index]] = value;
			}
		}

		public TValue this[TKey key] {
			get {
				return dictionary[key];
			}
			set {
				// A new key is added at the end; an existing one keeps its position.
				if (! dictionary.ContainsKey(key)) {
					Add(key, value);
					return;
				}
				valueList[keyList.IndexOf(key)] = value;
				dictionary[key] = value;
			}
		}
		
		public void Add(TValue item) {
			throw new NotImplementedException("This method cannot be used.  You must use Add(key, value).");
		}

		public void Add(TKey key, TValue value) {
			keyList.Add(key);
			valueList.Add(value);
			dictionary.Add(key, value);
		}

		public void Clear() {
			keyList.Clear();
			valueList.Clear();
			dictionary.Clear();
		}

		/// <summary>
		/// Checks the dictionary's values one by one, so the cost grows with Count.
		/// </summary>
		public bool Contains(TValue item) {
			return dictionary.ContainsValue(item);
		}

		public bool ContainsKey(TKey key) {
			return dictionary.ContainsKey(key);
		}

		public bool ContainsValue(TValue item) {
			return dictionary.ContainsValue(item);
		}

		public void CopyTo(TValue[] array, int arrayIndex) {
			valueList.CopyTo(array, arrayIndex);
		}

		/// <summary>
		/// Taken from the value list, which holds one entry per stored key.
		/// </summary>
		public int Count {
			get {
				return valueList.Count;
			}
		}

		public bool IsReadOnly {
			get {
				return false;
			}
		}

		public bool Remove(TValue item) {
			TKey	key;

			key = default(TKey);
			bool found = false;
			// Takes the first key, in dictionary enumeration order, whose value equals the item.
			foreach (TKey localKey in dictionary.Keys) {
				TValue v = dictionary[localKey];
				if (Equals(v, item)) {
					key		= localKey;
					found	= true;
					break;
				}
			}
			if (! found) {
				return false;
			}

			keyList.Remove(key);
			valueList.Remove(item);
			dictionary.Remove(key);

			return true;
		}

		public bool RemoveByKey(TKey key) {
			if (! dictionary.ContainsKey(key))
				return false;

			// The value goes from the key's own position, even where an earlier key holds an equal value.
			int index = keyList.IndexOf(key);
			dictionary.Remove(key);
			keyList.Remove(key);
			valueList.RemoveAt(index);

			return true;
		}

		/// <summary>
		/// Yields values in position order, the same order as ValueList and the integer indexer.
		/// </summary>
		public IEnumerator<TValue> GetEnumerator() {
			return valueList.GetEnumerator();
		}


		IEnumerator IEnumerable.GetEnumerator() {
			return valueList.GetEnumerator();
		}

		public void Sort() {
			// The keys are put in the order of their values, so both lists stay in step.
			keyList.Sort((a, b) => Comparer<TValue>.Default.Compare(dictionary[a], dictionary[b]));
			valueList.Sort();
		}
	}
}
