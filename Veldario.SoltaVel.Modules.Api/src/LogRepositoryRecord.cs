using System;
using System.Security.Cryptography;
using System.Text;

namespace Veldario.SoltaVel.Modules.Api
{
	/// <summary> Запись в репозитории изменений </summary>
	public class LogRepositoryRecord
	{
		private long? recId;
		/// <summary>
		/// The id can be set once. Setting a different value after it is assigned throws
		/// InvalidOperationException; setting the same value again is allowed. It reads 0 until it
		/// is set.
		/// </summary>
		public virtual long RecId
		{
			get { return recId ?? 0; }
			set
			{
				if (recId != value && recId.HasValue)
					throw new InvalidOperationException();
				recId = value;
			}
		}
		/// <summary> Идентификатор в том репозитории, где находится данная запись </summary>
		/// <remarks>
		///		Он может отличаться от Id записи в случае, когда мы копируем
		///		запись из одного репозитория в другой, чтобы сохранить целостность
		///		данных
		/// </remarks>
		public virtual String OriginalId { get; set; }
		public virtual Byte[] Value { get; set; } // BLOB берётся из базы данных только при обращении к этому свойству.
		public virtual String InstanceId { get; set; }
		public virtual String RepositoryKey { get; set; }
		public virtual String TypeKey { get; set; }
		public virtual Int32 Revision { get; set; }
		public virtual Byte[] Sign { get; set; }
		public virtual String ETag { get; set; }
		public virtual String Certificate { get; set; }
		public virtual DateTime CreatedAt { get; set; }

		/// <summary>
		/// An originalId that is null or empty throws. Revision defaults to -1 when the caller does
		/// not give one.
		/// </summary>
		public static LogRepositoryRecord Create(
			string originalId,
			Byte[] value,
			String instanceId,
			String repositoryKey,
			String typeKey,
			String certificate,
			Byte[] sign,
			DateTime createdAt,
			string eTag = null,
			int revision = -1)
		{
			if (string.IsNullOrEmpty(originalId))
				throw new ArgumentNullException(string.Format("Здесь не должно быть null или пусто instanceId={0}, repositoryKey={1}, typeKey={2}, certificate={3}.", instanceId, repositoryKey, typeKey, certificate));

			return new LogRepositoryRecord
			{
				OriginalId = originalId,
				InstanceId = instanceId,
				Value = value,
				Revision = revision,
				RepositoryKey = repositoryKey,
				TypeKey = typeKey,
				Certificate = certificate,
				ETag = eTag,
				Sign = sign,
				CreatedAt = createdAt,
			};
		}

		/// <summary>
		/// Returns the MD5 digest as lower-case hex, two characters per byte, so the result is
		/// always 32 characters. A null value throws.
		/// </summary>
		public static string GetMd5Hash(byte[] value)
		{
			using var md5Hash = MD5.Create();
			var data = md5Hash.ComputeHash(value);
			var sBuilder = new StringBuilder();

			foreach (var t in data)
				sBuilder.Append(t.ToString("x2"));

			return sBuilder.ToString();
		}
	}
}
