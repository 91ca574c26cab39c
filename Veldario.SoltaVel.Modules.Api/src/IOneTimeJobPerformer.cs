namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Runs the one-time jobs whose PerformerId is its RecId.
    /// </summary>
    public interface IOneTimeJobPerformer
    {
        string RecId { get; }

        OneTimeJobResult Perform(OneTimeJob job);
    }
}
