/*
 * Adds a component id and a component element view-model record id to the base record id. Both are
 * stored and indexed unanalyzed.
 */
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class SearchFileComponentItemDocumentBase : SearchDocumentBase
    {
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        [IndexStore(IndexStore.YES)]
        public string ComponentId { get; set; }

        [IndexStore(IndexStore.YES)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public string ComponentElementViewModelFullRecId { get; set; }
    }
}
