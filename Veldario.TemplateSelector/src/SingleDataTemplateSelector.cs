/*
 * Returns the one configured template for every item, null included. XAML content inside the
 * element sets that template.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Veldario.TemplateSelector
{
    [ContentProperty("DataTemplate")]
    public class SingleDataTemplateSelector : DataTemplateSelector
    {
        public DataTemplate DataTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            return DataTemplate;
        }
    }
}
