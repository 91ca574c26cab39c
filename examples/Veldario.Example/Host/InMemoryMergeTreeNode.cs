using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Veldario.SoltaVel.Modules.Api.Merge;

namespace Veldario.Example.Host
{
    /// <summary>
    /// In-memory version of the caller's three-way merge tree, built from three revisions of a file in the in-memory
    /// store (origin, branch = local, remote) as the store hands it to the merge: one node per path, a side missing
    /// from a revision is NullMergeTreeObject. Each node's SignatureFolder is the node at the same path under
    /// "signature". Entries writes a merged result tree back as the entries of a revision.
    /// </summary>
    public class InMemoryMergeTreeNode : IMergeTreeNode
    {
        private const string Signature = "signature";
        private static readonly char[] Separators = { '/', '\\' };
        private readonly SortedDictionary<string, InMemoryMergeTreeNode> children = new SortedDictionary<string, InMemoryMergeTreeNode>(System.StringComparer.Ordinal);
        private readonly InMemoryMergeTreeNode parent;
        private readonly IMergeTreeObject[] sides = new IMergeTreeObject[3];

        private InMemoryMergeTreeNode(string name, InMemoryMergeTreeNode parent)
        {
            Name = name;
            this.parent = parent;
            Root = parent?.Root ?? this;
        }

        public string Name { get; }
        public IMergeTreeObject Origin => sides[0];
        public IMergeTreeObject Branch => sides[1];
        public IMergeTreeObject Remote => sides[2];
        public IEnumerable<IMergeTreeNode> ChildNodes => children.Values;
        public IMergeTreeNode Root { get; }
        public IMergeTreeNode MainSignatureFolder => Child((InMemoryMergeTreeNode)Root, Signature);

        public IMergeTreeNode SignatureFolder
        {
            get
            {
                if (parent == null) return MainSignatureFolder;
                if (parent.parent == null && Name == Signature) return this;
                return Child((InMemoryMergeTreeNode)parent.SignatureFolder, Name);
            }
        }

        /// <summary>The merge tree of three revisions of a file in the store.</summary>
        public static InMemoryMergeTreeNode Build(InMemoryFileRepository repository, string fileId, string origin, string branch, string remote)
            => Build(fileId, repository.Find(fileId, origin), repository.Find(fileId, branch), repository.Find(fileId, remote));

        /// <summary>The merge tree of three commits (origin, branch, remote) of a file.</summary>
        public static InMemoryMergeTreeNode Build(string fileId, params InMemoryCommit[] commits)
        {
            var root = new InMemoryMergeTreeNode(fileId, null);
            var entries = commits.Select(x => x.Entries.ToDictionary(e => Normalize(e.Key), e => e.Value)).ToArray();
            foreach (var path in entries.SelectMany(x => x.Keys).Distinct())
            {
                var node = root;
                foreach (var part in path.Split('/'))
                {
                    if (!node.children.TryGetValue(part, out var child)) node.children.Add(part, child = new InMemoryMergeTreeNode(part, node));
                    node = child;
                }
            }
            for (var i = 0; i < 3; i++) root.Fill(i, entries[i], commits[i].Author, "");
            return root;
        }

        internal static string Normalize(string entryId) => string.Join("/", entryId.Split(Separators));

        /// <summary>The entries (path to bytes) that a merged result tree stands for; folders without files leave none.</summary>
        public static IDictionary<string, byte[]> Entries(IMergeResultTreeNode result)
        {
            var entries = new Dictionary<string, byte[]>();
            foreach (var child in result.ChildNodes) Collect(child, child.Name, entries);
            return entries;
        }

        private static void Collect(IMergeResultTreeNode node, string path, IDictionary<string, byte[]> entries)
        {
            if (!node.Branch.IsDirectory)
                using (var stream = node.Branch.GetStream())
                using (var copy = new MemoryStream())
                {
                    stream.CopyTo(copy);
                    entries.Add(path, copy.ToArray());
                }
            foreach (var child in node.ChildNodes) Collect(child, Path.Combine(path, child.Name), entries);
        }

        private static IMergeTreeNode Child(InMemoryMergeTreeNode node, string name)
            => node != null && node.children.TryGetValue(name, out var child) ? child : null;

        private IMergeTreeObject Fill(int side, IDictionary<string, byte[]> entries, string author, string path)
        {
            IMergeTreeObject result = NullMergeTreeObject.Instance;
            var ids = children.Values.Select(x => x.Name + "=" + x.Fill(side, entries, author, path.Length == 0 ? x.Name : path + "/" + x.Name).Id).ToArray();
            if (entries.TryGetValue(path, out var bytes))
                result = new InMemoryMergeTreeObject(InMemoryFileRepository.VersionIdOf(bytes), Name, author, bytes);
            else if (children.Values.Any(x => x.sides[side] != NullMergeTreeObject.Instance))
                result = new InMemoryMergeTreeObject(InMemoryFileRepository.VersionIdOf(Encoding.UTF8.GetBytes(string.Join(";", ids))), Name, author, null);
            return sides[side] = result;
        }

        /// <summary>The name and the three sides' ids (shortened), as DisplayVisitor writes a node.</summary>
        public override string ToString()
            => Name + " " + string.Join(" | ", sides.Select(x => x.Id.Length == 0 ? "-" : x.Id.Substring(0, 7)));
    }
}
