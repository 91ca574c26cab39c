/*
 * Attribute holding one IndexStore value, set in the constructor and read back through Value.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class IndexStoreAttribute : Attribute
    {
        private readonly IndexStore value;

        public IndexStoreAttribute(IndexStore value)
        {
            this.value = value;
        }

        public IndexStore Value => value;
    }
}
