/*
 * Extension helpers for sequences and strings: copying a sequence into an observable collection,
 * checking whether text parses as a double, and filtering a sequence so only the first element for
 * each key is kept.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace DrameVia.Helpers
{
    public static class Extensions
    {
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> enumerable)
        {
            var collection = new ObservableCollection<T>();
            foreach (var item in enumerable)
            {
                collection.Add(item);
            }

            return collection;
        }

        /// <summary>
        /// Succeeds only if double.Parse accepts the text under the current culture, so "1,5" can
        /// pass or fail depending on that culture. Null, empty or non-numeric input throws inside
        /// the try and is reported as false.
        /// </summary>
        public static bool IsNumber(this String stringValue)
        {
            try
            {
                var val = double.Parse(stringValue);
                return true;               
            }            
            catch (Exception)
            {
                return false;
            }
        }


        public static string ParseCultureString(this string value)
        {
            var culture = "es-PE";
            var doubleValue = Convert.ToString(value, new System.Globalization.CultureInfo(culture));
            return doubleValue;
        }


        /// <summary>
        /// Runs lazily and keeps source order. The first element for each key is yielded and later
        /// ones with an equal key are dropped. Keys are compared with HashSet's default comparer
        /// for TKey, and each enumeration starts with a new, empty set.
        /// </summary>
        public static IEnumerable<TSource> DistinctBy<TSource, TKey>
           (this IEnumerable<TSource> source, Func<TSource, TKey> keySelector)
        {
            HashSet<TKey> seenKeys = new HashSet<TKey>();
            foreach (TSource element in source)
            {
                if (seenKeys.Add(keySelector(element)))
                {
                    yield return element;
                }
            }
        }

    }


}
