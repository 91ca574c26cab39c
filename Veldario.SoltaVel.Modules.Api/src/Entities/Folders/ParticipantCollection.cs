/*
 * Participant collection for a file, whose folder name is held in the static ParticipantFolder
 * field. On the internal add path it sets each participant's ReadCount from the file's log count
 * before the item is stored.
 */
using System;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api;

namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    /// <summary>
    /// Коллекция участников процесса
    /// </summary>
    [Newtonsoft.Json.JsonConverter(typeof(FileItemsCollectionJsonConverter))]
    public class ParticipantCollection : FileItemsCollection<Participant>
    {
        public ParticipantCollection(File file, IFileFolder folder, IIdGenerator<Participant> idGenerator) : base(file, folder, idGenerator)
        { }

        public static string ParticipantFolder = "participants";

        internal override void Add(FileItem value)
        {
            
         
            var participant = (Participant)value;
            // Example: with 5 log records ReadCount becomes 4; with no logs Math.Max keeps it at 0
            // instead of -1.
            participant.ReadCount = Math.Max(File.GetLogs().Count() - 1, 0);

            base.Add(value);
        }

        
    }
}
