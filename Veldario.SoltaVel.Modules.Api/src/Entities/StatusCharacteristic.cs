namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Kind of a status: not set, in progress, or one of the two final states.
    /// </summary>
    public enum StatusCharacteristic
    {
        Unset,
        IntermediateStateInProgress,
        FinalStateCompleted,
        FinalStateCanceled
    }
}
