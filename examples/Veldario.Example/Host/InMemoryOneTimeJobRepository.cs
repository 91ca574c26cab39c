using System;
using System.Collections.Generic;
using System.Linq;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's one-time job store: jobs by record id, due ones handed out by date.
    /// </summary>
    public class InMemoryOneTimeJobRepository : IOneTimeJobRepository
    {
        private readonly Dictionary<string, OneTimeJob> jobs = new Dictionary<string, OneTimeJob>();

        public event EventHandler JobCreated;

        public IEnumerable<OneTimeJob> Jobs
        {
            get { lock (jobs) return jobs.Values.ToArray(); }
        }

        public void Add(OneTimeJob job)
        {
            if (job.RecId == null) job.RecId = Guid.NewGuid().ToString("N");
            lock (jobs) jobs[job.RecId] = job;
            JobCreated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Jobs due by dueUtc, the earliest first, at most max of them.</summary>
        public IEnumerable<OneTimeJob> Get(DateTime dueUtc, int max)
        {
            lock (jobs) return jobs.Values.Where(x => x.Date <= dueUtc).OrderBy(x => x.Date).Take(max).ToArray();
        }

        public void Update(OneTimeJob job)
        {
            lock (jobs) if (jobs.ContainsKey(job.RecId)) jobs[job.RecId] = job;
        }

        public void Remove(OneTimeJob job)
        {
            lock (jobs) jobs.Remove(job.RecId);
        }

        public void Reschedule(string recId, DateTime date)
        {
            lock (jobs) if (jobs.TryGetValue(recId, out var job)) job.Date = date;
        }

        /// <summary>At a new start, jobs left in progress by the last run become due again.</summary>
        public void Reset()
        {
            lock (jobs)
                foreach (var job in jobs.Values.Where(x => x.Date == OneTimeJob.InProgressDateMarker))
                    job.Date = DateTime.UtcNow;
        }
    }
}
