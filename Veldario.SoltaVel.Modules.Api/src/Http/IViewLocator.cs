using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// Finds the views of the HTTP module API.
    /// </summary>
    public interface IViewLocator
    {
        IEnumerable<ILocatedView> GetLocatedViews(IEnumerable<string> supportedViewExtensions);
    }
}
