/*
 * Tests for the host's running parts: ServiceHost starting and stopping services,
 * DefaultOneTimeJobPerformer picking up a job left in progress and filing it by its result, the
 * file commit queue's ordering, and SelfDisposingTimer. The private Service and Performer classes
 * log or return fixed results. Jobs wraps the in-memory job store so that Get hands out copies and
 * Done signals when a job was updated or removed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Xunit;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Tests.ModulesApi.Store
{
    public class JobsTests
    {
        [Fact]
        public void ServiceHostStartsServicesInOrderPastAFailingOneAndStopsThemAll()
        {
            var log = new List<string>();
            // "b" throws from Start; the log shows whether "c" still starts and whether "b" is
            // still stopped.
            var services = new[] { new Service("a", log), new Service("b", log, fails: true), new Service("c", log) };
            using (var host = new ServiceHost(services))
            {
                host.Start();
                // The second Start logs nothing, so starting an already started host does nothing.
                host.Start();
                Assert.Equal(new[] { "start a", "start b", "start c" }, log);
                host.Close();
            }
            // Close and the end of the using block together stop each service once, in start
            // order, the failed "b" included.
            Assert.Equal(new[] { "stop a", "stop b", "stop c" }, log.Skip(3));
        }

        /// <summary>The job waits at the in-progress marker before the start: the reset at first start makes it due.</summary>
        [Theory]
        [InlineData(OneTimeJobResult.Complete)]
        [InlineData(OneTimeJobResult.Retry)]
        [InlineData(OneTimeJobResult.RetryAtNextStart)]
        [InlineData(null)]
        public void JobPerformerRunsAJobLeftInProgressAndFilesItByItsResult(OneTimeJobResult? result)
        {
            var jobs = new Jobs();
            // The job is dated at the in-progress marker, as if a previous run had stopped while
            // performing it.
            var job = new OneTimeJob { PerformerId = "test", Date = OneTimeJob.InProgressDateMarker };
            jobs.Add(job);
            var performer = new DefaultOneTimeJobPerformer(jobs, new[] { new Performer(result) });
            performer.Start();
            // Done is set by Update or Remove, so this waits until the performer filed the job.
            Assert.True(jobs.Done.Wait(TimeSpan.FromSeconds(10)));
            performer.Stop();

            // Null when the job was removed.
            var stored = jobs.Inner.Jobs.SingleOrDefault();
            // Complete removes the job, Retry moves it 50 seconds to one minute ahead, and
            // RetryAtNextStart or a throwing performer (null) leave it at the in-progress marker.
            if (result == OneTimeJobResult.Complete) Assert.Null(stored);
            else if (result == OneTimeJobResult.Retry) Assert.InRange(stored.Date, DateTime.UtcNow.AddSeconds(50), DateTime.UtcNow.AddMinutes(1));
            else Assert.Equal(OneTimeJob.InProgressDateMarker, stored.Date);
        }

        [Fact]
        public void CommitQueueRunsOneFilesCommitsInOrderAndOtherFilesBesideThem()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var files = container.Resolve<IRepositoryCache<File>>();
                // Only "a" is put into the cache; the callback checks it gets that cached
                // instance.
                files.Create("a", container.Resolve<File>());
                var queue = container.Resolve<IFileCommitQueue>();
                var order = new List<int>();
                var other = new ManualResetEventSlim();
                // The first commit of "a" blocks until the commit of "b" has run, so "b" must not
                // wait behind the queue of "a".
                var first = queue.CommitAsync("a", f => { Assert.True(other.Wait(TimeSpan.FromSeconds(10))); Assert.Same(files.Read("a"), f); lock (order) order.Add(1); });
                // Queued behind the first commit of the same file.
                var second = queue.CommitAsync("a", f => { lock (order) order.Add(2); });
                queue.CommitAsync("b", f => other.Set()).Wait(TimeSpan.FromSeconds(10));
                Assert.True(Task.WaitAll(new[] { first, second }, TimeSpan.FromSeconds(10)));
                // Commits of one file run in the order they were queued.
                Assert.Equal(new[] { 1, 2 }, order);
            }
        }

        [Fact]
        public void SelfDisposingTimerTicksAsItselfUntilDisabled()
        {
            using (var timer = new SelfDisposingTimer { Interval = 10 })
            {
                var ticked = new ManualResetEventSlim();
                object sender = null;
                timer.Elapsed += (s, e) => { sender = s; ticked.Set(); };
                timer.Enabled = true;
                Assert.True(ticked.Wait(TimeSpan.FromSeconds(10)));
                Assert.Same(timer, sender);
                timer.Enabled = false;
                Assert.False(timer.Enabled);
                ticked.Reset();
                // Once disabled, no tick arrives within 100 ms.
                Assert.False(ticked.Wait(100));
            }
        }

        private class Service : IService
        {
            private readonly string name;
            private readonly List<string> log;
            private readonly bool fails;

            public Service(string name, List<string> log, bool fails = false)
            {
                this.name = name;
                this.log = log;
                this.fails = fails;
            }

            public void Start()
            {
                log.Add("start " + name);
                if (fails) throw new InvalidOperationException("fails");
            }

            public void Stop() => log.Add("stop " + name);
        }

        private class Performer : IOneTimeJobPerformer
        {
            /// <summary>
            /// Null makes Perform throw instead of returning a result.
            /// </summary>
            private readonly OneTimeJobResult? result;

            public Performer(OneTimeJobResult? result)
            {
                this.result = result;
            }

            /// <summary>
            /// Matches the PerformerId of the job under test, which is how the job performer picks
            /// this performer.
            /// </summary>
            public string RecId => "test";

            public OneTimeJobResult Perform(OneTimeJob job) => result ?? throw new InvalidOperationException("fails");
        }

        /// <summary>The in-memory job store handing out copies, as a store reading its rows does, and telling when a performed job was filed (updated or removed).</summary>
        private class Jobs : IOneTimeJobRepository
        {
            public readonly InMemoryOneTimeJobRepository Inner = new InMemoryOneTimeJobRepository();
            public readonly ManualResetEventSlim Done = new ManualResetEventSlim();

            public event EventHandler JobCreated
            {
                add { Inner.JobCreated += value; }
                remove { Inner.JobCreated -= value; }
            }

            public void Add(OneTimeJob job) => Inner.Add(job);
            /// <summary>
            /// Copies, so changes the performer makes to a job it got reach the store only through
            /// Update.
            /// </summary>
            public IEnumerable<OneTimeJob> Get(DateTime dueUtc, int max)
                => Inner.Get(dueUtc, max).Select(x => new OneTimeJob { RecId = x.RecId, PerformerId = x.PerformerId, Date = x.Date, Attempts = x.Attempts }).ToArray();
            public void Reschedule(string recId, DateTime date) => Inner.Reschedule(recId, date);
            public void Reset() => Inner.Reset();

            public void Update(OneTimeJob job)
            {
                Inner.Update(job);
                // Set after the inner update so the test reads the filed state.
                Done.Set();
            }

            public void Remove(OneTimeJob job)
            {
                Inner.Remove(job);
                Done.Set();
            }
        }
    }
}
