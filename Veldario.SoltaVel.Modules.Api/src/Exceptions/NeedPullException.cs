/*
 * Exception that carries only a message supplied by the caller.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Exceptions
{
    public class NeedPullException : Exception
    {
        public NeedPullException(string message)
            : base(message)
        {
        }
    }
}
