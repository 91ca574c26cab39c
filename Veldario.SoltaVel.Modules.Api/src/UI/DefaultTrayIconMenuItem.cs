/*
 * A tray menu item that shows a fixed title and runs the action given at construction each time
 * Perform is called.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class DefaultTrayIconMenuItem : ITrayIconMenuItem
    {
        private Action action;

        public DefaultTrayIconMenuItem(string title, Action action)
        {
            Title = title;
            this.action = action;
        }

        public string Title { get; private set; }

        public void Perform()
        {
            // A null action is stored without complaint and only throws here.
            action();
        }
    }
}
