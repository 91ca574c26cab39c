    namespace Veldario.AttributeSource.Json
    {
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
        }
    }
