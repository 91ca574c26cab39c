/*
 * A file item for a user, whose RecId is kept equal to the user's RecId, plus a read counter.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
	public class Participant : FileItem
	{
		private UserInfo user;

		public Participant()
		{
		}

		public Participant(UserInfo userInfo)
		{
			User = userInfo;
			RecId = userInfo.RecId;
		}

		public UserInfo User
		{
			get { return user; }
			set
			{
				user = value;
				// Assigning null keeps the previous RecId.
				if(user!=null) RecId = user.RecId;
			}
		}

        private int readCount = 0;

        public int ReadCount
        {
            get { return readCount; }
            set { readCount = value; }
        }

	}
}
