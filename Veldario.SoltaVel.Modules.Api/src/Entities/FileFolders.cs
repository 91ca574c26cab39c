/*
 * Builds, for one file, an item collection per folder definition and lets callers find one by item
 * type or by folder name. Enumeration yields them in the order the folder definitions were listed.
 */
using System.Collections;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	public class FileFolders : IEnumerable<FileItemsCollection>
	{
		private readonly List<FileItemsCollection> collection;

		private readonly File file;

		public FileFolders(File file, IFileFolderCollection folders)
		{
            collection = new List<FileItemsCollection>();
			this.file = file;
			foreach (var folder in folders)
			{
                collection.Add(folder.CreateCollection(this.file));
			}
		}

		/// <summary>
		/// Matches on runtime type, returning the first collection that is a
		/// FileItemsCollection&lt;T&gt;, or null when none is.
		/// </summary>
		public FileItemsCollection<T> Get<T>() where T : FileItem
		{
            foreach (var folder in collection)
			{
				var result = folder as FileItemsCollection<T>;
				if (result != null)
				{
					return result;
				}
			}
			return null;
		}

		public FileItemsCollection Get(string name)
		{
            foreach (var folder in collection)
			{
				// Exact, case-sensitive comparison; the first match wins and null means no such
				// folder.
				if (folder.FolderName == name)
				{
					return folder;
				}
			}
			return null;
		}

		public IEnumerator<FileItemsCollection> GetEnumerator()
		{
            return collection.GetEnumerator();
		}

		public void UpdateFileRecId()
		{
            foreach (FileItemsCollection fileItemCollection in collection)
			{
				fileItemCollection.UpdateFileRecId();
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
