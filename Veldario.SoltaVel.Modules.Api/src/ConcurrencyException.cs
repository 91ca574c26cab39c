/*
 * Exception type, marked serializable, that can be thrown bare or with a message.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    [Serializable]
    public class ConcurrencyException : Exception
    {
        public ConcurrencyException()
        {
        }

        public ConcurrencyException(string message)
            : base(message)
        {
        }

    }
}
