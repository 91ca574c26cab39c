/*
 * Entry change whose VersionId setter accepts null or a string of exactly 40 characters. Any other
 * value throws ArgumentException before the field is changed.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public class EntryChange : IFileRepositoryEntryChange
	{
		private string versionId;

		public FileRepositoryEntryChange Change { get; set; }
		public string EntryId { get; set; }

		public string VersionId
		{
			get { return versionId; }
			set
			{
				if (value != null && value.Length != 40) throw new ArgumentException("не ревизия " + value);
				versionId = value;
			}
		}
	}
}
