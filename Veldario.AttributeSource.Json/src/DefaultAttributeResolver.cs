    /*
     * A shared default IAttributeResolver that names types by full name plus simple assembly name
     * and resolves such names back with Type.GetType. Its constructor is protected and its methods
     * are virtual, so a subclass can change the mapping.
     */
    using System;

    namespace Veldario.AttributeSource.Json
    {
        public class DefaultAttributeResolver : IAttributeResolver
        {
            private static readonly DefaultAttributeResolver instance = new DefaultAttributeResolver();

            protected DefaultAttributeResolver()
            {
            }

            public static DefaultAttributeResolver Instance
            {
                get { return instance; }
            }

            public virtual string GetAttributeKey(Type type)
            {
                // For a type MyNs.Tag in assembly MyLib this gives "MyNs.Tag, MyLib", a name
                // Type.GetType can use to load the type again.
                return type.FullName + ", " + type.Assembly.GetName().Name;
            }

            public virtual Type GetAttributeType(string key)
            {
                if (string.IsNullOrEmpty(key))
                    return null;
                return GetType(key);
            }

            private Type GetType(string typeName)
            {
                if (string.IsNullOrEmpty(typeName))
                    return null;
                return Type.GetType(typeName);
            }

            public virtual string GetCollectionKey(Type type)
            {
                return type.FullName + ", " + type.Assembly.GetName().Name;
            }

            public virtual Type GetCollectionType(string key)
            {
                // Returns null instead of throwing when the name does not resolve, and a null here
                // sends the collection to the unknowns on read.
                return Type.GetType(key, throwOnError: false);
            }
        }
    }
