/*
 * Typed accessors on File for its attachment, component, log, comment and participant folders,
 * each found by item type through Folders.Get<T>(). Lookups by RecId return the first match or
 * null. Each accessor throws ArgumentNullException on a null file. EnsureParticipant finds a
 * participant by the user's RecId or adds a new one.
 */
using System;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    public static partial class ExtensionMethods
    {
        #region Attachments

        public static Attachment GetAttachmentById(this File file, string recId)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // FirstOrDefault returns null when nothing matches. A null recId matches an item whose
            // RecId is null.
            return file.Folders.Get<Attachment>().FirstOrDefault(x => x.RecId == recId);
        }

        public static FileItemsCollection<Attachment> GetAttachments(this File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            return file.Folders.Get<Attachment>();
        }

        #endregion

        #region Components

        public static Component GetComponentById(this File file, string recId)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // Scans the component folder in order and returns the first component with this RecId.
            return file.Folders.Get<Component>().FirstOrDefault(x => x.RecId == recId);
        }

        /// <summary>
        /// Метод возвращает список компонентов файла. 
        /// </summary>
        public static FileItemsCollection<Component> GetComponents(this File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            // File's task queries and HasBackgroundTasks iterate this collection.
            return file.Folders.Get<Component>();
        }

        #endregion

        #region Комментарии

        public static FileItemsCollection<LogRecord> GetLogs(this File file)
        {
            if (file == null) throw new ArgumentNullException("file");

            // File.LogRecord adds new records here, and CommitChanges removes the empty ones.
            return file.Folders.Get<LogRecord>();
        }

        public static FileItemsCollection<Comment> GetComments(this File file)
        {
            if (file == null) throw new ArgumentNullException("file");

            return file.Folders.Get<Comment>();
        }

        #endregion


        #region Текущий пользователь и участники

        /// <summary>
        /// Зарегистрировать пользователя как участника файла (если он не участвовал ранее) и вернуть участника.
        /// </summary>
        public static Participant EnsureParticipant(this File file, UserInfo userInfo)
        {
            // A null user returns null before the file is touched, so a null file is not detected
            // in that case.
            if (userInfo == null) return null;

            // Matching is by RecId only, so an existing participant keeps its earlier User object.
            var participant = file.GetParticipantById(userInfo.RecId);
            if (participant == null)
            {
                participant = new Participant
                {
                    RecId = userInfo.RecId,
                    User = userInfo
                };
                // The new participant is added to the file's participant folder, so the next call
                // for the same RecId finds it.
                file.GetParticipants().Add(participant);
            }
            return participant;
        }


        public static Participant GetParticipantById(this File file, string recId)
        {
            if (file == null)
                throw new ArgumentNullException("file");

            // A null recId matches a participant whose RecId is null.
            return file.Folders.Get<Participant>().FirstOrDefault(x => x.RecId == recId);
        }

        public static FileItemsCollection<Participant> GetParticipants(this File file)
        {
            if (file == null)
            {
                throw new ArgumentNullException("file");
            }

            return file.Folders.Get<Participant>();
        }

        #endregion
    }
}
