using System;
using System.Collections.Generic;

namespace Obrotro.DeliveryServices.CoreUtilities
{
	/// <summary>
	/// The compound-key helpers keep an invariant: no outer key maps to an empty inner dictionary.
	/// </summary>
	public static class DictionaryExtensions
	{
		/// <summary>
		/// Gets the value by key from the dictionary, or the default value.
		/// </summary>
		/// <typeparam name="TKey"></typeparam>
		/// <typeparam name="TValue"></typeparam>
		/// <param name="dictionary"></param>
		/// <param name="key"></param>
		/// <returns></returns>
		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			TValue value;
			// A missing key leaves value at default(TValue), so a null or zero result can't be
			// told apart from a stored null or zero.
			dictionary.TryGetValue(key, out value);
			return value;
		}

		/// <summary>
		/// Gets the value by key from the dictionary, or instantiate it using the initialiser.
		/// </summary>
		/// <typeparam name="TKey"></typeparam>
		/// <typeparam name="TValue"></typeparam>
		/// <param name="dictionary"></param>
		/// <param name="key"></param>
		/// <param name="initialiser"></param>
		/// <returns></returns>
		public static TValue GetOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, Func<TValue> initialiser)
		{
			// Not atomic: on a shared dictionary two callers can both miss, and the second Add
			// throws on the duplicate key.
			TValue value;
			if (!dictionary.TryGetValue(key, out value))
			{
				value = initialiser();
				dictionary.Add(key, value);
			}

			return value;
		}

		/// <summary>
		/// Tries to get the value for a dictionary where the key is a compound key, such as a tuple or string.
		/// This supports usages where we would otherwise use a dictionary-of-dictionaries-on-compound-key.
		/// </summary>
		/// <returns>false if there no value for this key</returns>
		public static bool TryGetValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary,
			TKey1 key1, TKey2 key2, out TValue value)
		{
			value = default(TValue);
			Dictionary<TKey2, TValue> innerDictionary;
			// value is set only when both levels hit; otherwise it stays default.
			return dictionary.TryGetValue(key1, out innerDictionary) && innerDictionary.TryGetValue(key2, out value);
		}

		/// <summary>
		/// Sets the value for a dictionary where the key is a compound key, such as a tuple or string.
		/// This supports usages where we would otherwise use a dictionary-of-dictionaries-on-compound-key.
		/// </summary>
		public static void SetValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary,
			TKey1 key1, TKey2 key2, TValue value)
		{
			var innerDictionary = dictionary.GetOrCreate(key1, () => new Dictionary<TKey2, TValue>());
			innerDictionary[key2] = value;
		}

		/// <summary>
		/// Adds the value for a dictionary where the key is a compound key, such as a tuple or string.
		/// This supports usages where we would otherwise use a dictionary-of-dictionaries-on-compound-key.
		/// </summary>
		/// <returns>false if a value already existed for this key</returns>
		public static bool AddValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary,
			TKey1 key1, TKey2 key2, TValue value)
		{
			// An inner dictionary is created even when the add is refused. It never stays empty,
			// though, because a refusal means key2 was already present.
			var innerDictionary = dictionary.GetOrCreate(key1, () => new Dictionary<TKey2, TValue>());
			if (innerDictionary.ContainsKey(key2))
			{
				return false;
			}

			innerDictionary.Add(key2, value);
			return true;
		}

		/// <summary>
		/// Removes the value for a dictionary where the key is a compound key, such as a tuple or string.
		/// This supports usages where we would otherwise use a dictionary-of-dictionaries-on-compound-key.
		/// </summary>
		public static void RemoveValueForCompoundKey<TKey1, TKey2, TValue>(this Dictionary<TKey1, Dictionary<TKey2, TValue>> dictionary,
			TKey1 key1, TKey2 key2)
		{
			Dictionary<TKey2, TValue> innerDictionary;
			if (dictionary.TryGetValue(key1, out innerDictionary))
			{
				// Drops the inner dictionary once its last entry goes, so empty inner maps don't
				// pile up.
				if (innerDictionary.Remove(key2) && innerDictionary.Count == 0)
				{
					dictionary.Remove(key1);
				}
			}
		}

		/// <summary>
		/// Add all of the values in the new dictionary to the original dictionary, overwriting existing keys as necessary.
		/// </summary>
		public static void AddAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IDictionary<TKey, TValue> valuesToAdd)
		{
			if (valuesToAdd == null)
			{
				return;
			}

			foreach (var keyPair in valuesToAdd)
			{
				// The indexer overwrites an existing key, so the last value wins.
				dictionary[keyPair.Key] = keyPair.Value;
			}
		}
	}
}
