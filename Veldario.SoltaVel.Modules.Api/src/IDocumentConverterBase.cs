namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Non-generic base of the document converters.
    /// </summary>
    public interface IDocumentConverter
    {
    }
}
