/*
 * Stream source for one entry of one file in a repository. The constructor fetches the entry's
 * content source once, and every GetStream call delegates to that same source.
 */
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class RepositoryStreamSource : IStreamSource
    {
        private readonly IFileRepository repository;
        private readonly string fileId;
        private readonly string entryId;
        private IStreamSource streamSource;

        public RepositoryStreamSource(IFileRepository repository, string fileId, string entryId)
        {
            this.repository = repository;
            this.fileId = fileId;
            this.entryId = entryId;
            // Resolved eagerly with null as the third argument, so a failing lookup throws from
            // the constructor.
            streamSource = this.repository.GetEntryContent(FileId, EntryId, null);
        }

        public string EntryId
        {
            get { return entryId; }
        }

        public string FileId
        {
            get { return fileId; }
        }

        public System.IO.Stream GetStream()
        {
            return streamSource.GetStream();
        }
    }
}
