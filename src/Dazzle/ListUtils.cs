using System;
using System.Collections.Generic;
using System.Linq;

namespace Dazzle
{
    /// <summary>
    /// Brings a list (often one that the UI is bound to) up to date with a newer list in place,
    /// changing only the items that differ.
    /// </summary>
    public static class ListUtils
    {
        /// <summary>
        /// Each item of source that matches an item of target is merged into it (merge gives the item
        /// to keep); the other source items are added, in the order of comparer when one is given,
        /// else at the end; target items that match no source item are removed if mayRemove says so.
        /// </summary>
        public static void UpdateList<T>(IList<T> target, IEnumerable<T> source, Func<T, T, bool> match,
            Func<T, bool> mayRemove, Func<T, T, T> merge, IComparer<T> comparer = null)
        {
            var newItems = source.ToList();
            for (int i = target.Count - 1; i >= 0; i--)
            {
                var old = target[i];
                if (!newItems.Any(n => match(old, n)) && mayRemove(old))
                    target.RemoveAt(i);
            }
            foreach (var item in newItems)
            {
                int i = IndexOf(target, old => match(old, item));
                if (i >= 0)
                {
                    var kept = merge(target[i], item);
                    if (!ReferenceEquals(kept, target[i]))
                        target[i] = kept;
                }
                else if (comparer == null)
                {
                    target.Add(item);
                }
                else
                {
                    int at = IndexOf(target, old => comparer.Compare(old, item) > 0);
                    target.Insert(at < 0 ? target.Count : at, item);
                }
            }
        }

        /// <summary>
        /// Makes target hold the items of source, in order; a null source empties it.
        /// </summary>
        public static void ReplaceContents<T>(IList<T> target, IEnumerable<T> source)
        {
            var items = source == null ? new List<T>() : source.ToList();
            target.Clear();
            foreach (var item in items)
                target.Add(item);
        }

        public static bool MatchString(string a, string b)
        {
            return a == b;
        }

        /// <summary>
        /// Lets UpdateList remove every target item that has no match.
        /// </summary>
        public static Func<T, bool> MisMatchAll<T>()
        {
            return item => true;
        }

        /// <summary>
        /// Keeps the item already in the list.
        /// </summary>
        public static Func<T, T, T> MergeOrig<T>()
        {
            return (original, newer) => original;
        }

        static int IndexOf<T>(IList<T> list, Func<T, bool> predicate)
        {
            for (int i = 0; i < list.Count; i++)
                if (predicate(list[i]))
                    return i;
            return -1;
        }
    }
}
