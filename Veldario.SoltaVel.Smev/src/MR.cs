namespace Veldario.SoltaVel.Smev
{
    /// <summary>
    /// The version of the SMEV methodical recommendations (МР) a message follows.
    /// </summary>
    public enum MR
    {
        MR244,
        MR255
    }
}
