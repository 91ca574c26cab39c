/*
 * A tray section supplies its order, its title, a button with a command, filtered rows and
 * headers, Init and Unload calls, and an event for changed rows.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A section of the tray menu.
    /// </summary>
    public interface ITraySection
    {
        event EventHandler<TrayRowsChangedEventArgs> RowsChanged;

        double Order { get; }

        string Title { get; }

        string ButtonName { get; }

        ICommand ButtonClickCommand { get; }

        IEnumerable<object> LoadRows(string filter);

        IEnumerable<object> LoadHeaders();

        void Init();

        void Unload();
    }
}
