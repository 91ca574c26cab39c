using System;
using System.Globalization;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// The context of an HTTP request; the HTTP host hands it in.
    /// </summary>
    public interface IHttpContext
    {
        CultureInfo Culture { get; }

        object Bind(Type type);

        string RenderPartial(string viewName, object model);
    }
}
