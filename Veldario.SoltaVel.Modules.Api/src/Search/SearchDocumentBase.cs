/*
 * Base search document whose record id is stored and indexed as a single exact term.
 */
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class SearchDocumentBase
    {
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        [IndexStore(IndexStore.YES)]
        public string RecId { get; set; }
    }
}
