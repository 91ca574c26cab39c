/*
 * Holds one revision of a file repository. The id, author and timestamp are fixed when the record
 * is built. The parent links stay settable, so the graph can be wired after all records exist. The
 * extension methods walk these Parents links to find and compare ancestors.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public class FileRepositoryHistoryRecord
    {
        private readonly string revision;

        private readonly string author;

        private readonly DateTime timestamp;

        private IEnumerable<FileRepositoryHistoryRecord> parents = NoParents;

        /// <summary>
        /// Static initializers run before any instance is constructed, so the parents field above
        /// already sees this array even though it is declared later.
        /// </summary>
        private static readonly FileRepositoryHistoryRecord[] NoParents = new FileRepositoryHistoryRecord[0];

        public FileRepositoryHistoryRecord(string revision, string author, DateTime timestamp)
        {
            this.revision = revision;
            this.author = author;
            this.timestamp = timestamp;
        }

        public string Revision
        {
            get { return revision; }
        }

        public IEnumerable<FileRepositoryHistoryRecord> Parents
        {
            get { return parents; }
            set { parents = value; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public string Author
        {
            get { return author; }
        }


        /// <summary>
        /// The output is one summary line, for example "r5 | &lt;timestamp&gt; | &lt;author&gt; |
        /// (2 parents)". Count() enumerates Parents each time it is called.
        /// </summary>
        public override string ToString()
        {
            return string.Format(
                    "{0} | {1} | {2} | ({3} parents)",
                    revision,
                    timestamp,
                    author,
                    parents.Count());
        }
    }
}
