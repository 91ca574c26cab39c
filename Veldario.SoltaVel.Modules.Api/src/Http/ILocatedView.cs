using System.IO;

namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// A view found by a view locator.
    /// </summary>
    public interface ILocatedView
    {
        string Location { get; }

        string Name { get; }

        string Extension { get; }

        TextReader OpenReader();
    }
}
