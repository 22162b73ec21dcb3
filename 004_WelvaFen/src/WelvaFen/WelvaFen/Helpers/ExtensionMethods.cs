/*
 * Collection helpers for testing whether a sequence is null or empty, keeping the first element
 * per key, adding to a dictionary only when the key is new, and grouping values into per-key
 * lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelvaFen.Helpers;

namespace WelvaFen
{
    public static class ExtensionMethods
    {
        private static String TAG = "ExtensionMethods";

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            Logger.i(TAG, "IsNullOrEmpty Called");
            // Any stops after the first element, so a non-empty sequence is not read to its end.
            return source == null || !source.Any();
        }

        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
            (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            // Evaluation is lazy and the set is created once per call, so keys a, b, a keep the
            // first two elements in order. A second enumeration of the same result finds every key
            // already seen and yields nothing.
            return source.Where(element => seenKeys.Add(keySelector(element)));
        }

        public static bool TryToAdd<TKey, TValue>(this Dictionary<TKey, TValue> keyValueDictionary, TKey key,
            TValue value)
        {
            // A null key returns false instead of throwing; for a value-type key this check is
            // always false.
            if (key == null)
                return false;
            // An existing key keeps its current value.
            if (keyValueDictionary.ContainsKey(key))
                return false;

            keyValueDictionary.Add(key, value);
            return true;
        }


        public static void Add<TKey, TValueList>(this Dictionary<TKey, List<TValueList>> keyValueDictionary,
            Func<TValueList, TKey> indexFunc, TValueList input)
        {
            Logger.i(TAG, "Add Started");
            // Values with the same key share one list; for example, adding 3 and then 5 with key
            // parity gives {1: [3, 5]}.
            var indexKey = indexFunc(input);
            if (keyValueDictionary.ContainsKey(indexKey))
            {
                keyValueDictionary[indexKey].Add(input);
            }
            else
            {
                keyValueDictionary.Add(indexKey, new List<TValueList> { input });
            }
            Logger.i(TAG, "Add Finished");
        }
    }
}
