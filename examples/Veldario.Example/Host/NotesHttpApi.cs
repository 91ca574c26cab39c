using System.Collections.Generic;
using System.IO;
using System.Text;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Http;

namespace Veldario.Example.Host
{
    /// <summary>
    /// A plug-in's module API over HTTP under "/notes": a greeting of the user bound from the request, a file of the
    /// notes folder, and an administration route that denies access.
    /// </summary>
    public class NotesHttpApi : BaseHttpApi
    {
        private readonly string folder;

        public NotesHttpApi(string folder) : base("/notes/")
        {
            this.folder = folder;
        }

        public override IEnumerable<HttpApiRoute> Routes
        {
            get
            {
                yield return new HttpApiRoute("GET", "hello", (context, args) => new ActionHttpResponce("text/plain", stream =>
                {
                    var bytes = Encoding.UTF8.GetBytes("hello, " + context.Bind<UserInfo>());
                    stream.Write(bytes, 0, bytes.Length);
                }));
                yield return new HttpApiRoute("GET", "note", (context, args) =>
                    new FileResponse(Path.Combine(folder, "note.txt"), "text/plain") { Headers = { { "Cache-Control", "no-cache" } } });
                yield return new HttpApiRoute("POST", "admin", (context, args) => new AccessDeniedResponse());
            }
        }
    }
}
