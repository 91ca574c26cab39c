using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
	/// <summary>
	/// Base for tray sections; subclasses supply rows and headers, and raise RowsChanged when their
	/// data changes.
	/// </summary>
	public abstract class DefaultTraySection : ITraySection
	{
		public abstract IEnumerable<object> LoadRows(string filter);
		public abstract IEnumerable<object> LoadHeaders();

		private EventHandler<TrayRowsChangedEventArgs> cq;
		public event EventHandler<TrayRowsChangedEventArgs> RowsChanged
		{
			add
			{
				EventHandler<TrayRowsChangedEventArgs> original, value2;
				// Lock-free add: retry the compare-and-swap until the handler list was not
				// replaced concurrently.
				do
				{
					original = cq;
					value2 = (EventHandler<TrayRowsChangedEventArgs>)Delegate.Combine(original, value);
				} while (original != System.Threading.Interlocked.CompareExchange(ref cq, value2, original));
			}
			remove
			{
				EventHandler<TrayRowsChangedEventArgs> original, value2;
				do
				{
					original = cq;
					value2 = (EventHandler<TrayRowsChangedEventArgs>)Delegate.Remove(original, value);
				} while (original != System.Threading.Interlocked.CompareExchange(ref cq, value2, original));
			}
		}

		public virtual void Init()
		{
		}

		public virtual void Unload()
		{
		}

		/// <summary>
		/// The handler list is copied to a local first, so a concurrent unsubscribe cannot null it
		/// between the check and the call.
		/// </summary>
		protected virtual void OnRowsChanged(TrayRowsChangedEventArgs args)
		{
			EventHandler<TrayRowsChangedEventArgs> ev = cq;
			if (ev != null)
			{
				ev(this, args);
			}
		}

		/// <summary>
		/// Sort key among tray sections; the value is stored without any check.
		/// </summary>
		public double Order
		{
			get { return cr; }
			set { cr = value; }
		}

		public string Title
		{
			get { return cs; }
			set { cs = value; }
		}

		public string ButtonName
		{
			get { return ct; }
			set { ct = value; }
		}

		public ICommand ButtonClickCommand
		{
			get { return cu; }
			set { cu = value; }
		}

		private double cr;
		private string cs;
		private string ct;
		private ICommand cu;
	}
}
