/*
 * Adds an optional UI messenger and the standard dispose pattern to observable objects.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class ViewModelBase : ObservableObject,  IDisposable
    {
        public ViewModelBase()
        {
            
        }

        public ViewModelBase(IUiMessenger messenger)
        {
            Messenger = messenger;
        }

        public IUiMessenger Messenger { get; set; }


        /// <summary>
        /// Calls Dispose(true). Subclasses release their resources by overriding the protected
        /// overload, whose base body does nothing.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
            }
        }
    }
}
