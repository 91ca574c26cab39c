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
		/// About a second after construction, CanExecuteChanged is raised once on a thread-pool
		/// thread, so bound controls query CanExecute again.
		/// </summary>
		protected ViewModelCommand()
		{
			Task.Delay(TimeSpan.FromSeconds(1)).ContinueWith(t2 => Task.Factory.StartNew(ResetCanExecute));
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
