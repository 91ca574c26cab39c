/*
 * Content host that reselects its ContentTemplate through its SelectorProxy whenever DataContext
 * changes. SelectorProxy uses it as a placeholder when it is asked for a template before the item
 * exists.
 */
using System.Windows;
using System.Windows.Controls;

namespace Veldario.TemplateSelector
{
    public class SelectorControl: ContentControl
    {
         public SelectorControl()
        {
            // DataContext usually arrives later through inheritance, so selection is tied to the
            // change event rather than done in the constructor.
            this.DataContextChanged += this.UpdateSelector;
        }

        private void UpdateSelector(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Setting SelectorProxy alone never triggers selection; only a DataContext change
            // does. A null DataContext leaves the current template in place.
            if (this.DataContext != null && this.SelectorProxy != null)
            {
                // DataContext is non-null here, so the proxy uses its lookups instead of building
                // another placeholder.
                this.ContentTemplate = this.SelectorProxy.SelectTemplate(this.DataContext, this);
            }
        }

        /// <summary>
        /// Identifies the <see cref="SelectorProxy"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SelectorProxyProperty = DependencyProperty.Register("SelectorProxy", typeof(SelectorProxy), typeof(SelectorControl), new PropertyMetadata(null));

        public SelectorProxy SelectorProxy
        {
            get { return (SelectorProxy)this.GetValue(SelectorProxyProperty); }
            set { this.SetValue(SelectorProxyProperty, value); }
        }
    }
}
