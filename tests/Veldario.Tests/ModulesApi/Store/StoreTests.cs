/*
 * Tests for storing files and rebuilding them: committing a File writes entries and signature
 * entries into the file repository, an update notice queues a build job, and the builder reads the
 * entries back into a File, tells the update subscribers and feeds the search index. Further tests
 * check that a commit writes only changed entries, that a rebuild keeps earlier comments and picks
 * up new attachment content, that the historical builder gives earlier revisions and differences,
 * and that revision difference ends on a deep merge history. StoredFile commits the common
 * starting file and WaitFor polls a condition with a time limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Autofac;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Jobs;
using Veldario.SoltaVel.Modules.Api.Modules;
using Veldario.SoltaVel.Modules.Api.Search;
using Xunit;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Tests.ModulesApi.Store
{
    public class StoreTests
    {
        [Fact]
        public void FileIsStoredChangedInTheStoreAndRebuiltByTheRunningJobPerformer()
        {
            var calls = new List<string>();
            var told = new List<File>();
            var user = HostUsers.Anna();
            using (var c = Client.BuildContainer(user, b =>
            {
                // The first subscriber throws; the test shows the second is still told.
                b.RegisterType<HostTaskComponent>().As<IFileComponent>();
                b.RegisterInstance(new Subscriber(null)).As<IFileUpdateSubscriber>();
                b.RegisterInstance(new Subscriber(told)).As<IFileUpdateSubscriber>();
                // Records whether the rebuilt file was created or updated in the entity
                // repository.
                b.RegisterInstance(new RecordingRepository(calls)).As<IRepository<File>>();
            }))
            using (var host = new ServiceHost(c.Resolve<IEnumerable<IService>>()))
            {
                host.Start();
                var file = c.Resolve<File>();
                file.RecID = "case-1";
                file.GetComponents().Add(new Component { ComponentTypeId = "host-task", Data = new HostTask { Title = "Проверить" } });
                file.GetComponents().Add(new Component { ComponentTypeId = "host-task", Data = new HostTask { Title = "Подписать" } });
                file.CommitChanges();

                using (var connection = c.Resolve<IFileRepository>().Connect("case-1"))
                {
                    // The commit left the connection at the file's own revision.
                    Assert.Equal(file.Revision, connection.Revision);
                    var entries = connection.GetEntries().ToList();
                    Assert.Contains("_file.json", entries);
                    // Each entry outside "signature" has a counterpart under signature/.
                    Assert.All(entries.Where(x => !x.StartsWith("signature")), x => Assert.Contains(Path.Combine("signature", x), entries));
                }

                var updated = c.Resolve<IFileRepositoryFileUpdateSubscriber>();
                // The update notice queues a build; the wait ends when the second subscriber has
                // been told once.
                updated.OnFileUpdated("case-1", file.Revision);
                WaitFor(() => told.Count == 1);
                file.CommonInfo.Title = "Заявка";
                file.GetAttachments().Add(new Attachment { Name = "a.txt", Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("текст")) });
                file.CommitChanges();
                updated.OnFileUpdated("case-1", file.Revision);
                // Also waits for the job store to empty, so the second build has finished.
                WaitFor(() => told.Count == 2 && !c.Resolve<InMemoryOneTimeJobRepository>().Jobs.Any());

                var rebuilt = told[1];
                // The first build creates the entity and the second updates it.
                Assert.Equal(new[] { "Create", "Update" }, calls);
                Assert.Equal(file.Revision, rebuilt.Revision);
                Assert.Equal("Заявка", rebuilt.CommonInfo.Title);
                var attachment = rebuilt.GetAttachments().Single();
                Assert.Equal("текст", Encoding.UTF8.GetString(attachment.Bytes.GetBytes()));
                // The attachment's author comes from its signature entry, not from its data.
                Assert.Same(user, attachment.Author); // read from the attachment's signature entry
                var index = (InMemorySearchIndex<ComponentElementViewModelBase, TaskSearchDocument>)c.Resolve<IIndexDocument<ComponentElementViewModelBase, TaskSearchDocument>>();
                // One index document per task component, its words taken from the title.
                Assert.Equal(new[] { "Подписать", "Проверить" }, index.Documents.Select(x => x.Words).OrderBy(x => x));
            }
        }

        [Fact]
        public void UpdateWritesOnlyWhatChangedAndARemovedAttachmentTakesItsInfoEntry()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = StoredFile(c);
                var before = file.Revision;
                file.CommonInfo.Title = "Заявка";
                var component = file.GetComponents().Single();
                // The component data is replaced by an equal value, and no component entry appears
                // among the changes below.
                component.Data = new HostTask { Title = "Проверить" };
                file.GetAttachments().Remove(file.GetAttachments().Single());
                file.CommitChanges();

                using (var connection = c.Resolve<IFileRepository>().Connect("case-1"))
                    Assert.Equal(new[]
                        {
                            "Deleted attachmentinfo/a.txt", "Deleted attachments/a.txt", "Deleted signature/attachmentinfo/a.txt",
                            "Deleted signature/attachments/a.txt", "Updated _file.json", "Updated signature/_file.json",
                        },
                        connection.GetChanges(file.Revision, before).Where(x => x.Change != FileRepositoryEntryChange.Unmodified).Select(x => x.Change + " " + x.EntryId.Replace('\\', '/')).OrderBy(x => x, StringComparer.Ordinal));
            }
        }

        [Fact]
        public void RebuildKeepsAnUnchangedCommentAndTakesAChangeOfAnAttachmentsContentAlone()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = StoredFile(c);
                // The file builder is also a one-time job performer; its jobs are run directly
                // here, without a host.
                var builder = (IOneTimeJobPerformer)c.Resolve<IFileBuilder>();
                var rebuilt = c.Resolve<IRepository<File>>();
                file.GetComments().Add(new Comment { Body = "первый" });
                file.CommitChanges();
                builder.Perform(new BuildFileJob { FileId = "case-1" });
                file.GetComments().Add(new Comment { Body = "второй" });
                file.CommitChanges();
                builder.Perform(new BuildFileJob { FileId = "case-1" });
                // The second build still holds the first comment.
                Assert.Equal(new[] { "второй", "первый" }, rebuilt.Read("case-1").GetComments().Select(x => x.Body).OrderBy(x => x));

                file.GetAttachments().Single().Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("новый текст"));
                file.CommitChanges();
                builder.Perform(new BuildFileJob { FileId = "case-1" });
                // Only the attachment's content changed, and the rebuild reaches the new revision
                // and content.
                Assert.Equal(file.Revision, rebuilt.Read("case-1").Revision);
                Assert.Equal("новый текст", Encoding.UTF8.GetString(rebuilt.Read("case-1").GetAttachments().Single().Bytes.GetBytes()));
            }
        }

        [Fact]
        public void HistoricalFileBuilderGivesTheFileAtAnEarlierRevisionAndTheDifferences()
        {
            using (var c = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = StoredFile(c);
                var first = file.Revision;
                file.CommonInfo.Title = "Заявка";
                file.CommitChanges();

                // The builder is made per file id through the container's factory and disposed
                // after use.
                using (var history = c.Resolve<Func<string, HistoricalFileBuilder>>()("case-1"))
                {
                    var head = history.GetHistory();
                    Assert.Equal(file.Revision, head.Revision);
                    // The head's single parent is the first commit, built with its old title and
                    // attachment.
                    var earlier = history.BuildFile(head.Parents.Single());
                    Assert.Equal(first, earlier.Revision);
                    Assert.Equal("Черновик", earlier.CommonInfo.Title);
                    Assert.Equal("a.txt", earlier.GetAttachments().Single().Name);

                    // Differences from the head back to the start: one group keyed by the head
                    // file, holding the earlier revision.
                    var differences = history.BuildFileDifferences(file.Revision, null);
                    var newer = Assert.Single(differences);
                    Assert.Equal("Заявка", newer.Key.CommonInfo.Title);
                    Assert.Equal(first, Assert.Single(newer).Revision);
                    // Equal revisions give no differences.
                    Assert.Empty(history.BuildFileDifferences(file.Revision, file.Revision));
                }
            }
        }

        [Fact]
        public void RevisionDifferenceOverAHistoryOfManyMergesEnds()
        {
            // Each merge joins two edits made on the one before it: 40 merges, 2^40 paths back to r0.
            var head = new FileRepositoryHistoryRecord("r0", "anna", DateTime.Now);
            for (var i = 1; i <= 40; i++)
            {
                var before = new[] { head };
                head = new FileRepositoryHistoryRecord("m" + i, "anna", DateTime.Now)
                {
                    Parents = new[]
                    {
                        new FileRepositoryHistoryRecord("l" + i, "anna", DateTime.Now) { Parents = before },
                        new FileRepositoryHistoryRecord("r" + i, "boris", DateTime.Now) { Parents = before },
                    },
                };
            }
            // Run on a task so a traversal that follows every path fails after 10 seconds instead
            // of hanging.
            var difference = System.Threading.Tasks.Task.Run(() => head.GetRevisionDifference(null, "l1"));
            Assert.True(difference.Wait(TimeSpan.FromSeconds(10)), "timed out");
            // 119 is all 121 records (r0, 40 merges, 80 edits) less "l1" and the "r0" it reaches.
            Assert.Equal(119, difference.Result.Count);
        }

        /// <summary>A stored file with one task component and one attachment.</summary>
        private static File StoredFile(IContainer c)
        {
            var file = c.Resolve<File>();
            file.RecID = "case-1";
            file.CommonInfo.Title = "Черновик";
            file.GetComponents().Add(new Component { ComponentTypeId = "host-task", Data = new HostTask { Title = "Проверить" } });
            file.GetAttachments().Add(new Attachment { Name = "a.txt", Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("текст")) });
            file.CommitChanges();
            return file;
        }

        /// <summary>
        /// Polls every 10 ms and fails the test once 10 seconds have passed.
        /// </summary>
        internal static void WaitFor(Func<bool> done)
        {
            var until = DateTime.UtcNow.AddSeconds(10);
            while (!done())
            {
                Assert.True(DateTime.UtcNow < until, "timed out");
                Thread.Sleep(10);
            }
        }

        private class Subscriber : IFileUpdateSubscriber
        {
            private readonly List<File> told;

            public Subscriber(List<File> told)
            {
                this.told = told;
            }

            public void OnFileUpdated(File file, IEnumerable<IFileRepositoryEntryChange> changes, string revision)
            {
                // A null list makes this subscriber fail on every call.
                if (told == null) throw new InvalidOperationException("subscriber fails");
                lock (told) told.Add(file);
            }
        }

        private class RecordingRepository : IRepository<File>
        {
            private readonly List<string> calls;
            /// <summary>
            /// Holds only the last file written; Read returns it whatever id is asked for.
            /// </summary>
            private File value;

            public RecordingRepository(List<string> calls)
            {
                this.calls = calls;
            }

            public File Read(string recId) => value;

            public void Create(string recId, File file)
            {
                calls.Add("Create");
                value = file;
            }

            public void Update(string recId, File file)
            {
                calls.Add("Update");
                value = file;
            }
        }
    }
}
