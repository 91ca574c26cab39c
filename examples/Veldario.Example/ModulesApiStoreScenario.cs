using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Modules;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Example
{
    /// <summary>
    /// 004 store: the case file is stored with its signatures, changed in the store and rebuilt by the running job
    /// performer after the store tells its subscribers; the earlier revision is read back from the history.
    /// </summary>
    public static class ModulesApiStoreScenario
    {
        public static void Run()
        {
            using (var client = Client.Start(HostUsers.Anna()))
            {
                var c = client.Container;
                var file = c.Resolve<File>();
                file.RecID = Guid.NewGuid().ToString("N");
                file.CommonInfo.Title = "Черновик";
                file.CommitChanges();
                using (var connection = c.Resolve<IFileRepository>().Connect(file.RecID))
                    Console.WriteLine("004 stored:   " + string.Join(", ", connection.GetEntries().OrderBy(x => x, StringComparer.Ordinal)));
                Rebuild(c, file);

                file.CommonInfo.Title = "Заявка";
                file.GetAttachments().Add(new Attachment { Name = "заявление.txt", Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("Прошу принять")) });
                file.CommitChanges();
                var rebuilt = Rebuild(c, file);
                Console.WriteLine("004 rebuilt:  \"" + rebuilt.CommonInfo.Title + "\", " + string.Join(", ", rebuilt.GetAttachments().Select(x => x.Name + " \"" + Encoding.UTF8.GetString(x.Bytes.GetBytes()) + "\"")));

                using (var history = c.Resolve<Func<string, HistoricalFileBuilder>>()(file.RecID))
                    Console.WriteLine("004 history:  earlier revision \"" + history.BuildFile(history.GetHistory().Parents.Single()).CommonInfo.Title + "\"");
            }
        }

        /// <summary>The store tells its subscribers of the new revision; the job performer rebuilds the file in the database.</summary>
        private static File Rebuild(IContainer c, File file)
        {
            c.Resolve<IFileRepositoryFileUpdateSubscriber>().OnFileUpdated(file.RecID, file.Revision);
            var files = c.Resolve<IRepository<File>>();
            var watch = Stopwatch.StartNew();
            while (files.Read(file.RecID)?.Revision != file.Revision)
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(10)) throw new TimeoutException("The file was not rebuilt");
                Thread.Sleep(10);
            }
            Console.WriteLine("004 rebuild:  revision " + file.Revision + " in " + watch.ElapsedMilliseconds + " ms");
            return files.Read(file.RecID);
        }
    }
}
