/*
 * Attribute holding one IndexAnalyze value, set in the constructor and read back through Value.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class IndexAnalyzeAttribute : Attribute
    {
        private readonly IndexAnalyze value;

        public IndexAnalyzeAttribute(IndexAnalyze value)
        {
            this.value = value;
        }

        public IndexAnalyze Value => value;
    }
}
