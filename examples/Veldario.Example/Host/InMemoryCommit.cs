using System;
using System.Collections.Generic;

namespace Veldario.Example.Host
{
    /// <summary>One revision of a file in the in-memory store: its entries (id to bytes) and its parent.</summary>
    public class InMemoryCommit
    {
        public InMemoryCommit(string id, InMemoryCommit parent, string author, DateTime timestamp, IDictionary<string, byte[]> entries)
        {
            Id = id;
            Parent = parent;
            Author = author;
            Timestamp = timestamp;
            Entries = new Dictionary<string, byte[]>(entries);
        }

        public string Id { get; }
        public InMemoryCommit Parent { get; }
        public string Author { get; }
        public DateTime Timestamp { get; }
        public IReadOnlyDictionary<string, byte[]> Entries { get; }
    }
}
