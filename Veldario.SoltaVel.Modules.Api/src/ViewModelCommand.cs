using System;
using System.Threading;
using System.Threading.Tasks;

namespace Veldario.SoltaVel.Modules.Api
{
	public abstract class ViewModelCommand : IViewModelCommand
	{
		public abstract bool CanExecute(object parameter);

		public abstract void Execute(object parameter);

		/// <summary>
		/// About a second after construction, CanExecuteChanged is raised once on the constructing
		/// thread's synchronization context (a thread-pool thread when it has none), so bound
		/// controls query CanExecute again.
		/// </summary>
		protected ViewModelCommand()
		{
			Task.Delay(TimeSpan.FromSeconds(1)).ContinueWith(task => ResetCanExecute(),
				SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
		}

		private void ResetCanExecute()
		{
			EventHandler handler = canExecuteChanged;
			if (handler != null)
			{
				handler(this, new EventArgs());
			}
		}

		private EventHandler canExecuteChanged;

		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler original, updated;
				// Lock-free subscribe: retry until no other thread replaced the handler list
				// between the read and the swap.
				do
				{
					original = canExecuteChanged;
					updated = (EventHandler)Delegate.Combine(original, value);
				} while (original != Interlocked.CompareExchange(ref canExecuteChanged, updated, original));
			}
			remove
			{
				EventHandler original, updated;
				do
				{
					original = canExecuteChanged;
					updated = (EventHandler)Delegate.Remove(original, value);
				} while (original != Interlocked.CompareExchange(ref canExecuteChanged, updated, original));
			}
		}
	}
}
