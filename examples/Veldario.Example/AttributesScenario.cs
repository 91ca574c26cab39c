/*
 * Prints two console checks. The first reads string and int attributes on a child source whose
 * Parent holds its own values. The second serializes a source, extends the JSON by hand with an
 * entry under a type name that cannot be resolved, reads it back, and prints both the read value
 * and the text written again.
 */
using System;
using System.Linq;
using Newtonsoft.Json;
using Veldario.AttributeSource;
using Veldario.AttributeSource.Json;

namespace Veldario.Example
{
    /// <summary>001 and 002: attributes through a parent chain, then as JSON with an unknown type kept.</summary>
    public static class AttributesScenario
    {
        public static void Run()
        {
            var parent = new AttributeSource.AttributeSource();
            parent.ExtendAttribute("parent-value");
            parent.ExtendAttribute(1);
            var child = new AttributeSource.AttributeSource { Parent = parent };
            child.ExtendAttribute("child-value");
            child.OverrideAttribute(2);
            Console.WriteLine("001 strings: " + string.Join(", ", child.GetAttributes<string>()));
            Console.WriteLine("001 ints:    " + string.Join(", ", child.GetAttributes<int>()));

            var source = new JsonSerializableAttributeSource();
            source.ExtendAttribute("known");
            var json = JsonConvert.SerializeObject(source);
            // This relies on the serialized object ending in "}". The last character is cut off, a
            // property named by the unresolvable type is appended, and the object is closed again.
            json = json.Substring(0, json.Length - 1) + ",\"Some.Missing.Type, Missing\":{\"inherit\":true,\"values\":[{\"Some.Missing.Type, Missing\":{\"a\":1}}]}}";
            var loaded = JsonConvert.DeserializeObject<JsonSerializableAttributeSource>(json);
            Console.WriteLine("002 read:    " + loaded.GetAttribute<string>());
            // Serializing the loaded source again shows whether the unresolvable entry is written
            // back out.
            Console.WriteLine("002 written: " + JsonConvert.SerializeObject(loaded));
        }
    }
}
