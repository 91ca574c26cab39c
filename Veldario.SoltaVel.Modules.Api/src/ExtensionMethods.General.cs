/*
 * Shared extension helpers. They unwrap a lone inner exception from an AggregateException,
 * binary-search an IList through a key selector, walk directed acyclic graph nodes breadth-first
 * toward their parents, and split repository entry ids at the first path separator. Others test
 * merge nodes for conflict, pick the fastest discovered endpoint, copy stream sources to bytes or
 * files, drop consecutive duplicates and retry NHibernate transaction starts. All BinarySearch
 * overloads end in the index/length version, which uses GetMedian. Both BeginTransactionOrRetry
 * overloads share the static Logger.
 */
namespace Veldario.SoltaVel.Modules.Api
{
	using Veldario.SoltaVel.Modules.Api.Merge;
	using System;
	using System.Collections.Generic;
	using System.Linq;
    using System.IO;
	using Newtonsoft.Json.Linq;
    using Veldario.SoltaVel.Modules.Api.Entities;
    using NHibernate;

	public static partial class ExtensionMethods
	{
		/// <summary>
		/// A null exception or one with no inner exceptions returns without throwing, and several
		/// inner exceptions rethrow the aggregate itself. A single TimeoutException or IOException
		/// is rethrown as a new exception of that base type, with the original as its inner
		/// exception, so catch blocks for those types still match.
		/// </summary>
		public static void ThrowInner(this AggregateException ae)
		{
			if (ae == null)
				return;
			if (ae.InnerExceptions.Count == 0)
				return;
			if (ae.InnerExceptions.Count > 1)
				throw ae;
			var inner = ae.InnerExceptions.First();
			if (inner is TimeoutException)
				throw new TimeoutException(inner.Message, inner);
			if (inner is IOException)
				throw new IOException(inner.Message, inner);
			// A nested aggregate is unwrapped recursively, and the recursive call throws in every
			// case but an empty one, where the nested aggregate itself is thrown below.
			var innerAe = inner as AggregateException;
			if (innerAe != null)
				innerAe.ThrowInner();
			throw inner;
		}

		/// <summary>
		/// Splits value between low and hi.
		/// </summary>
		/// <param name="low">Low.</param>
		/// <param name="hi">Hi.</param>
		private static int GetMedian(int low, int hi)
		{
			// Note both may be negative, if we are dealing with arrays w/ negative lower bounds.

			// Avoid overflow by subtracting the low value from the high value
			// to determine the difference and then use the error-free
			// transformations technique to return the midpoint as 
			// outlined in "Hacker's Delight" by Henry S. Warren, Jr.
			return low + ((hi - low) >> 1);
		}


		/// <summary>
		/// Uses the identity selector, so elements are compared directly with the value.
		/// </summary>
		public static int BinarySearch<T>(this IList<T> array, T value, IComparer<T> comparer)
		{
			return BinarySearch(array, x => x, value, comparer);
		}

		public static int BinarySearch<T, V>(this IList<T> array, Func<T, V> func, V value, IComparer<V> comparer)
		{
			return BinarySearch(array, func, 0, array.Count, value, comparer);
		}

		/// <summary>
		/// The slice [index, index + length) must already be sorted by func under comparer. Returns
		/// the index of a match, or the bitwise complement of the insertion point when there is
		/// none.
		/// </summary>
		public static int BinarySearch<T, V>(this IList<T> array, Func<T, V> func, int index, int length, V value, IComparer<V> comparer)
		{
			if (array == null) throw new ArgumentNullException("array");

			if (index < 0 || length < 0) throw new ArgumentOutOfRangeException("");

			if (array.Count - index < length) throw new ArgumentException(("Argument_InvalidOffLen"));

			if (comparer == null) comparer = Comparer<V>.Default;
			int lo = index;
			// hi is inclusive, so a length of 0 skips the loop and returns ~index.
			int hi = index + (length - 1);

			while (lo <= hi)
			{
				int i = GetMedian(lo, hi);

				int order;

				try
				{
					order = comparer.Compare(func(array[i]), value);
				}
				catch (Exception iex)
				{
					// Comparer failures surface as InvalidOperationException carrying the original
					// message.
					throw new InvalidOperationException(string.Format("IComparer Failed:{0}", iex.Message), iex);
				}
				if (order == 0)
				{
					return i;
				}
				else if (order < 0)
				{

					lo = i + 1;
				}
				else
				{

					hi = i - 1;
				}
			}

			// Example on [1, 3, 5] seeking 4: i=1 gives lo=2, then i=2 gives hi=1, and ~2 = -3 is
			// returned; ~(-3) recovers insertion point 2.
			return ~lo;
		}
		#region DirectedAcyclicGraph
		public static IEnumerable<T> VisitAllNodesByWave<T>(this IEnumerable<T> values)
			where T : IDirectedAcyclicGraphNode<T>
		{
			foreach (var value in values)
			{
				foreach (var node in value.VisitAllNodesByWave())
				{
					yield return node;
				}
			}
		}
		/// <summary>
		/// Breadth-first walk from node through Parents with no visited set. A node reachable along
		/// several paths is yielded once per path, and a null start yields nothing.
		/// </summary>
		public static IEnumerable<T> VisitAllNodesByWave<T>(this T node)
			where T : IDirectedAcyclicGraphNode<T>
		{
			var queue = new Queue<T>(16);
			if(node != null)
				queue.Enqueue(node);

			while (queue.Count > 0)
			{
				var value = queue.Dequeue();
				yield return value;

				if (value.Parents != null)
				{
					foreach (var p in value.Parents)
					{
						queue.Enqueue(p);
					}
				}


			}

		}
		#endregion

		#region IFileRepositoryChange
		/// <summary>
		/// Returns the text before the first '\\' or '/', e.g. "a/b/c.txt" gives "a"; an id with no
		/// separator gives null.
		/// </summary>
		public static string GetFolderName(this IFileRepositoryEntryChange change)
		{
			for (int i = 0; i < change.EntryId.Length; i++)
			{
				var t = change.EntryId[i];
				if (t == '\\'
					|| t == '/'
					|| t == System.IO.Path.DirectorySeparatorChar)
				{
					return change.EntryId.Substring(0, i);
				}
            }
            return null;
        }
		/// <summary>
		/// Returns the text after the first separator, e.g. "a/b/c.txt" gives "b/c.txt"; an id with
		/// no separator comes back whole.
		/// </summary>
		public static string GetEntryIdWithoudFolder(this IFileRepositoryEntryChange change)
		{
			for (int i = 0; i < change.EntryId.Length; i++)
			{
				var t = change.EntryId[i];
				if (t == '\\'
					|| t == '/'
					|| t == System.IO.Path.DirectorySeparatorChar)
				{
					return change.EntryId.Substring(i + 1);
				}
            }
			return change.EntryId;
        }
        #endregion

        /// <summary>
        /// Conflict means Origin, Branch and Remote ids are pairwise different; if any two match,
        /// one side is unchanged and there is no conflict.
        /// </summary>
        public static bool IsInConflict(this IMergeTreeNode node)
		{
			if (node == null)
				return false;
			if (node.Branch.Id == node.Origin.Id)
				return false;
			if (node.Remote.Id == node.Origin.Id)
				return false;
			if (node.Remote.Id == node.Branch.Id)
				return false;

			return true;
		}

        public static Uri GetPreferableEndpoint(this IDiscoveredServer server)
        {
            if (server == null)
                return null;
            var endpoints = server.Endpoints;
            if (endpoints == null)
                return null;

            // Endpoints without a measured Delay are ignored. OrderBy is stable, so equal delays
            // keep their original order, and no measured endpoint yields null.
            var byDelay = endpoints.Where(a => a.Delay != null).OrderBy(a => a.Delay.Value);
            var fastest = byDelay.FirstOrDefault();
            return (fastest == null) ? null : fastest.Uri;
        }

        public static byte[] GetBytes(this IStreamSource source)
		{
			// A byte-array source hands back its Bytes directly, without reading a stream.
			var bytesSource = source as ByteArrayStreamSource;
			if (bytesSource != null)
				return bytesSource.Bytes;
			using (var target = new MemoryStream())
			{
				using (var sourceStream = source.GetStream())
				{
					sourceStream.CopyTo(target);
					target.Flush();
					return target.ToArray();
				}
			}
		}

        /// <summary>
        /// Removes only adjacent repeats under the default equality comparer: [1, 1, 2, 1] yields
        /// [1, 2, 1].
        /// </summary>
        public static IEnumerable<T> SkipDuplicates<T>(this IEnumerable<T> items)
        {
            T previous = default(T);
            bool initialized = false;
            using var enumerator = items.GetEnumerator();
            while (enumerator.MoveNext())
            {
                T current = enumerator.Current;
                // The flag makes the first item always come out, even when it equals default(T),
                // such as 0 for int.
                if (!initialized || !EqualityComparer<T>.Default.Equals(previous, current))
                {
                    previous = current;
                    initialized = true;
                    yield return current;
                }
            }
        }

        static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Begins transaction and repeats it until success or until 10 attempts already been made.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ITransaction BeginTransactionOrRetry(this ISession session)
        {
            // Ten attempts catch TransactionException, log it and wait 100 ms each, about one
            // second in total.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return session.BeginTransaction();
                }
                catch(TransactionException ex)
                {
                    if (Logger.IsWarnEnabled)
                    {
                        Logger.Warn("TransactionException", ex);
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
            // An eleventh attempt outside the try lets a further TransactionException reach the
            // caller.
            return session.BeginTransaction();
        }
        /// <summary>
        /// Begins transaction and repeats it until success or until 10 attempts already been made.
        /// </summary>
        /// <param name="session"></param>
        /// <returns></returns>
        public static ITransaction BeginTransactionOrRetry(this ISession session, System.Data.IsolationLevel isolationLevel)
        {
            // Same retry pattern as the overload above, passing the isolation level to every
            // attempt.
            for (int i = 0; i < 10; i++)
            {
                try
                {
                    return session.BeginTransaction(isolationLevel);
                }
                catch (TransactionException ex)
                {
                    if (Logger.IsWarnEnabled)
                    {
                        Logger.Warn("TransactionException", ex);
                    }
                    System.Threading.Thread.Sleep(100);
                }
            }
            return session.BeginTransaction(isolationLevel);
        }

        public static void SaveAs(this IStreamSource source, string fileName)
        {
            // FileMode.Create truncates an existing file, and FileShare.None keeps other handles
            // off it until the copy finishes.
            using (var fs = System.IO.File.Open(fileName, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                using (var sourceStream = source.GetStream())
                {
                    sourceStream.CopyTo(fs);
                    fs.Flush();
                }
            }
        }
    }
}
