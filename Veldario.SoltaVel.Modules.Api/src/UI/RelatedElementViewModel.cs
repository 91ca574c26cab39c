/*
 * View model for one linked item: its full rec id, file id and display name. Unless a command has
 * been assigned, Command creates one on first read. That command sends a SelectFileItemMessage for
 * this item through the messenger.
 */
namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class RelatedElementViewModel
    {
        private readonly string fullRecId;
        private readonly string fileId;
        private readonly string name;
        private readonly IUiMessenger messenger;
        private IViewModelCommand command;

        public RelatedElementViewModel(string fullRecId, string fileId, string name, IUiMessenger messenger = null)
        {
            this.fullRecId = fullRecId;
            this.fileId = fileId;
            this.name = name;
            this.messenger = messenger;
        }

        public IViewModelCommand Command
        {
            get
            {
                // The default command is made only when a messenger and both ids exist. For
                // example, an item built with messenger null gets a Command of null, so OpenLink
                // never runs without a messenger.
                if (command == null && messenger != null && FullRecId != null && FileId != null)
                {
                    command = new RelayViewModelCommand(OpenLink);
                }
                return command;
            }
            // An assigned command takes precedence over the default; RelatedItemsViewModel assigns
            // one to every item it builds.
            set { command = value; }
        }

        public string Name
        {
            get { return name; }
        }

        public string FullRecId
        {
            get { return fullRecId; }
        }

        public string FileId
        {
            get { return fileId; }
        }

        private void OpenLink()
        {
            messenger.Send(new SelectFileItemMessage {FullRecId = FullRecId, FileId = FileId});
        }
    }
}
