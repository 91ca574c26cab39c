/*
 * Stores files keyed by file id under RootPath. Connect opens a connection for work on one file's
 * entries, either at its current state or at a given commit id, with an optional timeout and a
 * read-only flag. The remaining calls act on whole files: create, check existence, delete, clone,
 * export and import through streams, history, version and revision checks, and a sanity check.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Veldario.SoltaVel.Modules.Api.Entities;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileRepository
    {
        string RootPath { get; }
        FileRepositoryHistoryRecord GetHistory(string fileId, string startFromRevision);
        IFileRepositoryConnection Connect(string fileId, TimeSpan? timeout = null, bool readOnly = false);
        IDictionary<string, IFileRepositoryInfo> GetStatistic();
        void Clone(string fileId, string instanceId);
        void CreateFile(string fileId);
        bool ExistFile(string fileId);
        void DeleteFiles(IEnumerable<File> files);
        void DeleteFile(string fileId);

        IEnumerable<IFileRepositoryEntry> GetEntries(string recId, string name);
        IStreamSource GetEntryContent(string fileId, string fullEntryId, string entryRevisionId);
        string GetFileVersion(string fileId);
        void Export(string fileId, Stream outputStream);
        void Import(Stream inputStream);
        void SanityCheck(string fileId);
        bool HasRevision(string fileId, string entryRevisionId);
        IFileRepositoryConnection Connect(string fileRecId, string commitId, TimeSpan? timeout = default(TimeSpan?), bool readOnly = false);
    }
}
