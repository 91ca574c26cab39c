/*
 * Pins down the helper rules the module services build on: the merge walk over two keyed lists,
 * rethrowing from aggregate exceptions, binary search over a slice by a key selector and dropping
 * consecutive duplicates. It also covers the AsyncResult handshake between a worker thread and a
 * waiter, lazy enumerables and collections, and filling an existing object from JSON through its
 * converter. Each test feeds small literal inputs and checks the exact output order or exception
 * type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Xunit;

namespace Veldario.Tests.ModulesApi.Services
{
    /// <summary>The rules the modules' services rest on: merge walk, list helpers, async results, lazy collections, populating JSON.</summary>
    public class UtilityRulesTests
    {
        [Theory]
        [InlineData("b1,a1,c1", "c2,d2,a2", "a1=a2,c1=c2", "b1", "d2")] // inputs in any order
        [InlineData("a1,a3", "a2", "a1=a2", "a3", "")]                  // a repeated key pairs once
        [InlineData("", "x2", "", "", "x2")]
        public void MergeIndicesPairsEqualKeysAndReportsTheRest(string entries, string index, string matched, string added, string removed)
        {
            var m = new List<string>(); var n = new List<string>(); var o = new List<string>();
            // Keys are first letters, and pairs come out in key order whatever the input order;
            // entries with no partner go to the second callback and index items with none to the
            // third, so in the first case a and c pair, b1 is left over among the entries and d2
            // in the index.
            MergeAlgorithm.MergeIndices(Split(entries), x => x.Substring(0, 1), Split(index), (a, b) => m.Add(a + "=" + b), n.Add, o.Add);
            Assert.Equal(matched, string.Join(",", m));
            Assert.Equal(added, string.Join(",", n));
            Assert.Equal(removed, string.Join(",", o));
        }

        [Fact]
        public void ThrowInnerRethrowsTheSingleInnermostException()
        {
            var inner = new InvalidOperationException("inner");
            // A single inner exception is rethrown as the same instance, even through nested
            // aggregates.
            Assert.Same(inner, Assert.Throws<InvalidOperationException>(() => new AggregateException(inner).ThrowInner()));
            Assert.Same(inner, Assert.Throws<InvalidOperationException>(() => new AggregateException(new AggregateException(inner)).ThrowInner()));
            var timeout = new TimeoutException("late");
            // Timeout and IO exceptions are not rethrown as they are: a new exception of the same
            // type is thrown, with the original as its inner exception.
            Assert.Same(timeout, Assert.Throws<TimeoutException>(() => new AggregateException(timeout).ThrowInner()).InnerException);
            var io = new IOException("disk");
            Assert.Same(io, Assert.Throws<IOException>(() => new AggregateException(io).ThrowInner()).InnerException);
            var several = new AggregateException(inner, timeout);
            // With more than one inner exception, the aggregate itself is rethrown.
            Assert.Same(several, Assert.Throws<AggregateException>(() => several.ThrowInner()));
            // An empty aggregate and a null reference both return without throwing.
            new AggregateException().ThrowInner();
            ((AggregateException)null).ThrowInner();
        }

        [Theory]
        [InlineData(0, 4, 5, 2)]
        [InlineData(0, 4, 4, ~2)]
        [InlineData(0, 4, 0, ~0)]
        [InlineData(0, 4, 8, ~4)]
        [InlineData(1, 2, 7, ~3)] // outside the slice [1, 3)
        [InlineData(2, 0, 5, ~2)]
        public void BinarySearchFindsTheKeyOrTheComplementOfItsInsertionPoint(int index, int length, int value, int expected)
        {
            // The keys are 1, 3, 5 and 7; a miss returns the bitwise complement of the insertion
            // point, so 4 gives ~2 and 8 gives ~4, and an empty slice starting at 2 gives ~2.
            IList<string> list = new[] { "1", "3", "5", "7" };
            Assert.Equal(expected, list.BinarySearch(s => int.Parse(s), index, length, value, null));
        }

        [Fact]
        public void BinarySearchRejectsASliceOutsideTheListAndWrapsComparerFaults()
        {
            IList<int> list = new[] { 1, 3, 5 };
            // A slice running past the end (2 + 2 > 3) is an ArgumentException and a negative
            // start an ArgumentOutOfRangeException; a comparer's own exception comes out wrapped
            // in InvalidOperationException.
            Assert.Throws<ArgumentException>(() => list.BinarySearch(x => x, 2, 2, 5, null));
            Assert.Throws<ArgumentOutOfRangeException>(() => list.BinarySearch(x => x, -1, 1, 5, null));
            var fault = Assert.Throws<InvalidOperationException>(() => list.BinarySearch(3, Comparer<int>.Create((a, b) => throw new FormatException())));
            Assert.IsType<FormatException>(fault.InnerException);
        }

        [Theory]
        [InlineData("1,1,2,1", "1,2,1")]
        [InlineData("0,0,1", "0,1")] // a leading default(T) is kept
        [InlineData("", "")]
        public void SkipDuplicatesDropsOnlyConsecutiveRepeats(string items, string expected)
        {
            // Only runs of equal neighbours collapse, so 1,1,2,1 keeps its final 1.
            Assert.Equal(expected, string.Join(",", Split(items).Select(int.Parse).SkipDuplicates()));
        }

        [Fact]
        public void AsyncResultHandsTheResultToAWaiterAndCallsBackOnce()
        {
            var calls = 0;
            // The callback checks that it runs after completion and sees the state object passed
            // here.
            var result = new AsyncResult<string>(r => { calls++; Assert.True(r.IsCompleted); Assert.Equal("state", r.AsyncState); }, "state");
            // The worker sets the result before completing; FetchResultsFromAsyncOperation blocks
            // until then and returns that result.
            new Thread(() => { Thread.Sleep(100); result.Success("done"); result.Complete(); }).Start();
            Assert.Equal("done", result.FetchResultsFromAsyncOperation());
            // The pause gives the callback, which may still run after the waiter wakes, time to
            // finish before its calls are counted.
            Thread.Sleep(50);
            Assert.Equal(1, calls);

            var late = new AsyncResult(r => throw new Exception("callback fault"), null);
            late.Complete(); // the callback's exception is not passed on
            Assert.True(late.AsyncWaitHandle.WaitOne(0)); // a handle made after completion starts signalled
        }

        [Fact]
        public void AsyncResultRethrowsAFailureWrapped()
        {
            var error = new IOException("no page");
            var result = new AsyncResult<int>(null, null);
            result.Fail(error);
            // A failure is not rethrown as it is but wrapped in TargetInvocationException.
            Assert.Same(error, Assert.Throws<TargetInvocationException>(() => result.FetchResultsFromAsyncOperation()).InnerException);
        }

        [Fact]
        public void EnumerableFactoryCallsPerPassAndCollectionFactoryOnceOnFirstUse()
        {
            var calls = 0;
            // Each pass calls the factory again, and the factory widens its range on each call, so
            // the two passes see one item and then two.
            var items = new EnumerableFactory<int>(() => Enumerable.Range(0, ++calls));
            Assert.Equal(new[] { 0 }, items.ToArray());
            Assert.Equal(new[] { 0, 1 }, items.ToArray());

            calls = 0;
            var collection = new CollectionFactory<int>(() => { calls++; return new List<int> { 7 }; });
            // Building the collection does not call the factory; the first Add does, and later
            // calls reuse the list it returned, so 7 and 8 are both there.
            Assert.Equal(0, calls);
            collection.Add(8);
            Assert.True(collection.Contains(8) && collection.Count == 2);
            Assert.Equal(1, calls);
        }

        [Theory]
        [InlineData("{\"Name\":\"a\"}", "converter:a")]
        [InlineData("{\"Name\":\"a\"} /* note */", "converter:a")]
        [InlineData("{\"Name\":\"a\"} {}", null)] // trailing text
        public void PopulateViaConverterUsesTheTypesConverterOnTheGivenObject(string json, string expected)
        {
            var target = new Converted();
            // Trailing content after the object is a JSON error, while a trailing comment is
            // accepted.
            if (expected == null)
                Assert.ThrowsAny<JsonException>(() => target.PopulateViaConverter(json, new JsonSerializerSettings()));
            else
            {
                target.PopulateViaConverter(json, new JsonSerializerSettings());
                Assert.Equal(expected, target.Name);
            }
            // Without a converter the JSON is merged into the object: Name is set and Kept keeps
            // its value.
            var plain = new Plain { Kept = 1 };
            plain.PopulateViaConverter("{\"Name\":\"b\"}", new JsonSerializerSettings());
            Assert.Equal("b", plain.Name);
            Assert.Equal(1, plain.Kept);
        }

        private static string[] Split(string s) => s.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

        public class Plain
        {
            public string Name { get; set; }
            public int Kept { get; set; }
        }

        [JsonConverter(typeof(ConvertedConverter))]
        public class Converted
        {
            public string Name { get; set; }
        }

        /// <summary>Fills the object it is given; a converter needs the reader on the object's first token.</summary>
        public class ConvertedConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType) => objectType == typeof(Converted);

            /// <summary>
            /// Loads the whole object at the reader's position and writes into existingValue, the
            /// object PopulateViaConverter was called on, instead of creating a new one.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                ((Converted)existingValue).Name = "converter:" + JObject.Load(reader)["Name"];
                return existingValue;
            }

            /// <summary>
            /// Only reading is exercised by these tests.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => throw new NotSupportedException();
        }
    }
}
