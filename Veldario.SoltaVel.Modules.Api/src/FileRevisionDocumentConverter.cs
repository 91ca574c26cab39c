/*
 * Maps a File entity to a FileRevisionDocument by copying RecID, Revision and ModifiedAt.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;
    using Veldario.SoltaVel.Modules.Api.Entities;
    using Veldario.SoltaVel.Modules.Api.Search;

    public class FileRevisionDocumentConverter : IDocumentConverter<File, FileRevisionDocument>
    {
        readonly Lazy<IIndexDocument<File, FileRevisionDocument>> index;

        public FileRevisionDocumentConverter(Lazy<IIndexDocument<File, FileRevisionDocument>> index)
        {
            this.index = index;
        }

        /// <summary>
        /// The index is resolved from the Lazy on first access, not at construction.
        /// </summary>
        public IIndex<File> Index { get { return this.index.Value; } }

        public FileRevisionDocument Convert(File source)
        {
            return new FileRevisionDocument
            {
                RecId = source.RecID,
                Revision = source.Revision,
                TimeStamp = source.ModifiedAt
            };
        }
    }
}
