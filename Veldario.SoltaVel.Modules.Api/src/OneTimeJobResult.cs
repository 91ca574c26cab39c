namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Outcome of one run of a one-time job.
    /// </summary>
    public enum OneTimeJobResult
    {
        Complete,
        Retry,
        RetryAtNextStart,
        Failed
    }
}
