using System;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Store of the one-time jobs; the caller hands it in.
    /// </summary>
    public interface IOneTimeJobRepository
    {
        event EventHandler JobCreated;

        void Add(OneTimeJob job);

        IEnumerable<OneTimeJob> Get(DateTime dueUtc, int max);

        void Update(OneTimeJob job);

        void Remove(OneTimeJob job);

        void Reschedule(string performerId, DateTime dateUtc);

        void Reset();
    }
}
