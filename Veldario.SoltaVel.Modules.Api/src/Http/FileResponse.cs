/*
 * HTTP response whose body is a file read from disk.
 */
using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Http
{
	public class FileResponse : BaseHttpResponce
	{
		private readonly string path;
		
		public FileResponse( string path, string contentType ) : base(contentType)
		{
			this.path = path;
		}

		public override void Contents( Stream stream )
		{
			// Reads the whole file into memory on each call; File here is System.IO.File.
			var bytes = File.ReadAllBytes(path);
			stream.Write( bytes, 0, bytes.Length );
		}
	}
}
