namespace Veldario.SoltaVel.Modules.Api.ApiModel
{
    /// <summary>
    /// Prints some attachments; the plug-in hands it in.
    /// </summary>
    public interface IPrintProvider
    {
        bool CanHandle(IPrintProviderContext context);

        void Print(IPrintProviderContext context);
    }
}
