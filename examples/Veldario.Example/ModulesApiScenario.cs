/*
 * Starts the client for HostUsers.Anna(), resolves a new case file from its container and prints
 * its folders and its single log record. It then saves the file under a fresh id and checks that
 * changing the title afterwards marks the common info as changed.
 */
using System;
using System.Linq;
using Autofac;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.Example.Host;

namespace Veldario.Example
{
    /// <summary>004: the client started; a new case file built by the container, its common info tracked.</summary>
    public static class ModulesApiScenario
    {
        public static void Run()
        {
            var user = HostUsers.Anna();
            using (var client = Client.Start(user))
            {
                Console.WriteLine("004 started:  job performer running " + client.Container.Resolve<DefaultOneTimeJobPerformer>().IsRunning);
                var file = client.Container.Resolve<File>();
                Console.WriteLine("004 folders:  " + string.Join(", ", file.Folders.Select(x => x.FolderName)));
                // Single() throws unless the newly resolved file has exactly one log record.
                var record = file.GetLogs().Single();
                Console.WriteLine("004 log:      " + record.Author.UserName + ", " + string.Join(", ", record.Modifications.SelectMany(x => x.Modifications).Select(x => x.TypeId)));
                // The "N" format gives 32 hex digits with no hyphens, and the id must be set
                // before CommitChanges saves the file.
                file.RecID = Guid.NewGuid().ToString("N");
                file.CommitChanges();
                Console.WriteLine("004 saved:    revision " + file.Revision + ", identificator " + file.CommonInfo.Identificator);
                // The title is changed after the commit, so CommonInfoChanged shows a change made
                // since the save.
                file.CommonInfo.Title = "Заявка";
                Console.WriteLine("004 title:    common info changed " + file.CommonInfoChanged);
            }
        }
    }
}
