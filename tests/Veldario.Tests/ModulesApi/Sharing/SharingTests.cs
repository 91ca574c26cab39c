/*
 * Tests that drive file sharing end to end inside a client container built for Anna, using
 * in-memory stores, job queue, messaging and handshake protocol. A change notification queues push
 * jobs, the push performer copies the committed revision to the origin, to a backup user's online
 * instance or to a named instance, and messages go to the participants. Other tests check the
 * retry delays when a target cannot be reached, and how server discovery tracks announced
 * endpoints, confirms each by handshake and retries a failed handshake from its job. Each test
 * builds and disposes its own container. The shared users, the endpoint and the helpers at the end
 * set up remote stores, pick the push performer and commit file "f".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Text;
using System.Threading;
using Autofac;
using Veldario.AttributeSource;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Jobs;
using Veldario.SoltaVel.Modules.Api.Notifications;
using Xunit;

namespace Veldario.Tests.ModulesApi.Sharing
{
    public class SharingTests
    {
        /// <summary>
        /// Anna is the current user of every container built here, so she is the one pushing and
        /// notifying.
        /// </summary>
        private static readonly UserInfo Anna = HostUsers.Anna();
        private static readonly UserInfo Boris = HostUsers.Boris();
        /// <summary>
        /// Address where the in-memory handshake protocol answers as Boris's instance "boris-pc";
        /// reused by the push and discovery tests.
        /// </summary>
        private static readonly Uri BorisEndpoint = new Uri("memory://boris/");

        [Fact]
        public void ChangedFileIsPushedToItsOriginAndItsParticipantsAreNotified()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var store = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var origin = Store();
                // Registers a separate in-memory store as the origin remote; without it the push
                // job would have no target and the version comparison below could not hold.
                store.AddRemote(InMemoryFileRepository.Origin, "server", origin);
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                // Boris is added before Anna, yet the messages are expected in ascending user id,
                // so the send order does not follow the order participants were added; Anna, the
                // current user, is notified too.
                file.Folders.Get<Participant>().Add(new Participant(Boris));
                file.Folders.Get<Participant>().Add(new Participant(Anna));
                file.CommitChanges();

                container.Resolve<IFileChangeNotifier>().SendFileChangedNotifications(store, "file-1");
                // Runs the queued jobs on a new task; the spin then waits up to 10 seconds for
                // every PushJob to leave the queue.
                container.Resolve<DefaultOneTimeJobPerformer>().StartNewTask(null, EventArgs.Empty);
                Assert.True(SpinWait.SpinUntil(() => !container.Resolve<InMemoryOneTimeJobRepository>().Jobs.OfType<PushJob>().Any(), 10000));

                // Equal versions show the local revision reached the origin.
                Assert.Equal(store.GetFileVersion("file-1"), origin.GetFileVersion("file-1"));
                var sent = container.Resolve<InMemoryMessagingService>().Sent.ToArray();
                Assert.Equal(new[] { Anna.RecId, Boris.RecId }.OrderBy(x => x), sent.Select(x => x.DestinationId));
                // Each change message carries a FileChangedAttribute naming the file and this
                // application's InstanceId.
                var changed = sent[0].Message.Attributes.GetAttribute<FileChangedAttribute>();
                Assert.Equal("file-1", changed.RecId);
                Assert.Equal(container.Resolve<IApplication>().InstanceId, changed.ApplicationId);
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void BackupsGetAPushEachUnlessTheCurrentUserIsOneThenTheOriginNotifiesParticipantsAndBackups(bool currentUserIsBackup)
        {
            // Either Anna is among the backups, or "c" is listed twice to show duplicates collapse
            // into one push.
            var backups = currentUserIsBackup ? new[] { "c", Anna.RecId, "a" } : new[] { "c", "a", "c" };
            using (var container = Client.BuildContainer(Anna, b => b.RegisterInstance(new Backups(backups)).As<IBackupInfoProvider>()))
            {
                var store = container.Resolve<IFileRepository>();
                // Participants "b" and "c"; "c" is also a backup.
                var version = Commit(store, "b", "c");

                container.Resolve<IFileChangeNotifier>().SendFileChangedNotifications(store, "f");

                // Only notification runs here, no performer, so the queued jobs can be inspected;
                // Cast expects every queued job to be a PushJob.
                var jobs = container.Resolve<InMemoryOneTimeJobRepository>().Jobs.Cast<PushJob>().OrderBy(x => x.DestinationUserId).ToArray();
                Assert.All(jobs, x => Assert.Equal(("f", version, PushJobPerformer.Id), (x.FileId, x.FileRevision, x.PerformerId)));
                if (currentUserIsBackup)
                {
                    // When the current user is a backup there is a single job with no destination
                    // user, a push to the origin.
                    var job = Assert.Single(jobs);
                    Assert.Null(job.DestinationUserId);
                    // It notifies participants b, c and backups c, Anna, a, deduplicated and
                    // sorted: a, b, c and Anna's id.
                    Assert.Equal(new[] { "a", "b", "c", Anna.RecId }.OrderBy(x => x), job.ParticipantsToNotify);
                }
                else
                {
                    // Otherwise one job for each distinct backup ("c" twice yields one), sorted by
                    // user id, each notifying only its own destination.
                    Assert.Equal(new[] { "a", "c" }, jobs.Select(x => x.DestinationUserId));
                    Assert.All(jobs, x => Assert.Equal(new[] { x.DestinationUserId }, x.ParticipantsToNotify));
                }
            }
        }

        [Fact]
        public void PushToTheOriginCompletesUnpushedWhenTheRevisionMovedOnAndPullsWhenTheOriginIsAhead()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var store = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                // The file is committed locally before any origin exists; `first` is its revision.
                var first = Commit(store, "b");
                var origin = Store();
                store.AddRemote(InMemoryFileRepository.Origin, "server", origin);
                var performer = Performer(container);

                // A job whose revision "older" is not the current one completes without pushing
                // anything.
                Assert.Equal(OneTimeJobResult.Complete, performer.Perform(PushJob.ToOrigin("f", "older")));
                Assert.False(origin.ExistFile("f"));

                Assert.Equal(OneTimeJobResult.Complete, performer.Perform(PushJob.ToOrigin("f", first)));
                // An extra commit on the origin adds participants/c, putting the origin one
                // revision ahead of the local store.
                using (var connection = origin.Connect("f"))
                {
                    connection.CreateEntry("participants/c", new ByteArrayStreamSource(new byte[0]));
                    connection.Commit();
                }
                // Pushing the now stale revision still completes, by pulling: the local store
                // takes the origin's version and gains entry "c" beside "b".
                Assert.Equal(OneTimeJobResult.Complete, performer.Perform(PushJob.ToOrigin("f", first)));
                Assert.Equal(origin.GetFileVersion("f"), store.GetFileVersion("f"));
                Assert.Equal(new[] { "b", "c" }, store.GetEntries("f", "participants").Select(x => x.Name).OrderBy(x => x));
                // None of these jobs asked for notification, so no message is sent.
                Assert.Empty(container.Resolve<InMemoryMessagingService>().Sent);
            }
        }

        /// <summary>
        /// Each case gives the failure and the range, in seconds from now, that the job's new date
        /// must fall in; 0 and 0 mean the date must not move.
        /// </summary>
        [Theory]
        [InlineData("no origin", 20, 140)]
        [InlineData("user offline", 10, 50)]
        [InlineData("connect timeout", 0, 0)]
        public void PushRetriesWhenTheOriginOrTheUserCannotBeReached(string failure, int fromSeconds, int toSeconds)
        {
            // Proxy whose every repository call throws TimeoutException, standing for a store held
            // by another process.
            var timingOut = (IFileRepository)new TimingOut<IFileRepository>().GetTransparentProxy();
            // Only the connect-timeout case swaps in the proxy; the others use the container's
            // in-memory store.
            using (var container = Client.BuildContainer(Anna, b => { if (failure == "connect timeout") b.RegisterInstance(timingOut).As<IFileRepository>(); }))
            {
                // Nothing can be committed through the timing-out store, so that case pushes a
                // null revision.
                var version = failure == "connect timeout" ? null : Commit(container.Resolve<IFileRepository>(), "b");
                // "no origin" targets an origin that was never registered; the other cases target
                // Boris, who was never discovered and so is offline.
                var job = failure == "no origin" ? PushJob.ToOrigin("f", version) : PushJob.ToUser("f", version, Boris.RecId);
                var date = job.Date;
                var start = DateTime.UtcNow;

                Assert.Equal(OneTimeJobResult.Retry, Performer(container).Perform(job.NotifyOnSuccess(new[] { Boris.RecId })));

                // On a connect timeout the date is left as it was; otherwise Retry has moved it,
                // e.g. 20 to 140 seconds ahead when there is no origin.
                if (toSeconds == 0) Assert.Equal(date, job.Date);
                else Assert.InRange(job.Date, start.AddSeconds(fromSeconds), DateTime.UtcNow.AddSeconds(toSeconds));
                // NotifyOnSuccess was requested, but a retried push sends nothing.
                Assert.Empty(container.Resolve<InMemoryMessagingService>().Sent);
            }
        }

        [Fact]
        public void PushToABackupGoesToTheInstanceWhereTheUserIsOnline()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var store = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var version = Commit(store, "b");
                var borisStore = Store();
                // Boris's store is registered under remote key "boris" for instance "boris-pc",
                // the instance id the handshake reports.
                store.AddRemote("boris", "boris-pc", borisStore);
                container.Resolve<InMemoryHandshakeProtocol>().Listen(BorisEndpoint, "boris-pc", Boris);
                var discovery = container.Resolve<IServerDiscovery>();
                // Announces Boris at his endpoint; the handshake runs in the background, so the
                // spin waits up to 5 seconds for him to show as online.
                discovery.ServerEndpointDiscovered("boris-pc", Boris.RecId, BorisEndpoint, CancellationToken.None);
                Assert.True(SpinWait.SpinUntil(() => discovery.IsUserOnline(Boris.RecId), 5000));

                // The job names only the user; the performer must find the instance where Boris is
                // online.
                Assert.Equal(OneTimeJobResult.Complete, Performer(container).Perform(PushJob.ToUser("f", version, Boris.RecId).NotifyOnSuccess(new[] { Boris.RecId })));

                Assert.Equal(version, borisStore.GetFileVersion("f"));
                // Exactly one message, to Boris, the only user asked for on success.
                Assert.Equal(Boris.RecId, Assert.Single(container.Resolve<InMemoryMessagingService>().Sent).DestinationId);
            }
        }

        [Fact]
        public void PushToAnInstanceGoesToThatInstanceNotToTheServer()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var store = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var version = Commit(store, "b");
                var server = Store();
                var instance = Store();
                store.AddRemote(InMemoryFileRepository.Origin, "server", server);
                store.AddRemote("x", "pc-1", instance);

                // A job naming a destination instance and no user; an origin is registered too, to
                // show it is bypassed.
                var job = new PushJob { FileId = "f", FileRevision = version, DestinationInstanceId = "pc-1", PerformerId = PushJobPerformer.Id };
                Assert.Equal(OneTimeJobResult.Complete, Performer(container).Perform(job));

                Assert.False(server.ExistFile("f"));
                Assert.Equal(version, instance.GetFileVersion("f"));
            }
        }

        [Fact]
        public void DiscoveredEndpointIsReachableWhileAnnouncedAndItsHandshakeConfirmsTheUser()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var protocol = container.Resolve<InMemoryHandshakeProtocol>();
                protocol.Listen(BorisEndpoint, "boris-pc", Boris);
                var elsewhere = new Uri("memory://elsewhere/");
                // A second endpoint answers as Anna, so when it is announced as Boris's below its
                // handshake does not confirm him.
                protocol.Listen(elsewhere, "other-pc", Anna);
                var discovery = container.Resolve<IServerDiscovery>();

                discovery.ServerEndpointDiscovered("other-pc", Boris.RecId, elsewhere, CancellationToken.None);
                discovery.ServerEndpointDiscovered("boris-pc", Boris.RecId, BorisEndpoint, CancellationToken.None);
                // The same endpoint is announced twice; the two losses below show each
                // announcement is counted.
                discovery.ServerEndpointDiscovered("boris-pc", Boris.RecId, BorisEndpoint, CancellationToken.None);
                Assert.True(SpinWait.SpinUntil(() => discovery.IsUserOnline(Boris.RecId), 5000));

                // Only the confirmed endpoint counts as a server; "other-pc" is absent.
                var server = Assert.Single(discovery.GetServers());
                Assert.Equal(("boris-pc", Boris.RecId), (server.InstanceId, server.UserId));
                Assert.Equal(BorisEndpoint, Assert.Single(server.Endpoints).Uri);
                Assert.Equal(new[] { BorisEndpoint }, discovery.GetUserEndpoints(Boris.RecId));
                // A confirmed handshake caches the user it returned; Anna, returned by the
                // mismatched endpoint, is not cached.
                Assert.Same(Boris, container.Resolve<IRepositoryCache<UserInfo>>().Read(Boris.RecId));
                Assert.False(container.Resolve<IRepositoryCache<UserInfo>>().Contains(Anna.RecId));

                // The first loss leaves one announcement, so the server stays; the second removes
                // it and Boris goes offline.
                discovery.ServerEndpointLost("boris-pc", Boris.RecId, BorisEndpoint);
                Assert.Single(discovery.GetServers());
                discovery.ServerEndpointLost("boris-pc", Boris.RecId, BorisEndpoint);
                Assert.Empty(discovery.GetServers());
                Assert.False(discovery.IsUserOnline(Boris.RecId));
            }
        }

        [Fact]
        public void EndpointWhoseHandshakeFailedIsTriedAgainByTheJobRun()
        {
            using (var container = Client.BuildContainer(Anna))
            {
                var discovery = container.Resolve<IServerDiscovery>();
                // Announced before anyone listens, so the first handshake fails.
                discovery.ServerEndpointDiscovered("boris-pc", Boris.RecId, BorisEndpoint, CancellationToken.None);
                container.Resolve<InMemoryHandshakeProtocol>().Listen(BorisEndpoint, "boris-pc", Boris);

                Thread.Sleep(500); // the failed handshake is queued after it returns; the job runs ten minutes apart
                // Each spin starts discovery's job by hand, which retries the failed handshake,
                // instead of waiting for its schedule.
                Assert.True(SpinWait.SpinUntil(() => { ((IJob)discovery).StartNewTask().Wait(); return discovery.IsUserOnline(Boris.RecId); }, 5000));
                Assert.Equal("boris-pc", Assert.Single(discovery.GetServers()).InstanceId);
            }
        }

        /// <summary>
        /// Each remote store gets its own DefaultCurrentUserProvider.
        /// </summary>
        private static InMemoryFileRepository Store() => new InMemoryFileRepository(new DefaultCurrentUserProvider());

        /// <summary>
        /// Picks the push performer among all registered performers by its id; Single throws if
        /// there is none or more than one.
        /// </summary>
        private static IOneTimeJobPerformer Performer(IContainer container)
            => container.Resolve<IEnumerable<IOneTimeJobPerformer>>().Single(x => x.RecId == PushJobPerformer.Id);

        /// <summary>File "f" with the given participants committed; its revision.</summary>
        private static string Commit(IFileRepository store, params string[] participants)
        {
            // Creates "f" and commits one entry participants/<id> per participant, holding that id
            // as UTF-8 bytes; the result is the new revision.
            store.CreateFile("f");
            using (var connection = store.Connect("f"))
            {
                foreach (var participant in participants)
                    connection.CreateEntry("participants/" + participant, new ByteArrayStreamSource(Encoding.UTF8.GetBytes(participant)));
                return connection.Commit();
            }
        }

        /// <summary>
        /// Backup list for the notifier; the array is returned as given, duplicates included.
        /// </summary>
        private class Backups : IBackupInfoProvider
        {
            private readonly string[] userIds;
            public Backups(string[] userIds) => this.userIds = userIds;
            public IEnumerable<string> GetBackupUserIds() => userIds;
        }

        /// <summary>A store whose every call times out, as one held by another process.</summary>
        private class TimingOut<T> : RealProxy
        {
            public TimingOut() : base(typeof(T)) { }
            /// <summary>
            /// Each intercepted call returns a ReturnMessage holding a TimeoutException, which the
            /// proxy throws to the caller.
            /// </summary>
            public override IMessage Invoke(IMessage msg) => new ReturnMessage(new TimeoutException(), (IMethodCallMessage)msg);
        }
    }
}
