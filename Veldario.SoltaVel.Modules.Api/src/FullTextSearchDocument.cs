/*
 * Search document for full-text lookup. The record id is stored for retrieval, the sort key is
 * indexed as one term, and the words are analyzed for matching.
 */
using System;

using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public class FullTextSearchDocument : ISearchDocument
    {
        /// <summary>
        /// Starts as an empty string, but the setter accepts null.
        /// </summary>
        private string sortKey = String.Empty;

        public int Int { get; set; }

        [IndexStore(IndexStore.YES)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public string RecId { get; set; }

        [IndexStore(IndexStore.NO)]
        [IndexAnalyze(IndexAnalyze.NOT_ANALYZED)]
        public string SortKey
        {
            get { return sortKey; }
            set { sortKey = value; }
        }

        [IndexAnalyze(IndexAnalyze.ANALYZED)]
        [IndexStore(IndexStore.NO)]
        public string Words { get; set; }
    }
}
