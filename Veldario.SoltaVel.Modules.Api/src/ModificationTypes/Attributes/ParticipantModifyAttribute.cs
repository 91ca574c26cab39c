/*
 * Plain data holder for a participant change, with settable file title, user id and user name.
 * DeleteParticipantModified fills only UserName, so the other two stay null in those records.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class ParticipantModifyAttribute
    {
        private string fileTitle;
        private string userId;
        private string userName;

        public string FileTitle
        {
            get { return this.fileTitle; }
            set { this.fileTitle = value; }
        }

        public string UserId
        {
            get { return this.userId; }
            set { this.userId = value; }
        }

        public string UserName
        {
            get { return this.userName; }
            set { this.userName = value; }
        }
    }
}
