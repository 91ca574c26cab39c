/*
 * Plain data classes stored as modification data. The created-task and form-add classes take their
 * Title from the base classes they extend.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
	public class AddFileCommentAttribute
	{
		public string FileTitle { get; set; }
		public string Message { get; set; }
	}

	public class AttachmentAddAttribute
	{
		public string Name { get; set; }
	}

	public class AttachmentModifyAttribute
	{
		public string Name { get; set; }
	}

	public class CreatedFileAttribute
	{
		public string Title { get; set; }
	}

	public class TaskAttribute
	{
		public string Title { get; set; }
	}

	public class CreatedTaskAttribute : TaskAttribute
	{
	}

	public class FormAttribute
	{
		public string Title { get; set; }
	}

	public class FormAddAttribute : FormAttribute
	{
	}
}
