/*
 * Saves one case file three times (an origin, then a remote revision and a local revision each
 * connected at the origin) and merges the three revisions in two ways through DefaultFileBuilder.
 * The first way builds a merge tree, prints it with DisplayVisitor, resolves it into a dictionary
 * of entries and reports each merged entry with its signer. The second way lists file conflicts,
 * resolves them and shows which file entries they write. SaveThreeVersions must run first, because
 * both merges take its revision ids in the order origin, local, remote.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Newtonsoft.Json;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Merge;
using File = Veldario.SoltaVel.Modules.Api.Entities.File;

namespace Veldario.Example
{
    /// <summary>
    /// 004, job 8: a case file saved once (origin), then changed and saved by Anna (local) and, from the origin, by
    /// Boris (remote); DefaultFileBuilder merges the three revisions as a signed merge tree and as file conflicts.
    /// </summary>
    public static class ModulesApiMergeScenario
    {
        /// <summary>
        /// Everything runs inside one container, so the repository holding all three revisions and
        /// the builder that merges them are shared by both merges.
        /// </summary>
        public static void Run()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                // revisions is { origin, local, remote }, and Build and Merge below take the three
                // ids in that same order.
                var revisions = SaveThreeVersions(container, "merge-1");
                // The casts to InMemoryFileRepository and DefaultFileBuilder throw
                // InvalidCastException if the container registers other implementations for these
                // interfaces.
                var repository = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var builder = (DefaultFileBuilder)container.Resolve<IMergeConflictResolver>();
                var signing = container.Resolve<ISignCryptography>();
                var tree = InMemoryMergeTreeNode.Build(repository, "merge-1", revisions[0], revisions[1], revisions[2]);
                // The listener is attached only for the visit, so Trace output written while the
                // tree is displayed reaches the console and later tracing does not.
                var listener = new ConsoleTraceListener();
                Trace.Listeners.Add(listener);
                Console.WriteLine("004 merge tree (origin | local | remote):");
                new DisplayVisitor().Visit(tree);
                Trace.Listeners.Remove(listener);

                // Entries turns the resolved tree into a dictionary keyed by entry path, such as
                // "_file.json" for the common info read on the next line.
                var merged = InMemoryMergeTreeNode.Entries(builder.ResolveConflicts(tree));
                var info = Populate(new FileCommonInfo(), merged["_file.json"]);
                Console.WriteLine("004 merged common info: title '{0}', due {1:yyyy-MM-dd}", info.Title, info.DueDateTime);
                // Signature entries are skipped here and only looked up per entry, and ordinal
                // ordering keeps the printed order independent of culture.
                foreach (var entry in merged.Where(x => !x.Key.StartsWith("signature")).OrderBy(x => x.Key, StringComparer.Ordinal))
                {
                    // Each entry's signature is stored under the "signature" folder joined with
                    // the entry key by the platform path separator; if none is found, signature
                    // stays null and "nobody" is printed.
                    merged.TryGetValue(Path.Combine("signature", entry.Key), out var signature);
                    // The body is chosen by key prefix: Comment entries are JSON comments,
                    // Component entries are populated and their Data cast to Note (which throws
                    // for another data type), attachments are raw UTF-8 text, and any other key
                    // prints no body.
                    var body = entry.Key.StartsWith("Comment") ? JsonConvert.DeserializeObject<Comment>(Encoding.UTF8.GetString(entry.Value)).Body
                        : entry.Key.StartsWith("Component") ? ((Note)Populate(new Component(), entry.Value).Data).Text
                        : entry.Key.StartsWith("attachments") ? Encoding.UTF8.GetString(entry.Value) : null;
                    Console.WriteLine("004 merged:   {0}{1}, signed by {2}", Short(entry.Key),
                        body == null ? "" : " = " + body, signature == null ? "nobody" : signing.GetUserFromSignature(signature).UserName);
                }

                // files receives the file entries written while the conflicts are resolved on the
                // following lines.
                var files = new Dictionary<string, byte[]>();
                var conflicts = InMemoryMergeConflict.Merge(repository, "merge-1", revisions[0], revisions[1], revisions[2], files);
                builder.ResolveConflicts(conflicts);
                // Conflicts whose full name starts with "signature" are counted separately out of
                // the total.
                Console.WriteLine("004 file conflicts: {0} ({1} under signature)", conflicts.Count, conflicts.Count(x => x.FullName.StartsWith("signature")));
                // LogRecord and signature keys are left out so that only the case file's own
                // entries are listed.
                Console.WriteLine("004 after them:     " + string.Join(", ", files.Keys.Where(x => !x.StartsWith("LogRecord") && !x.StartsWith("signature")).OrderBy(x => x, StringComparer.Ordinal).Select(Short)));
            }
        }

        /// <summary>
        /// Keys over 40 characters are cut to their first 40 plus "...", so a 45-character key
        /// prints as 43 characters.
        /// </summary>
        private static string Short(string key) => key.Length > 40 ? key.Substring(0, 40) + "..." : key;

        /// <summary>
        /// Fills an existing instance from UTF-8 JSON and returns that same instance, so it can be
        /// used inline as in Populate(new FileCommonInfo(), ...).
        /// </summary>
        private static T Populate<T>(T value, byte[] json)
        {
            value.PopulateViaConverter(Encoding.UTF8.GetString(json), new JsonSerializerSettings());
            return value;
        }

        /// <summary>
        /// Saves a case file (origin), then from it Boris's version (remote: due date, comment, component, attachment,
        /// himself as a participant) and Anna's (local: no due date, title, comment, component, attachment); gives the three revisions.
        /// </summary>
        public static string[] SaveThreeVersions(IContainer container, string fileId)
        {
            // The cast to DefaultCurrentUserProvider allows DefaultCurrentUser to be switched, so
            // the two later saves are made as different users.
            var users = (DefaultCurrentUserProvider)container.Resolve<ICurrentUserProvider>();
            var repository = container.Resolve<IFileRepository>();
            var builder = container.Resolve<IFileBuilder>();
            var file = container.Resolve<File>();
            // The origin is given a title, one comment, one attachment and one note component, and
            // all later edits change these same objects.
            file.RecID = fileId;
            file.CommonInfo.Title = "Заявка";
            var comment = new Comment { Body = "Проверить" };
            file.Folders.Get<Comment>().Add(comment);
            var attachment = new Attachment { Name = "смета.txt", Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("1000")) };
            file.Folders.Get<Attachment>().Add(attachment);
            var component = new Component { ComponentTypeId = "note", Data = new Note { Text = "черновик" } };
            file.Folders.Get<Component>().Add(component);
            file.CommitChanges();
            var origin = file.Revision;

            // The remote edits are made on the same File instance after it is committed; only the
            // saved revisions keep them apart.
            users.DefaultCurrentUser = HostUsers.Boris();
            file.CommonInfo.DueDateTime = new DateTime(2027, 1, 15);
            Change(comment, "Проверить срочно", attachment, "1500");
            component.Data = new Note { Text = "отклонено" };
            file.Folders.Get<Participant>().Add(new Participant(users.DefaultCurrentUser));
            string remote;
            // Both later saves connect at origin, so the remote and the local revision each take
            // the origin as their base instead of one another.
            using (var connection = repository.Connect(fileId, origin))
                builder.UpdateRepositoryByFile(repository, file, connection);
            // file.Revision is read right after the update, before the local edits replace it.
            remote = file.Revision;

            // The local edits go onto the same object, so whatever they do not overwrite, such as
            // the participant added for the remote user, is still in the local save.
            users.DefaultCurrentUser = HostUsers.Anna();
            file.CommonInfo.DueDateTime = null;
            file.CommonInfo.Title = "Заявка на ремонт";
            Change(comment, "Проверить смету", attachment, "1200");
            component.Data = new Note { Text = "согласовано" };
            using (var connection = repository.Connect(fileId, origin))
                builder.UpdateRepositoryByFile(repository, file, connection);
            // The local revision is file.Revision after the second save; it goes in the middle to
            // match the origin, local, remote order.
            return new[] { origin, file.Revision, remote };
        }

        /// <summary>
        /// Sets a comment body and replaces the attachment content with a new byte source, so both
        /// revisions change the same two items with different values.
        /// </summary>
        private static void Change(Comment comment, string body, Attachment attachment, string text)
        {
            comment.Body = body;
            comment.Invalidate();
            attachment.Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes(text));
        }
    }
}
