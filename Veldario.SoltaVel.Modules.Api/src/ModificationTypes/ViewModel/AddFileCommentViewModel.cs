/*
 * Exposes the file title from a modification's AddFileCommentAttribute payload, returning null
 * when GetValueAs yields no payload.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class AddFileCommentViewModel
	{
		private readonly AddFileCommentAttribute fileComment;

		public AddFileCommentViewModel(Modification modification)
		{
			fileComment = modification.Data.GetValueAs<AddFileCommentAttribute>();
		}

		public string FileTitle
		{
			get { return fileComment == null ? null : fileComment.FileTitle; }
		}
	}
}
