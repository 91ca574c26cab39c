/*
 * Starts the client for HostUsers.Anna() with two in-memory repositories as remotes, one for the
 * server and one for the second user's instance. The discovery service learns the second user's
 * endpoint, which a handshake protocol listens on. A file with both users as participants is
 * saved, change notifications are sent, and a PushJob to the user is queued once earlier pushes
 * are done and the user is online. The output compares revisions across the three stores and lists
 * notified users and discovered servers.
 */
using System;
using System.Linq;
using System.Threading;
using Autofac;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Jobs;

namespace Veldario.Example
{
    /// <summary>
    /// 004 sharing: Anna's changed case file is pushed to the server it belongs to and its participants are told; Boris,
    /// found online, gets it pushed to his own instance.
    /// </summary>
    public static class ModulesApiSharingScenario
    {
        public static void Run()
        {
            var anna = HostUsers.Anna();
            var boris = HostUsers.Boris();
            // The server repository has a current-user provider with no user set, while the second
            // user's repository runs as that user.
            var server = new InMemoryFileRepository(new DefaultCurrentUserProvider());
            var borisStore = new InMemoryFileRepository(new DefaultCurrentUserProvider { DefaultCurrentUser = boris });
            var borisEndpoint = new Uri("memory://boris-pc/");
            using (var client = Client.Start(anna))
            {
                var container = client.Container;
                var store = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                // The server is registered under InMemoryFileRepository.Origin, and the second
                // user's repository under "boris".
                store.AddRemote(InMemoryFileRepository.Origin, "server", server);
                store.AddRemote("boris", "boris-pc", borisStore);
                // The handshake listener is set up before discovery reports the endpoint, so the
                // endpoint can answer when it is contacted.
                container.Resolve<InMemoryHandshakeProtocol>().Listen(borisEndpoint, "boris-pc", boris);
                var discovery = container.Resolve<IServerDiscovery>();
                discovery.ServerEndpointDiscovered("boris-pc", boris.RecId, borisEndpoint, CancellationToken.None);

                var file = container.Resolve<File>();
                file.RecID = Guid.NewGuid().ToString("N");
                file.Folders.Get<Participant>().Add(new Participant(anna));
                file.Folders.Get<Participant>().Add(new Participant(boris));
                file.CommitChanges();
                container.Resolve<IFileChangeNotifier>().SendFileChangedNotifications(store, file.RecID);
                var jobs = container.Resolve<InMemoryOneTimeJobRepository>();
                // Waits up to 10 seconds until no PushJob remains and the user is online;
                // SpinUntil's false result on timeout is ignored, so a late push shows up only as
                // false in the output.
                SpinWait.SpinUntil(() => !jobs.Jobs.OfType<PushJob>().Any() && discovery.IsUserOnline(boris.RecId), 10000);
                // The PushJob targets the file's current version for this user alone.
                jobs.Add(PushJob.ToUser(file.RecID, store.GetFileVersion(file.RecID), boris.RecId));
                SpinWait.SpinUntil(() => !jobs.Jobs.OfType<PushJob>().Any(), 10000);

                var version = store.GetFileVersion(file.RecID);
                // Each store counts only if it has the file and its version equals the local one.
                Console.WriteLine("004 shared:   revision " + version + " on the server " + (server.ExistFile(file.RecID) && server.GetFileVersion(file.RecID) == version)
                    + ", on Boris's instance " + (borisStore.ExistFile(file.RecID) && borisStore.GetFileVersion(file.RecID) == version));
                // A message with no resolved Destination is listed by its DestinationId.
                Console.WriteLine("004 notified: " + string.Join(", ", container.Resolve<InMemoryMessagingService>().Sent.Select(x => x.Destination?.UserName ?? x.DestinationId)));
                Console.WriteLine("004 online:   " + string.Join(", ", discovery.GetServers().Select(x => x.InstanceId + " " + x.Endpoints.Single().Uri)));
            }
        }
    }
}
