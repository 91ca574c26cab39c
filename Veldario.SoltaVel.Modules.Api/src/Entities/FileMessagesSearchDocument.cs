/*
 * Search document that adds a message count to the inherited RecId, indexed unanalyzed and not
 * stored.
 */
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class FileMessagesSearchDocument : SearchDocumentBase, ISearchDocument
    {
        [IndexStore(IndexStore.NO)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public int MassagesCount { get; set; }
    }
}
