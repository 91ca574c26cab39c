/*
 * Search document for a task inside a file component, adding a performer, status flags, dates and
 * free text to the inherited record and component ids. Performer and both dates are stored and
 * unanalyzed, so they can be read back and matched as whole terms. The three flags are only
 * indexed. Words is analyzed for full-text matching and is not stored.
 */
using System;

using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class TaskSearchDocument : SearchFileComponentItemDocumentBase, ISearchFileComponentItemDocument
    {
        [IndexStore(IndexStore.YES)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public string Performer { get; set; }

        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        [IndexStore(IndexStore.NO)]
        public bool IsClosed { get; set; }

        [IndexStore(IndexStore.NO)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public bool IsOverdue { get; set; }

        [IndexStore(IndexStore.NO)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public bool IsInProgress { get; set; }

        [IndexStore(IndexStore.YES)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public DateTime? CreateDate { get; set; }

        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        [IndexStore(IndexStore.YES)]
        public DateTime? DueDate { get; set; }

        [IndexAnalyze(IndexAnalyze.ANALYZED)]
        [IndexStore(IndexStore.NO)]
        public string Words { get; set; }
    }
}
