namespace Veldario.SoltaVel.Modules.Api
{
    using System;

    using Veldario.SoltaVel.Modules.Api.Entities.Roles;

    /// <summary>
    /// Outcome of a handshake, carrying the delay, the confirmed user and the instance id.
    /// </summary>
    public class HandshakeResult
    {
        public double Delay { get; set; }
        public bool UserConfirmed { get; set; }
        public UserInfo UserInfo { get; set; }
        public string InstanceId { get; set; }

        #region Overrides of Object

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>A string that represents the current object.</returns>
        public override string ToString()
        {
            // Braces are doubled so String.Format emits literal braces; UserConfirmed is left out
            // of the text.
            return String.Format("{{InstanceId={0}, UserInfo={1}, Delay={2}}}", InstanceId, UserInfo, Delay);
        }

        #endregion
    }
}
