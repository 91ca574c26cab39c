/*
 * Represents one file revision as a node in a history graph. The constructor takes only the
 * revision id from a repository record. VersionId is assigned afterwards, and Parents holds the
 * shared empty array until a caller assigns its own list.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System.Collections.Generic;

    public class EntryHistoryRecord : IEntryHistoryRecord, IDirectedAcyclicGraphNode<IEntryHistoryRecord>
    {
        /// <summary>
        /// This is a fixed-size array shared by every instance, so callers must assign a new list
        /// to Parents rather than call Add on the default, which throws NotSupportedException.
        /// </summary>
        private static readonly IEntryHistoryRecord[] noparents = new IEntryHistoryRecord[0];

        public EntryHistoryRecord(FileRepositoryHistoryRecord fileRepositoryHistoryRecord)
        {
            this.FileRevisionId = fileRepositoryHistoryRecord.Revision;
        }

        public string VersionId { get; set; }

        public string FileRevisionId { get; private set; }


        private IList<IEntryHistoryRecord> parents = noparents;
        public IList<IEntryHistoryRecord> Parents
        {
            get
            {
                return this.parents;   
            }

            set
            {
                this.parents = value;
            }
        }

    }
}
