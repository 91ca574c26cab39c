/*
 * Builds File objects for past revisions of one repository file. It checks out a revision's index
 * on a shared connection and fills the file's folders and common info from the index entries. The
 * connection is opened lazily on first use and reused afterwards. After Dispose, every call
 * through EnsureConnection throws ObjectDisposedException. BuildFileDifferences builds every
 * revision in a difference chain together with its parents, caching builds per history record so
 * each record is built only once per call. Because every build checks out the shared index first,
 * builds run one after another.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.Entities;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class HistoricalFileBuilder : IDisposable
	{
		public HistoricalFileBuilder(IFileRepository fileRepository, Func<ExistingMarker, File> fileFactory, string fileId)
		{
			this.fileRepository = fileRepository;
			this.fileFactory = fileFactory;
			this.fileId = fileId;
		}

		private void EnsureConnection()
		{
			if (disposed) throw new ObjectDisposedException("HistoricalFileBuilder", "Can't access disposed object");
			// The connection is opened lazily on first use and kept until Dispose.
			if (connection == null) connection = fileRepository.Connect(fileId);
		}

		public FileRepositoryHistoryRecord GetHistory()
		{
			EnsureConnection();
			return connection.GetHistory();
		}

		public File BuildFile(FileRepositoryHistoryRecord historyRecord)
		{
			EnsureConnection();
			return BuildSingleVersion(historyRecord);
		}

		public ILookup<File, File> BuildFileDifferences(string newerRevisionId, string knownRevisionId = null)
		{
			// GetHistory opens the connection, which the cache's BuildSingleVersion calls rely on
			// because they use the connection without EnsureConnection.
			var history = GetHistory();
			var builderCache = new FileBuilderCache(this);
			var differenceChain = history.GetRevisionDifference(newerRevisionId, knownRevisionId);
			// Each record in the chain is paired with each of its parents. A record with no
			// parents adds no pair. A record with two parents appears under one key with two
			// values.
			var pairs = differenceChain.SelectMany(x => x.Parents.Select(y => new KeyValuePair<FileRepositoryHistoryRecord, FileRepositoryHistoryRecord>(x, y)));
			// The lookup key is the newer built file and the values are its parents' built files.
			// Records that are equal as dictionary keys share one File instance.
			return pairs.ToLookup(x => builderCache[x.Key], x => builderCache[x.Value]);
		}

		private File BuildSingleVersion(FileRepositoryHistoryRecord historyRecord)
		{
			// The checkout must come before GetEntries, because the entries and their contents are
			// read from the checked-out index.
			connection.CheckoutIndex(historyRecord.Revision);
			var file = fileFactory(ExistingMarker.Instance);
			file.RecID = fileId;
			file.ModifiedAt = historyRecord.Timestamp;
			file.Revision = historyRecord.Revision;
			IEnumerable<string> entries = connection.GetEntries(null);
			// Entries are grouped by the text before the first directory separator and renamed to
			// the text after it. For example, "docs" + separator + "a.txt" becomes folder "docs"
			// with entry "a.txt". "_file.json" becomes folder "" with entry "_file.json".
			ILookup<string, IFileRepositoryEntryChange> entriesByFolder = entries.ToLookup<string, string, IFileRepositoryEntryChange>(
				GetFolderName,
				x => new EntryChange { Change = FileRepositoryEntryChange.Created, EntryId = GetEntryName(x) });
			foreach (FileItemsCollection folder in file.Folders)
			{
				var folderEntries = new List<Tuple<string, List<IFileRepositoryEntryChange>>>();
				foreach (var group in entriesByFolder)
				{
					// A folder receives every group it accepts. A folder that accepts no group is
					// not updated.
					if (folder.AcceptsFolder(group.Key)) folderEntries.Add(new Tuple<string, List<IFileRepositoryEntryChange>>(group.Key, group.ToList()));
				}
				if (folderEntries.Count > 0) folder.UpdateFromRepository(connection, folderEntries);
			}
			// Root-level entries (empty folder name) are used only for the file's common info.
			if (entriesByFolder.Contains(string.Empty))
			{
				UpdateFromRepository(connection, file, entriesByFolder[string.Empty]);
			}
			return file;
		}

		private static void UpdateFromRepository(IFileRepositoryConnection connection, File file, IEnumerable<IFileRepositoryEntryChange> entryChanges)
		{
			foreach (var entryChange in entryChanges)
			{
				if (entryChange.EntryId != "_file.json") continue;
				IStreamSource source = connection.GetEntryContent("_file.json", null);
				using (Stream stream = source.GetStream())
				{
					JsonSerializerExt.PopulateViaConverter(file.CommonInfo, stream, new JsonSerializerSettings());
					// The flag is cleared after populating, so loaded data is not reported as a
					// change.
					file.CommonInfoChanged = false;
				}
			}
		}

		private static string GetEntryName(string entryId)
		{
			if (entryId == null) return null;
			int idx = entryId.IndexOf(Path.DirectorySeparatorChar);
			// When there is no separator, idx is -1 and Substring(0) returns the whole id.
			return entryId.Substring(idx + 1);
		}
		private static string GetFolderName(string entryId)
		{
			if (entryId == null) return null;
			int idx = entryId.IndexOf(Path.DirectorySeparatorChar);
			return idx < 0 ? string.Empty : entryId.Substring(0, idx);
		}

		public void Dispose()
		{
			// Repeated calls do nothing. The connection is released at most once.
			if (disposed) return;
			disposed = true;
			if (connection == null) return;
			connection.Dispose();
			connection = null;
		}

		private class FileBuilderCache
		{
			private readonly HistoricalFileBuilder fileBuilder;
			private readonly Dictionary<FileRepositoryHistoryRecord, File> builtFiles = new Dictionary<FileRepositoryHistoryRecord, File>();

			public FileBuilderCache(HistoricalFileBuilder fileBuilder)
			{
				this.fileBuilder = fileBuilder;
			}

			public File this[FileRepositoryHistoryRecord record]
			{
				get
				{
					// A null record maps to a null file.
					if (record == null) return null;
					File file;
					if (builtFiles.TryGetValue(record, out file)) return file;
					file = fileBuilder.BuildSingleVersion(record);
					builtFiles[record] = file;
					return file;
				}
			}
		}

		/// <summary>
		/// Unlike the public EntryChange, this type does not check the length of VersionId.
		/// </summary>
		private class EntryChange : IFileRepositoryEntryChange
		{
			public FileRepositoryEntryChange Change { get; set; }
			public string EntryId { get; set; }
			public string VersionId { get; set; }
		}

		private readonly IFileRepository fileRepository;
		private readonly Func<ExistingMarker, File> fileFactory;
		private readonly string fileId;
		private IFileRepositoryConnection connection;
		private bool disposed;
	}
}
