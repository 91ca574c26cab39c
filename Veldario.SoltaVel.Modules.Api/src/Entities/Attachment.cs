/*
 * Represents a file attachment with metadata, author, signature list and content, serialized
 * through a custom JSON converter. Content is an explicitly assigned stream source or, when none
 * is set, is read from the owning file's repository by attachment name. Replacing the source
 * invalidates the item. An optional working folder supplies the entry URL, and GetCopy builds a
 * duplicate that shares content and attributes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;

using Newtonsoft.Json;

using Veldario.AttributeSource.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Entities.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	/// <summary>
	/// Вложение.
	/// </summary>
    [JsonConverter(typeof(AttachmentJsonConverter))]
	public sealed class Attachment : FileItemWithAttributes
	{
		private readonly IWorkingFolder workingFolder;
		private IStreamSource bytes;
		private string title;
		private string name;
		private UserInfo author;

		/// <summary>
		/// Создание объекта для value mapping
		/// </summary>
		public Attachment() : this(null)
		{			
		}

		/// <summary>
		/// The parameterless constructor resolves to this overload, so it ends with a null
		/// attribute resolver and no working folder.
		/// </summary>
		public Attachment(IWorkingFolder workingFolder = null)
			: this(null, workingFolder)
		{
		}

		public Attachment(IAttributeResolver attributeResolver, IWorkingFolder workingFolder = null)
			: base(attributeResolver)
		{
			this.workingFolder = workingFolder;
		}
	
		/// <summary>
		/// Автор.
		/// </summary>
		public UserInfo Author
		{
			get { return author; }
			set { author = value; }
		}

		/// <summary>
		/// Данные файла.
		/// </summary>
		[JsonIgnore]
		public IStreamSource Bytes
		{
			// With no assigned source, every read builds a new repository-backed source from
			// FileId and the attachments folder combined with Name, so both must be set before
			// reading.
			get { return bytes ?? new RepositoryStreamSource(File.Repository, FileId, Path.Combine(AttachmentsCollection.AttachmentsFolder, Name)); }
			set
			{
				// Only a different reference invalidates. Reassigning the same object does
				// nothing, and assigning null brings back the repository fallback.
				if (!ReferenceEquals(bytes, value))
				{
					bytes = value;
					Invalidate();	
				}
			}
		}

		/// <summary>
		/// Описание файла.
		/// </summary>
		public string Description { get; set; }

		public long FileSize { get; set; }

		public bool IsSignature
		{
			// The suffix check ignores case: "a.SIG" and "a.sig" count, "a.sig.pdf" does not, and
			// null or blank names give false.
			get { return string.IsNullOrWhiteSpace(Name) ? false : Name.EndsWith(".sig", true, CultureInfo.InvariantCulture); }
		}

		public DateTime LastWriteTime { get; set; }

		/// <summary>
		/// Наименование.
		/// </summary>
		public string Name
		{
			get { return name; }
			set { name = value; }
		}

        /// <summary>
        /// Коллекция подписей
        /// </summary>
        private List<UserInfo> signatureCollection = new List<UserInfo>();
        /// <summary>
        /// Коллекция подписей
        /// </summary>
        public List<UserInfo> SignatureCollection
        {
            get { return signatureCollection; }
            set { signatureCollection = value; }
        }

		/// <summary>
		/// Заголовок.
		/// </summary>
		public string Title
		{
			get { return title; }
			set { title = value; }
		}
	
		[JsonIgnore]
		public Uri Uri
		{
			// Null when no working folder was given.
			get { return workingFolder != null ? workingFolder.GetEntryUrl(this) : null; }
		}

		public int Version { get; set; }

		public override string ToString()
		{
			return (!string.IsNullOrEmpty(Name)) ? Name : string.Format("Вложение {0}", RecId);
		}

        public Attachment GetCopy(string entryId)
        {
            // Setting the private field directly skips Invalidate and keeps the same content
            // source. The signature list is new but holds the same UserInfo objects.
            Attachment copy = new Attachment(Attributes.AttributeResolver, workingFolder)
                                  {
                                      Author = Author,
                                      Collection = Collection,
                                      bytes = bytes,
                                      Description = Description,
                                      FileSize = FileSize,
                                      LastWriteTime = LastWriteTime,
                                      Title = Title,
                                      Version = Version,
                                      Name = Name,
                                      FileId = FileId,
                                      SignatureCollection =
                                          new List<UserInfo>(SignatureCollection)
                                  };
            // Attribute values are copied after construction; the constructor only receives the
            // resolver.
            copy.Attributes.CopyFrom(Attributes);
            return copy;
        }
	}
}
