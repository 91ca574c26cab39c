/*
 * Tests three-way merging of stored file versions, where origin, branch and remote commits are
 * combined into a merge tree. The tests cover conflict detection, node kinds, the SimpleMerger,
 * and DefaultFileBuilder used as the conflict resolver for common info, items, attachments and
 * signatures. Commits come either from ModulesApiMergeScenario saving three versions in the
 * in-memory repository, or from compact "path=content;..." strings. Results are flattened into
 * path-to-bytes maps and compared entry by entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Newtonsoft.Json;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Merge;
using Xunit;

namespace Veldario.Tests.ModulesApi.Merge
{
    public class TreeMergeTests
    {
        private static string Text(byte[] bytes) => Encoding.UTF8.GetString(bytes);

        /// <summary>
        /// Each signature sits at the same relative path under the "signature" folder.
        /// </summary>
        private static string Sig(string path) => Path.Combine("signature", path);

        /// <summary>A commit of the in-memory store from "path=content" entries ('/' separates folders).</summary>
        private static InMemoryCommit Commit(string author, string entries)
            => new InMemoryCommit(Guid.NewGuid().ToString("N"), null, author, DateTime.UtcNow,
                entries.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Select(x => x.Split(new[] { '=' }, 2))
                    .ToDictionary(x => Path.Combine(x[0].Split('/')), x => Encoding.UTF8.GetBytes(x[1])));

        /// <summary>
        /// Single throws when the child is missing or appears more than once.
        /// </summary>
        private static IMergeTreeNode Child(IMergeTreeNode node, string name) => node.ChildNodes.Single(x => x.Name == name);

        [Fact]
        public void SignedTreeOfThreeSavedVersionsMergesCommonInfoFieldsItemsAndAttachmentCopies()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                // The revisions are passed to Build as origin, branch and remote, in that order.
                var revisions = ModulesApiMergeScenario.SaveThreeVersions(container, "merge-1");
                var repository = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var signing = container.Resolve<ISignCryptography>();
                var builder = (DefaultFileBuilder)container.Resolve<IMergeConflictResolver>();

                var merged = InMemoryMergeTreeNode.Entries(builder.ResolveConflicts(InMemoryMergeTreeNode.Build(repository, "merge-1", revisions[0], revisions[1], revisions[2])));

                var info = new FileCommonInfo();
                info.PopulateViaConverter(Text(merged["_file.json"]), new JsonSerializerSettings());
                Assert.Equal("Заявка на ремонт", info.Title);
                Assert.Equal(new DateTime(2027, 1, 15), info.DueDateTime);
                var comment = merged.Keys.Single(x => x.StartsWith("Comment"));
                Assert.Equal("Проверить смету", JsonConvert.DeserializeObject<Comment>(Text(merged[comment])).Body);
                var component = new Component();
                component.PopulateViaConverter(Text(merged[merged.Keys.Single(x => x.StartsWith("Component"))]), new JsonSerializerSettings());
                Assert.Equal("согласовано", ((Note)component.Data).Text);
                // Copy names are derived from the author of the branch and remote revisions
                // respectively.
                var anna = AttachmentsFolder.AttachmentRename("смета.txt", repository.GetHistory("merge-1", revisions[1]).Author);
                var boris = AttachmentsFolder.AttachmentRename("смета.txt", repository.GetHistory("merge-1", revisions[2]).Author);
                // The original name keeps the origin content, 1000. The branch and remote copies
                // hold 1200 and 1500.
                Assert.Equal(new[] { "1000", "1200", "1500" }, new[] { "смета.txt", anna, boris }.Select(x => Text(merged[Path.Combine("attachments", x)])));
                Assert.Contains(merged.Keys, x => x.StartsWith("attachmentinfo") && x.EndsWith(boris));
                Assert.Equal("Борис Иванов", JsonConvert.DeserializeObject<Participant>(Text(merged.Single(x => x.Key.StartsWith("participants")).Value)).User.UserName);

                // Each entry has its signature beside it and nothing else is under signature: merged content is signed
                // by the merging user, a side taken keeps that side's signature.
                var content = merged.Keys.Where(x => !x.StartsWith("signature")).ToArray();
                // The signature keys must be exactly the content keys moved under "signature",
                // with nothing extra.
                Assert.Equal(content.Select(Sig).OrderBy(x => x), merged.Keys.Except(content).OrderBy(x => x));
                // Merged content is re-signed with the container user's signing.
                Assert.Equal(signing.Sign(new ByteArrayStreamSource(merged["_file.json"])), merged[Sig("_file.json")]);
                Assert.Equal(signing.Sign(new ByteArrayStreamSource(merged[comment])), merged[Sig(comment)]);
                // The remote attachment copy keeps the signature of the remote author.
                Assert.Equal("Борис Иванов", signing.GetUserFromSignature(merged[Sig(Path.Combine("attachments", boris))]).UserName);
            }
        }

        [Fact]
        public void FileConflictsOfThreeSavedVersionsTakeRemoteCommonInfoMergeItemsByFolderAndCopyAttachments()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var revisions = ModulesApiMergeScenario.SaveThreeVersions(container, "merge-1");
                var repository = (InMemoryFileRepository)container.Resolve<IFileRepository>();
                var merged = new Dictionary<string, byte[]>();
                // Merge writes the entries that do not conflict into merged and returns the
                // conflicting ones for the resolver.
                var conflicts = InMemoryMergeConflict.Merge(repository, "merge-1", revisions[0], revisions[1], revisions[2], merged);

                container.Resolve<IMergeConflictResolver>().ResolveConflicts(conflicts);

                // _file.json is taken byte for byte from the remote revision.
                using (var remote = repository.Connect("merge-1", revisions[2]))
                    Assert.Equal(remote.GetEntryContent("_file.json").GetBytes(), merged["_file.json"]);
                var comment = conflicts.Single(x => x.FullName.StartsWith("Comment")).FullName;
                Assert.Equal("Проверить смету", JsonConvert.DeserializeObject<Comment>(Text(merged[comment])).Body);
                // The attachment conflict leaves (local) and (remote) copies, and the original
                // name is removed.
                Assert.Equal(new[] { "1200", "1500" }, new[] { "смета(local).txt", "смета(remote).txt" }.Select(x => Text(merged[Path.Combine("attachments", x)])));
                Assert.False(merged.ContainsKey(Path.Combine("attachments", "смета.txt")));
            }
        }

        /// <summary>
        /// A missing side counts as a distinct value, as in the case with an empty origin. In the
        /// last case, directory a differs on all three sides as a whole.
        /// </summary>
        [Theory]
        [InlineData("a=1", "a=1", "a=2", false)]
        [InlineData("a=1", "a=2", "a=1", false)]
        [InlineData("a=1", "a=2", "a=2", false)]
        [InlineData("a=1", "a=2", "a=3", true)]
        [InlineData("", "a=2", "a=3", true)]
        [InlineData("a/x=1", "a/x=2", "a/x=1;a/y=1", true)]
        public void NodeIsInConflictOnlyWhenAllThreeSidesDiffer(string origin, string branch, string remote, bool conflict)
        {
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", origin), Commit("b", branch), Commit("r", remote));

            Assert.Equal(conflict, Child(tree, "a").IsInConflict());
        }

        /// <summary>
        /// The kind is File when all present sides are files, Directory when they are all folders,
        /// and Mixed when a file and a folder meet.
        /// </summary>
        [Theory]
        [InlineData("a=1", "a=2", "", MergeHelper.NodeDirectoryStatus.File)]
        [InlineData("a/x=1", "", "a/x=2", MergeHelper.NodeDirectoryStatus.Directory)]
        [InlineData("a=1", "a/x=1", "a=1", MergeHelper.NodeDirectoryStatus.Mixed)]
        public void NodeIsDirectoryFileOrMixedByItsPresentSides(string origin, string branch, string remote, MergeHelper.NodeDirectoryStatus status)
        {
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", origin), Commit("b", branch), Commit("r", remote));

            Assert.Equal(status, Child(tree, "a").IsNodeDirectory());
        }

        /// <summary>
        /// The expected results follow this rule: branch wins when it changed, otherwise remote
        /// wins, including remote deletion. Branch wins when both changed. A whole changed subtree
        /// is copied.
        /// </summary>
        [Theory]
        [InlineData("a=1", "a=2", "a=1", "a=2")]
        [InlineData("a=1", "a=1", "a=3", "a=3")]
        [InlineData("a=1", "a=2", "a=3", "a=2")]
        [InlineData("a=1", "a=1", "", "")]
        [InlineData("", "a=2", "", "a=2")]
        [InlineData("a/x=1", "a/x=1;a/y=2", "a/x=1", "a/x=1;a/y=2")]
        public void SimpleMergerTakesTheBranchWhenItChangedElseTheRemoteWithItsSubtree(string origin, string branch, string remote, string expected)
        {
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", origin), Commit("b", branch), Commit("r", remote));
            // The result node starts from the branch root, and the merger writes its outcome
            // beneath it.
            var parent = new MergeResultTreeNode(tree.Branch, null);

            SimpleMerger.Instance.ResolveConflict(Child(tree, "a"), parent);

            Assert.Equal(expected, string.Join(";", InMemoryMergeTreeNode.Entries(parent).OrderBy(x => x.Key).Select(x => x.Key.Replace('\\', '/') + "=" + Text(x.Value))));
        }

        /// <summary>
        /// A copy is named name(author) before the extension. A same-author clash gets _2, '/' and
        /// ':' become '_', and with no extension the suffix is appended.
        /// </summary>
        [Theory]
        [InlineData("a.pdf", "Ivan", "Petr", "a(Ivan).pdf", "a(Petr).pdf")]
        [InlineData("a.pdf", "Ivan", "Ivan", "a(Ivan).pdf", "a(Ivan_2).pdf")]
        [InlineData("readme", "i/van", "p:etr", "readme(i_van)", "readme(p_etr)")]
        public void AttachmentChangedOnBothSidesIsKeptAsCopiesNamedAfterEachSidesAuthor(string name, string branchAuthor, string remoteAuthor, string branchCopy, string remoteCopy)
        {
            // Each version has content, signature "s"+content, info {} and info signature "i".
            string Version(string content) => $"attachments/{name}={content};signature/attachments/{name}=s{content};attachmentinfo/{name}={{}};signature/attachmentinfo/{name}=i";
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", Version("1")), Commit(branchAuthor, Version("2")), Commit(remoteAuthor, Version("3")));
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var builder = (DefaultFileBuilder)container.Resolve<IMergeConflictResolver>();

                var merged = InMemoryMergeTreeNode.Entries(builder.ResolveConflicts(tree));

                var copies = new[] { name, branchCopy, remoteCopy };
                Assert.Equal(copies.Select(x => Path.Combine("attachments", x)).OrderBy(x => x), merged.Keys.Where(x => x.StartsWith("attachments")).OrderBy(x => x));
                Assert.Equal(copies.Select(x => Path.Combine("attachmentinfo", x)).OrderBy(x => x), merged.Keys.Where(x => x.StartsWith("attachmentinfo")).OrderBy(x => x));
                // The original keeps origin content and signature, and each copy keeps its own
                // side's content and signature.
                Assert.Equal(new[] { "1", "2", "3", "s1", "s2", "s3" },
                    copies.Select(x => Path.Combine("attachments", x)).Concat(copies.Select(x => Sig(Path.Combine("attachments", x)))).Select(x => Text(merged[x])));
            }
        }

        [Fact]
        public void AttachmentsChangedOnOneSideAreTakenWithTheirInfoAndSignaturesBesideOtherChanges()
        {
            // The branch adds a comment, and the remote adds attachment b with its info and
            // signatures.
            const string origin = "attachments/a=1;attachmentinfo/a={};signature/attachments/a=s1;signature/attachmentinfo/a=i1";
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", origin), Commit("b", origin + ";Comment/c=x;signature/Comment/c=sx"),
                Commit("r", origin + ";attachments/b=2;attachmentinfo/b={};signature/attachments/b=s2;signature/attachmentinfo/b=i2"));
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var merged = InMemoryMergeTreeNode.Entries(((DefaultFileBuilder)container.Resolve<IMergeConflictResolver>()).ResolveConflicts(tree));

                // The result is the union of both sides' additions, each with its own signatures,
                // sorted ordinally.
                Assert.Equal("Comment/c=x;attachmentinfo/a={};attachmentinfo/b={};attachments/a=1;attachments/b=2;signature/Comment/c=sx;signature/attachmentinfo/a=i1;" +
                    "signature/attachmentinfo/b=i2;signature/attachments/a=s1;signature/attachments/b=s2",
                    string.Join(";", merged.OrderBy(x => x.Key, StringComparer.Ordinal).Select(x => x.Key + "=" + Text(x.Value))));
            }
        }

        [Fact]
        public void AttachmentDeletedOnOneSideStaysDeletedWithItsInfoWhileTheOtherSideEditedAnotherInfo()
        {
            // The branch deletes all four entries of a, while the remote edits b's info.
            const string b = "attachments/b=2;signature/attachments/b=s2;signature/attachmentinfo/b=i2;";
            const string a = "attachments/a=1;attachmentinfo/a={};signature/attachments/a=s1;signature/attachmentinfo/a=i1;";
            var tree = InMemoryMergeTreeNode.Build("f", Commit("o", a + b + "attachmentinfo/b={}"), Commit("b", b + "attachmentinfo/b={}"),
                Commit("r", a + b + "attachmentinfo/b={\"Name\":\"b\"}"));
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var merged = InMemoryMergeTreeNode.Entries(((DefaultFileBuilder)container.Resolve<IMergeConflictResolver>()).ResolveConflicts(tree));

                // Attachment a is gone with its info and signatures, and b remains.
                Assert.Equal("attachmentinfo/b;attachments/b;signature/attachmentinfo/b;signature/attachments/b",
                    string.Join(";", merged.Keys.Select(x => x.Replace('\\', '/')).OrderBy(x => x, StringComparer.Ordinal)));
                // b's info is the remote's edited version.
                Assert.Equal("b", JsonConvert.DeserializeObject<Attachment>(Text(merged[Path.Combine("attachmentinfo", "b")])).Name);
            }
        }

        /// <summary>
        /// Attachments and other folders get (local) and (remote) copies, and Comment does too when
        /// its content is not usable JSON. _file.json takes the remote even in a subfolder. A
        /// deleted local side with a JSON comment merges to the remote body.
        /// </summary>
        [Theory]
        [InlineData("attachments/a.txt", "1", "2", "3", "attachments/a(local).txt=2;attachments/a(remote).txt=3")]
        [InlineData("docs/readme", "1", "2", "3", "docs/readme(local)=2;docs/readme(remote)=3")]
        [InlineData("Comment/c", "1", "{}", "{}x", "Comment/c(local)={};Comment/c(remote)={}x")]
        [InlineData("docs/_file.json", "1", "2", "3", "docs/_file.json=3")]
        [InlineData("Comment/c", "{\"Body\":\"o\"}", null, "{\"Body\":\"r\"}", "Comment/c=\"Body\":\"r\"")]
        public void FileConflictTakesRemoteForFileJsonMergesByFolderOrMakesLocalAndRemoteCopies(string path, string origin, string local, string remote, string expected)
        {
            // A null content means the entry is absent from that commit.
            string Side(string content) => content == null ? "" : path + "=" + content;
            var merged = new Dictionary<string, byte[]>();
            var conflicts = InMemoryMergeConflict.Merge(merged, Commit("o", Side(origin)), Commit("b", Side(local)), Commit("r", Side(remote)));
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                container.Resolve<IMergeConflictResolver>().ResolveConflicts(conflicts);

                var entries = expected.Split(';').Select(x => x.Split(new[] { '=' }, 2)).ToArray();
                // The merged key set must match the expected entries exactly. Contents are checked
                // by substring only.
                Assert.Equal(entries.Select(x => Path.Combine(x[0].Split('/'))).OrderBy(x => x), merged.Keys.OrderBy(x => x));
                foreach (var entry in entries)
                    Assert.Contains(entry[1], Text(merged[Path.Combine(entry[0].Split('/'))]));
            }
        }
    }
}
