namespace Veldario.SoltaVel.Modules.Api.Http
{
    /// <summary>
    /// HTML text that is written as it is, without encoding.
    /// </summary>
    public interface IHtmlString
    {
        string ToHtmlString();
    }
}
