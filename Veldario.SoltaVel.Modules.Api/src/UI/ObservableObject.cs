/*
 * Base for objects that notify bindings of property changes. The Set overloads store a new value
 * and raise the event only when the value actually differs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Veldario.SoltaVel.Modules.Api.UI
{
    public class ObservableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool Set<T>(string propertyName, ref T field, T newValue)
        {
            // Uses the type's default equality comparer. An equal value returns false and raises
            // nothing.
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// The compiler fills in the calling property's name: Set(ref name, value) inside a
        /// property Name raises "Name".
        /// </summary>
        protected bool Set<T>(ref T field, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, newValue)) return false;
            field = newValue;
            RaisePropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Unlike RaisePropertyChanged, this is not virtual and does not call it, so subclass
        /// overrides of RaisePropertyChanged do not see these notifications.
        /// </summary>
        protected void RaisePropertyChangedAuto([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps an unsubscribe between the null check and the
            // call from causing a null call.
            var handler = PropertyChanged;
            if (handler == null) return;
            handler(this, new PropertyChangedEventArgs(propertyName));
        }

        protected virtual void RaisePropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
