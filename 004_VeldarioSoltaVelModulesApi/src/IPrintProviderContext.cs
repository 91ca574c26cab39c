namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// What a print provider prints.
    /// </summary>
    public interface IPrintProviderContext
    {
    }
}
