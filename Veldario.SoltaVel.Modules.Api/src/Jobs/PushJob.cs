/*
 * A one-time job that pushes a file revision to a destination. The factories set the performer id
 * and the destination fields. NotifyOnSuccess records who to notify and returns the same job for
 * chaining.
 */
namespace Veldario.SoltaVel.Modules.Api.Jobs
{
    using System.Collections.Generic;
    using System.Linq;

    public class PushJob : OneTimeJob
    {
        public string FileId { get; set; }

        public string FileRevision { get; set; }

        public string DestinationUserId { get; set; }

        public string DestinationInstanceId { get; set; }

        public string[] SendMessagesTo { get; set; }

        /// <summary>
        /// userId becomes the destination user; DestinationInstanceId stays null.
        /// </summary>
        public static PushJob ToUser(string fileId, string fileVersion, string userId)
        {
            return new PushJob
                       {
                           FileId = fileId,
                           DestinationUserId = userId,
                           FileRevision = fileVersion,
                           PerformerId = PushJobPerformer.Id,
                       };
        }

        /// <summary>
        /// Leaves DestinationUserId and DestinationInstanceId null. This is how an origin push
        /// differs from ToUser, and the fileVersion argument is stored as FileRevision.
        /// </summary>
        public static PushJob ToOrigin(string fileId, string fileVersion)
        {
            return new PushJob
                       {
                           FileId = fileId,
                           FileRevision = fileVersion,
                           PerformerId = PushJobPerformer.Id,
                       };
        }

        private string[] participantsToNotify;

        public string[] ParticipantsToNotify
        {
            get
            {
                return this.participantsToNotify;
            }
            set
            {
                this.participantsToNotify = value;
            }
        }

        /// <summary>
        /// ToArray takes a snapshot of the participants, so later changes to the passed sequence do
        /// not affect the job. The same instance is returned, typed as OneTimeJob.
        /// </summary>
        public OneTimeJob NotifyOnSuccess(IEnumerable<string> participants)
        {
            this.ParticipantsToNotify = participants.ToArray();
            return this;
        }

    }
}
