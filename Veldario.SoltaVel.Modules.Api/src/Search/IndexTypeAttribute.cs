/*
 * Attribute holding one IndexType value, set in the constructor and read back through Value.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class IndexTypeAttribute : Attribute
    {
        private readonly IndexType value;

        public IndexTypeAttribute(IndexType value)
        {
            this.value = value;
        }

        public IndexType Value => value;
    }
}
