/*
 * Search index document for a file revision; timestamp and revision are stored and indexed
 * unanalyzed, so they match as exact values.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using Veldario.SoltaVel.Modules.Api.Search;

    public class FileRevisionDocument : SearchDocumentBase, ISearchDocument
    {
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        [IndexStore(IndexStore.YES)]
        public System.DateTime TimeStamp { get; set; }

        [IndexStore(IndexStore.YES)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public string Revision { get; set; }
    }
}
