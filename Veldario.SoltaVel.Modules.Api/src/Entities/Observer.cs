/*
 * Assigning Value and change events from the held object all lead to OnChanged, which sets
 * IsChanged and raises PropertyChanged. Nothing here clears IsChanged, so callers reset it through
 * its setter.
 */
using System.Collections.Specialized;
using System.ComponentModel;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    /// <summary>
    /// Holds a value and tracks whether it changed: assigning Value, or a change the value reports
    /// itself (INotifyPropertyChanged, INotifyCollectionChanged), sets IsChanged and raises
    /// PropertyChanged.
    /// </summary>
    public class Observer<T> : INotifyPropertyChanged
    {
        private T value;

        /// <summary>
        /// Leaves value at default(T) with no subscriptions; a later Value assignment subscribes.
        /// </summary>
        public Observer()
        {
        }

        public Observer(T value)
        {
            this.value = value;
            // Subscribes without calling OnChanged, so a freshly built observer has IsChanged
            // false.
            Subscribe(value);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool IsChanged { get; set; }

        public T Value
        {
            get { return value; }
            set
            {
                // Detaches from the old value first, so edits to a replaced object no longer mark
                // this observer changed; reassigning the same object unsubscribes and
                // resubscribes, keeping one handler each.
                Unsubscribe(this.value);
                this.value = value;
                Subscribe(value);
                OnChanged("Value");
            }
        }

        private void Subscribe(T item)
        {
            if (item is INotifyPropertyChanged notifyProperty) notifyProperty.PropertyChanged += OnValuePropertyChanged;
            if (item is INotifyCollectionChanged notifyCollection) notifyCollection.CollectionChanged += OnValueCollectionChanged;
        }

        private void Unsubscribe(T item)
        {
            if (item is INotifyPropertyChanged notifyProperty) notifyProperty.PropertyChanged -= OnValuePropertyChanged;
            if (item is INotifyCollectionChanged notifyCollection) notifyCollection.CollectionChanged -= OnValueCollectionChanged;
        }

        private void OnValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Forwards the inner property name, so listeners see, for example, "Title" rather than
            // "Value" for a nested change.
            OnChanged(e.PropertyName);
        }

        private void OnValueCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            OnChanged("Value");
        }

        private void OnChanged(string propertyName)
        {
            IsChanged = true;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
