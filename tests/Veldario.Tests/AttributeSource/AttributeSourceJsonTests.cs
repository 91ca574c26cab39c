/*
 * Checks how JsonSerializableAttributeSource is read and written through Json.NET. Attributes are
 * stored as one JSON property per assembly-qualified type name, each holding an "inherit" flag and
 * a "values" array of single-key objects. Types that resolve come back typed, while entries for
 * types that do not resolve are kept and written back unchanged. The tests also cover equality
 * between loaded sources, the refusal of wrongly shaped JSON, the inherit flag and null, and the
 * change events raised by CopyFrom and edits.
 */
using System.Linq;
using Newtonsoft.Json;
using Veldario.AttributeSource;
using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api;
using Xunit;

namespace Veldario.Tests.AttributeSource
{
    public class AttributeSourceJsonTests
    {
        public class Marker
        {
            public string Name { get; set; }
        }

        /// <summary>
        /// A property fragment, not a whole object, for a type name that cannot be loaded. Tests
        /// splice it into an object so the source holds an entry it can only keep as raw JSON.
        /// </summary>
        const string Unknown = "\"Some.Missing.Type, Missing\":{\"inherit\":false,\"values\":[{\"Some.Missing.Type, Missing\":{\"a\":1}}]}";

        [Fact]
        public void KnownComesBackTypedAndUnknownIsWrittenBackUnchanged()
        {
            var source = new JsonSerializableAttributeSource();
            source.ExtendAttribute(new Marker { Name = "m" });
            var json = JsonConvert.SerializeObject(source);
            // Drops the serialized object's closing brace and appends the unresolvable entry as
            // its last property. The second assert then requires the loaded source to write back
            // exactly this string, with the known entry still first and the raw entry unchanged
            // after it.
            json = json.Substring(0, json.Length - 1) + "," + Unknown + "}";

            var loaded = JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json);

            Assert.Equal("m", loaded.GetAttribute<Marker>().Name);
            Assert.Equal(json, JsonConvert.SerializeObject(loaded));
        }

        [Fact]
        public void ReadingIntoASourceReplacesWhatItHeld()
        {
            var json = "{" + Unknown + "}";
            var loaded = JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json);
            // Reads the same JSON again into a source that already holds the entry. The string
            // compare only passes if reading replaces the old content; a second copy of the raw
            // entry would change the output.
            loaded.PopulateViaConverter(json, new JsonSerializerSettings());
            Assert.Equal(json, JsonConvert.SerializeObject(loaded));
        }

        [Fact]
        public void SourcesWithTheSameAttributesAreEqual()
        {
            // One entry resolves to System.String with inheritance on, and the other stays raw.
            // Deserializing the same text twice must give sources that compare equal.
            var json = "{\"System.String, mscorlib\":{\"inherit\":true,\"values\":[{\"System.String, mscorlib\":\"a\"}]}," + Unknown + "}";
            var first = JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json);
            Assert.Equal(first, JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json));
            // Only the raw entry's inner value changes, from 1 to 2, so equality must also compare
            // the text of unresolved entries.
            Assert.NotEqual(first, JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json.Replace("\"a\":1", "\"a\":2")));
        }

        [Fact]
        public void InheritFlagAndNullRoundTrip()
        {
            var source = new JsonSerializableAttributeSource();
            // An empty override is stored as a string entry with no values and inheritance off.
            // After the round trip a parent holding "parent" must still stay hidden, which proves
            // the flag survived.
            source.OverrideAttributes(new string[0]);
            var loaded = JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(JsonConvert.SerializeObject(source));
            loaded.Parent = new Veldario.AttributeSource.AttributeSource();
            loaded.Parent.ExtendAttributes(new[] { "parent" });
            Assert.Empty(loaded.GetAttributes<string>());

            // A JSON null reads as a null source, and the converter writes a null source as the
            // literal null.
            Assert.Null(JsonConvert.DeserializeObject<JsonSerializableAttributeSource>("null"));
            Assert.Equal("null", JsonConvert.SerializeObject(null, new AttributeSourceJsonConverter()));
        }

        /// <summary>
        /// The cases are a top-level array, an entry that is an array, an entry with no "values",
        /// and "values" given as an object. The last case has an unresolvable type with the wrong
        /// shape, which is refused too, so raw entries are checked for shape and not just skipped.
        /// </summary>
        [Theory]
        [InlineData("[]")]
        [InlineData("{\"System.String, mscorlib\":[]}")]
        [InlineData("{\"System.String, mscorlib\":{\"other\":1}}")]
        [InlineData("{\"System.String, mscorlib\":{\"values\":{}}}")]
        [InlineData("{\"Some.Missing.Type, Missing\":{\"other\":1}}")]
        public void MalformedJsonIsRefused(string json)
        {
            Assert.ThrowsAny<JsonReaderException>(() => JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json));
        }

        [Fact]
        public void CopyFromTakesValuesAndChangesAreRaised()
        {
            var source = new JsonSerializableAttributeSource();
            source.ExtendAttribute("a");
            var copy = new JsonSerializableAttributeSource();
            var raised = 0;
            copy.CollectionChanged += (s, e) => raised++;
            // Three changing calls are made on the copy (CopyFrom, ExtendAttribute and
            // InheritAttributes<int>), and the handler counts three events in total.
            copy.CopyFrom(source);
            Assert.Equal(new[] { "a" }, copy.GetAttributes<string>());
            copy.ExtendAttribute("b");
            copy.InheritAttributes<int>();
            Assert.Equal(3, raised);
        }
    }
}
