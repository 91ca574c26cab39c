/*
 * Compares two collections by a string key as a sorted merge. Both are ordered by key and then
 * walked in step. Keys found in both go to onMatch, keys only in entries go to newValue, and keys
 * only in indexEntries go to oldValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api
{
    public static class MergeAlgorithm
    {
        public static void MergeIndices<T>(IEnumerable<T> entries, Func<T, string> key, IEnumerable<T> indexEntries, Action<T, T> onMatch, Action<T> newValue, Action<T> oldValue)
        {
            var entriesEnumerator = entries.OrderBy(key).GetEnumerator();
            var indexEnumerator = indexEntries.OrderBy(key).GetEnumerator();
            var hasEntry = entriesEnumerator.MoveNext();
            var hasIndexEntry = indexEnumerator.MoveNext();
            while (hasEntry && hasIndexEntry)
            {
                // OrderBy's default string comparer and string.Compare both use the current
                // culture, so the sort order and this comparison agree. For entries {a, c} and
                // index {b, c}: a<b calls newValue(a), c>b calls oldValue(b), then c=c calls
                // onMatch.
                var compare = string.Compare(key(entriesEnumerator.Current), key(indexEnumerator.Current));
                if (compare == 0)
                {
                    onMatch(entriesEnumerator.Current, indexEnumerator.Current);
                    hasEntry = entriesEnumerator.MoveNext();
                    hasIndexEntry = indexEnumerator.MoveNext();
                }
                else if (compare < 0)
                {
                    newValue(entriesEnumerator.Current);
                    hasEntry = entriesEnumerator.MoveNext();
                }
                else
                {
                    oldValue(indexEnumerator.Current);
                    hasIndexEntry = indexEnumerator.MoveNext();
                }
            }
            // Once one side is exhausted, everything left on the other side is unmatched. A key
            // duplicated in entries but present once in the index is paired once, and the extra
            // copy reaches newValue.
            while (hasEntry)
            {
                newValue(entriesEnumerator.Current);
                hasEntry = entriesEnumerator.MoveNext();
            }
            while (hasIndexEntry)
            {
                oldValue(indexEnumerator.Current);
                hasIndexEntry = indexEnumerator.MoveNext();
            }
        }

    }
}
