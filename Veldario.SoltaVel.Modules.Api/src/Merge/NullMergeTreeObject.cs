/*
 * A single empty merge tree object: it is a directory with an empty id and name and no stream. The
 * private constructor makes Instance the only object of this class.
 */
using System;
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Merge
{
	public sealed class NullMergeTreeObject : IMergeTreeObject
	{
		private string author;

		public string Id
		{
			get { return NullMergeTreeObject.NullMergeTreeObjectId; }
		}

		public bool IsDirectory
		{
			get
			{
				return true;
			}
		}

		public static IMergeTreeObject Instance
		{
			get { return instance; }
		}

		public Stream GetStream()
		{
			// Always throws, whatever the caller expects.
			throw new NotImplementedException();
		}

		public string Name
		{
			get { return string.Empty; }
		}

		private static readonly IMergeTreeObject instance = new NullMergeTreeObject();
		public static string NullMergeTreeObjectId = String.Empty;

        /// <summary> Логин автора. </summary>
        public string Author
        {
            // Author is the only mutable state, and every user of Instance shares it.
            get { return this.author; }
            set { this.author = value; }
        }

		private NullMergeTreeObject()
		{
		}
	}
}
