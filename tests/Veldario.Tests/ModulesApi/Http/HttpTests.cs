/*
 * Tests the in-memory HTTP host, which serves module routes, along with the file-system and
 * embedded-resource view locators and the HTML helpers used by views. Responses are written to a
 * stream and compared as raw HTTP/1.1 text, including status line and headers.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Http;
using Xunit;

namespace Veldario.Tests.ModulesApi.Http
{
    public class HttpTests
    {
        /// <summary>
        /// The ru-RU culture is passed into each context, and the helpers report it back as the
        /// current locale.
        /// </summary>
        private static readonly CultureInfo Russian = CultureInfo.GetCultureInfo("ru-RU");
        /// <summary>
        /// The username holds angle brackets so the tests can check where output is HTML-encoded
        /// and where it is not.
        /// </summary>
        private static readonly Dictionary<string, string> Request = new Dictionary<string, string> { { "username", "<Ann>" }, { "Email", "ann@example.org" } };

        /// <summary>
        /// The mixed-case "/Notes/note" path still reaches the notes module. POST to admin is
        /// Forbidden with an empty HTML body, while GET to admin is Not Found with no headers.
        /// </summary>
        [Theory]
        [InlineData("GET", "/notes/hello", HttpStatusCode.OK, "OK\r\nContent-Type: text/plain\r\n\r\nhello, <Ann> <ann@example.org>")]
        [InlineData("GET", "/Notes/note", HttpStatusCode.OK, "OK\r\nContent-Type: text/plain\r\nCache-Control: no-cache\r\n\r\nnote 1")]
        [InlineData("POST", "/notes/admin", HttpStatusCode.Forbidden, "Forbidden\r\nContent-Type: text/html\r\n\r\n")]
        [InlineData("GET", "/notes/admin", HttpStatusCode.NotFound, "Not Found\r\n\r\n")]
        public void ModuleRoutesAreServedUnderTheModulePath(string verb, string path, HttpStatusCode status, string written)
        {
            // Each case gets its own random temp folder holding note.txt, and the folder is
            // removed after the asserts.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            System.IO.File.WriteAllText(Path.Combine(folder, "note.txt"), "note 1");
            var host = new InMemoryHttpHost(new IHttpApi[] { new NotesHttpApi(folder) });
            var output = new MemoryStream();

            Assert.Equal(status, host.Handle(verb, path, new InMemoryHttpContext(Russian, Request), output));
            // The status line is built from the numeric code, for example "HTTP/1.1 200 OK".
            Assert.Equal("HTTP/1.1 " + (int)status + " " + written, Encoding.UTF8.GetString(output.ToArray()));
            Directory.Delete(folder, true);
        }

        [Theory]
        [InlineData(false, "Home")]
        [InlineData(true, "views/Home")]
        public void ViewsOfTheGivenExtensionsAreFoundAndOpened(bool embedded, string location)
        {
            var assembly = typeof(HttpTests).Assembly;
            IViewLocator locator = embedded ? (IViewLocator)new EmbeddedResourceViewLocator(assembly) : new FileSystemViewLocator(assembly);
            // Extension matching is case-sensitive, so "CSHTML" finds nothing here, while "cshtml"
            // below finds the one view.
            Assert.Empty(locator.GetLocatedViews(new[] { "html", "CSHTML" }));

            var view = locator.GetLocatedViews(new[] { "html", "cshtml" }).Single();
            // The file-system locator reports the location "Home", and the embedded locator
            // reports "views/Home".
            Assert.Equal((location, "Index", "cshtml"), (view.Location, view.Name, view.Extension));
            using (var reader = view.OpenReader())
                Assert.Equal("<b>@Model.UserName</b>", reader.ReadLine());
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void HelpersGiveTheContextsLocaleAndUserAndRenderPartials(bool signedIn)
        {
            var users = new DefaultCurrentUserProvider { DefaultCurrentUser = signedIn ? new UserInfo { UserName = "Bob" } : null };
            var context = new InMemoryHttpContext(Russian, Request, new EmbeddedResourceViewLocator(typeof(HttpTests).Assembly));
            // Bind<UserInfo> builds the model from the request values, so UserName is "<Ann>".
            var html = new HtmlHelpers<UserInfo>(users, context, context.Bind<UserInfo>());

            Assert.Equal((signedIn, signedIn ? "Bob" : null), (html.IsAuthenticated, html.CurrentUser?.UserName));
            Assert.Equal("ru-RU", html.CurrentLocale);
            Assert.Equal("<i>", html.Raw("<i>").ToHtmlString());
            // Partial renders the model HTML-encoded, turning <Ann> into &lt;Ann&gt;. Raw, above,
            // passes its text through unchanged.
            Assert.Equal("<b>&lt;Ann&gt;</b>", html.Partial("views/Home/Index", html.Model).ToHtmlString().Trim());
            // The view path is matched regardless of case, and without a model the bold element
            // renders empty.
            Assert.Equal("<b></b>", html.Partial("Views/home/index").ToHtmlString().Trim());
        }
    }
}
