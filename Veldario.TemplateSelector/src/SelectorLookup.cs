/*
 * Attached, inheritable Keys list. A value set on an ancestor is seen by every descendant, and
 * Selector reads it to add extra selectors after its own Key.
 */
using System.Windows;
using System.Windows.Markup;

namespace Veldario.TemplateSelector
{
    [ContentProperty("Keys")]
    public class SelectorLookup : DependencyObject
    {
        public static void SetKeys(UIElement element, Keys value)
        {
            element.SetValue(KeysProperty, value);
        }

        public static Keys GetKeys(UIElement element)
        {
            return (Keys)element.GetValue(KeysProperty);
        }

        /// <summary>
        /// Inherits makes GetKeys on a nested element return the nearest ancestor's list. The
        /// default is null.
        /// </summary>
        public static readonly DependencyProperty KeysProperty =
            DependencyProperty.RegisterAttached("Keys", typeof(Keys), typeof(SelectorLookup), new FrameworkPropertyMetadata(null,
        FrameworkPropertyMetadataOptions.Inherits));
    }
}
