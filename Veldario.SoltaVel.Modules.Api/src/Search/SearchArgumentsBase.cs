/*
 * Paging and sort settings for a search. Skip defaults to 0, Take to 128, and Sort to a shared
 * empty array.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class SearchArgumentsBase : ISearchArguments
    {
        private int take = 128;
        private IEnumerable<SortField> sort = EmptySortFields;

        /// <summary>
        /// Shared by all instances. As a zero-length array it has no elements that could be
        /// changed.
        /// </summary>
        public static readonly IEnumerable<SortField> EmptySortFields = new SortField[0];

        public int Skip { get; set; }

        public int Take
        {
            get { return take; }
            set { take = value; }
        }

        public IEnumerable<SortField> Sort
        {
            get { return sort; }
            set { sort = value; }
        }
    }
}
