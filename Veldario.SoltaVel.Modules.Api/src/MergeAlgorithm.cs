using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api
{
    public static class MergeAlgorithm
    {
        /// <summary>
        /// Both sequences are sorted by key here, so the inputs need not be ordered. Keys in both
        /// call onMatch; keys only in entries call newValue; keys only in indexEntries call
        /// oldValue.
        /// </summary>
        public static void MergeIndices<T>(IEnumerable<T> entries, Func<T, string> key, IEnumerable<T> indexEntries, Action<T, T> onMatch, Action<T> newValue, Action<T> oldValue)
        {
            var en1 = entries.OrderBy(key).GetEnumerator();
            var en2 = indexEntries.OrderBy(key).GetEnumerator();
            var c1 = en1.MoveNext();
            var c2 = en2.MoveNext();
            while (c1 && c2)
            {
                // This comparison is culture-sensitive, while OrderBy uses the default comparer.
                // The two must agree for the walk to pair keys correctly.
                var compare = string.Compare(key(en1.Current), key(en2.Current));
                if (compare == 0)
                {
                    // A match advances both sides. If one side repeats a key, only the first copy
                    // pairs, and the rest are reported as new or old.
                    onMatch(en1.Current, en2.Current);
                    c1 = en1.MoveNext();
                    c2 = en2.MoveNext();
                }
                else if (compare < 0)
                {
                    newValue(en1.Current);
                    c1 = en1.MoveNext();
                }
                else
                {
                    oldValue(en2.Current);
                    c2 = en2.MoveNext();
                }
            }
            // Whatever is left after one side runs out exists only on that side.
            while (c1)
            {
                newValue(en1.Current);
                c1 = en1.MoveNext();
            }
            while (c2)
            {
                oldValue(en2.Current);
                c2 = en2.MoveNext();
            }
        }

    }
}
