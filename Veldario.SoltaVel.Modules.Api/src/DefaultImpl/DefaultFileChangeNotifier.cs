/*
 * Queues push jobs after a file changes. Backup user IDs from all providers are gathered and
 * sorted. If there are any and the current user is not one of them, each backup user gets its own
 * push, with a success notice to that user alone. Otherwise one push to the origin is queued, with
 * a success notice to the file's participants merged with the backups. Jobs are only added to the
 * one-time job repository here; nothing is sent directly.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Veldario.SoltaVel.Modules.Api.Jobs;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultFileChangeNotifier : IFileChangeNotifier
    {
        private readonly ICurrentUserProvider currentUserProvider;
        private readonly IEnumerable<IBackupInfoProvider> backupInfoProviders;
        private readonly IOneTimeJobRepository oneTimeJobRepository;
        
        private static readonly NLog.Logger Logger = NLog.LogManager.GetCurrentClassLogger();

        public DefaultFileChangeNotifier(ICurrentUserProvider currentUserProvider, IEnumerable<IBackupInfoProvider> backupInfoProviders, IOneTimeJobRepository oneTimeJobRepository)
        {
            this.currentUserProvider = currentUserProvider;
            this.backupInfoProviders = backupInfoProviders;
            this.oneTimeJobRepository = oneTimeJobRepository;
        }

        public void SendFileChangedNotifications(IFileRepository fileRepository, string fileId)
        {
            var backups = GetBackupUserIds().ToArray();

            // With no backups, or when the current user is a backup, the else branch runs: with
            // backups ["b","c"] and current user "c", one origin push notifies the participants
            // plus b and c.
            if (backups != null && backups.Length > 0 && !backups.Contains(currentUserProvider.CurrentUser.RecId))
            {
                SendToBackups(fileRepository, fileId, backups);
            }
            else
                SendToParticipants(fileRepository, fileId, backups);
           
        }

        private IEnumerable<string> GetBackupUserIds()
        {
            var result = new List<string>(8);
            foreach (var provider in backupInfoProviders)
            {
                foreach (var item in provider.GetBackupUserIds())
                {
                    result.Add(item);
                }
            }
            // Sorted with the default string comparer, which is the same order that string.Compare
            // and OrderBy use in the merge below; the merge relies on both inputs sharing one
            // order.
            result.Sort();
            return result.SkipDuplicates();
        }

        private void SendToBackups(IFileRepository fileRepository, string fileId, string[] backups)
        {
            // One version is read and shared by the jobs for every backup user.
            var version = fileRepository.GetFileVersion(fileId);
            foreach (var item in backups)
            {
                 oneTimeJobRepository.Add(PushJob.ToUser(fileId, version, item).NotifyOnSuccess(new[] { item }));
            }
        }

        private void SendToParticipants(IFileRepository fileRepository, string fileId, string[] backups = null)
        {
            backups = backups ?? new string[0];
            try
            {
                var version = fileRepository.GetFileVersion(fileId);
                var userIdsToNotify = MergeParticipantsWithBackups(fileRepository, fileId, backups);
                oneTimeJobRepository.Add(PushJob.ToOrigin(fileId, version).NotifyOnSuccess(userIdsToNotify));
            }
            catch (ObjectDisposedException ex)
            {
                // The exception is logged and rethrown unchanged, so the caller still sees it.
                Logger.WarnException("ObjectDisposedException", ex);
                throw;
            }
        }

        private static IEnumerable<string> MergeParticipantsWithBackups(IFileRepository fileRepository, string fileId, string[] backups)
        {
            var participants = fileRepository
                .GetEntries(fileId, ParticipantCollection.ParticipantFolder)
                .OrderBy(p => p.Name)
                .Select(p => p.Name)
                .ToArray();

            if (backups == null && backups.Length == 0) return participants;

            // Merges two sorted arrays into one sorted list and adds a name found in both only
            // once. For participants ["a","c"] and backups ["b","c"]: a before b adds a, c after b
            // adds b, and c equal to c adds c once, giving ["a","b","c"].
            int participantIndex = 0, backupIndex = 0;
            var items = new List<string>(participants.Length + backups.Length);
            while (participantIndex < participants.Length && backupIndex < backups.Length)
            {
               var comparison = string.Compare(participants[participantIndex], backups[backupIndex]);
               if (comparison < 0)
               {
                   items.Add(participants[participantIndex]);
                   ++participantIndex;
                   continue;
               }
               if (comparison > 0)
               {
                   items.Add(backups[backupIndex]);
                   ++backupIndex;
                   continue;
               }
               // comparison == 0
                items.Add(participants[participantIndex]);
                ++participantIndex;
                ++backupIndex;
            }
            // Whatever remains of either array after the other runs out is appended in order.
            for (; participantIndex < participants.Length; participantIndex++)
            {
                items.Add(participants[participantIndex]);   
            }
            for (; backupIndex < backups.Length; backupIndex++)
            {
                items.Add(backups[backupIndex]);
            }
            return items;
        }
    }
}
