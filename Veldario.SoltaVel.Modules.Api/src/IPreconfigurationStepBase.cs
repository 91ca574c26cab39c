using System;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A step of the preconfiguration; the plug-in hands it in.
    /// </summary>
    public interface IPreconfigurationStepBase
    {
        string RecId { get; }

        Version Version { get; }
    }
}
