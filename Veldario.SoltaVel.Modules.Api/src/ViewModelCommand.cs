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
			Task.Delay(TimeSpan.FromSeconds(1)).ContinueWith(t2 => ResetCanExecute(),
				SynchronizationContext.Current != null ? TaskScheduler.FromCurrentSynchronizationContext() : TaskScheduler.Default);
		}

		private void ResetCanExecute()
		{
			EventHandler can = co;
			if (can != null)
			{
				can(this, new EventArgs());
			}
		}

		private EventHandler co;

		public event EventHandler CanExecuteChanged
		{
			add
			{
				EventHandler original, value2;
				// Lock-free subscribe: retry until no other thread replaced the handler list
				// between the read and the swap.
				do
				{
					original = co;
					value2 = (EventHandler)Delegate.Combine(original, value);
				} while (original != Interlocked.CompareExchange(ref co, value2, original));
			}
			remove
			{
				EventHandler original, value2;
				do
				{
					original = co;
					value2 = (EventHandler)Delegate.Remove(original, value);
				} while (original != Interlocked.CompareExchange(ref co, value2, original));
			}
		}
	}
}
