    /*
     * Keeps a value read under an attribute key that the resolver could not resolve, together with
     * that key, so it can be written back as it was read and compared with other such values.
     */
    namespace Veldario.AttributeSource.Json
    {
        using Newtonsoft.Json.Linq;

        internal class UnknownValueContainer
        {
            private string key;
            private object value;

            public UnknownValueContainer(string key, object value)
            {
                Key = key;
                Value = value;
            }

            public string Key
            {
                get { return key; }
                set { key = value; }
            }

            public object Value
            {
                get { return value; }
                set { this.value = value; }
            }

            /// <summary>
            /// Same key and same value; a JSON object or array read from an unknown type is compared by content.
            /// </summary>
            public override bool Equals(object obj)
            {
                var other = obj as UnknownValueContainer;
                return other != null && key == other.key
                    && (value is JToken token ? JToken.DeepEquals(token, other.value as JToken) : Equals(value, other.value));
            }

            /// <summary>
            /// Hashes the key alone, which stays consistent with Equals because equal containers
            /// always share a key.
            /// </summary>
            public override int GetHashCode()
            {
                return key != null ? key.GetHashCode() : 0;
            }
        }
    }
