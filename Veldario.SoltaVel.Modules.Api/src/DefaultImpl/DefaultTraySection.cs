/*
 * Abstract base for a tray section. Subclasses supply rows and headers and may override the empty
 * Init and Unload hooks. The base stores the order, title, button name and click command, and
 * raises RowsChanged to its subscribers.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	public abstract class DefaultTraySection : ITraySection
	{
		public abstract IEnumerable<object> LoadRows(string filter);
		public abstract IEnumerable<object> LoadHeaders();

		private EventHandler<TrayRowsChangedEventArgs> rowsChanged;
		public event EventHandler<TrayRowsChangedEventArgs> RowsChanged
		{
			add
			{
				// The subscriber list is updated without a lock. The delegate is combined from a
				// snapshot and stored with CompareExchange, and the loop retries if another thread
				// replaced the field in between.
				EventHandler<TrayRowsChangedEventArgs> original, updated;
				do
				{
					original = rowsChanged;
					updated = (EventHandler<TrayRowsChangedEventArgs>)Delegate.Combine(original, value);
				} while (original != System.Threading.Interlocked.CompareExchange(ref rowsChanged, updated, original));
			}
			remove
			{
				// Removal uses the same compare-and-swap retry loop as add, so concurrent
				// subscribe and unsubscribe calls do not lose each other's changes.
				EventHandler<TrayRowsChangedEventArgs> original, updated;
				do
				{
					original = rowsChanged;
					updated = (EventHandler<TrayRowsChangedEventArgs>)Delegate.Remove(original, value);
				} while (original != System.Threading.Interlocked.CompareExchange(ref rowsChanged, updated, original));
			}
		}

		public virtual void Init()
		{
		}

		public virtual void Unload()
		{
		}

		protected virtual void OnRowsChanged(TrayRowsChangedEventArgs args)
		{
			// The field is copied to a local first, so a concurrent unsubscribe between the null
			// check and the call cannot leave a null delegate to invoke.
			EventHandler<TrayRowsChangedEventArgs> ev = rowsChanged;
			if (ev != null)
			{
				ev(this, args);
			}
		}

		public double Order
		{
			get { return order; }
			set { order = value; }
		}

		public string Title
		{
			get { return title; }
			set { title = value; }
		}

		public string ButtonName
		{
			get { return buttonName; }
			set { buttonName = value; }
		}

		public ICommand ButtonClickCommand
		{
			get { return buttonClickCommand; }
			set { buttonClickCommand = value; }
		}

		private double order;
		private string title;
		private string buttonName;
		private ICommand buttonClickCommand;
	}
}
