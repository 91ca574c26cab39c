/*
 * Holds one log entry for a file: its author, its creation time and a list of modification groups,
 * each keyed by a full record id. The indexer either finds a group or creates, titles and stores a
 * new one, so reading it changes Modifications. HasModifications checks whether any group holds
 * changes, and JSON goes through LogRecordJsonConverter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Json;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    [JsonConverter(typeof(LogRecordJsonConverter))]
    public sealed class LogRecord : FileItem
    {
        private IList<ModificationFileItem> modifications;

        /// <summary>
        /// Author stays null and CreatedAt takes the local time at construction.
        /// </summary>
        public LogRecord() : this(null, DateTime.Now)
        {
        }

        public LogRecord(UserInfo author) : this(author, DateTime.Now)
        {
        }

        public LogRecord(UserInfo author, DateTime createdAt)
        {
            Author = author;
            CreatedAt = createdAt;
        }

        public UserInfo Author { get; set; }

        public DateTime CreatedAt { get; set; }

        public bool HasModifications
        {
            get
            {
                // Checks the field rather than Modifications so that a read does not allocate a
                // list.
                if (modifications == null)
                {
                    return false;
                }

                return modifications.Any(x => x.HasModifications);
            }
        }

        public IList<ModificationFileItem> Modifications => modifications ?? (modifications = new List<ModificationFileItem>());

        public ModificationFileItem RootFolder => this[string.Empty];

        /// <summary>
        /// Lookup uses exact string equality. A missing id gets a new group titled with the
        /// interpolated result of File.GetFileItemById, which is empty if that returns null. The
        /// group is appended, so later reads return the same object.
        /// </summary>
        public ModificationFileItem this[string fullRecId]
        {
            get
            {
                var modItem = Modifications.FirstOrDefault(x => x.FullRecId == fullRecId);
                if (modItem != null) return modItem;
                modItem = new ModificationFileItem(fullRecId)
                {
                    Title = $"{File.GetFileItemById(fullRecId)}"
                };
                Modifications.Add(modItem);
                return modItem;
            }
        }
    }
}
