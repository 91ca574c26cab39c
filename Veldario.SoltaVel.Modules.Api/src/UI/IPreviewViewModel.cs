/*
 * Bindable contract that raises property-change notifications and exposes a busy flag, a bitmap
 * image, an open command, a command that updates working-folder item state, and that state itself.
 */
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media.Imaging;

namespace Veldario.SoltaVel.Modules.Api.UI
{
	public interface IPreviewViewModel : INotifyPropertyChanged
	{
		bool IsBusy { get; }
		BitmapImage ImageSource { get; }
		ICommand OpenCommand { get; }
		ICommand UpdateWorkingFolderItemsStateCommand { get; }
		IWorkingFolderItemState WorkingFolderItemState { get; }
	}
}
