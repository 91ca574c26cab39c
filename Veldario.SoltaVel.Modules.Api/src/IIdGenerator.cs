/*
 * Produces a new identifier string from each GenerateId call.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IIdGenerator
    {
        String GenerateId();
    }
}
