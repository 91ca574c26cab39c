/*
 * DataTemplateSelector that tries its selectors in order and returns the first non-null template.
 * When the item is null, it instead returns a template hosting a SelectorControl wired to this
 * same proxy, which defers selection until a DataContext arrives.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Veldario.TemplateSelector
{
    public class SelectorProxy: DataTemplateSelector
    {
        private readonly DataTemplateSelector[] _lookups;

        internal SelectorProxy(params DataTemplateSelector[] lookups)
        {
            // Nulls are removed, so the loop over lookups can call each entry directly.
            _lookups = lookups.Where(x => x != null).ToArray();
        }


        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item == null)
            {
                // The visual path is only logged. It is collected leaf-first and then reversed,
                // giving output such as Window->"main" (Grid)->ContentPresenter.
                var path = new List<string>();
                while (container != null)
                {
                    var name = container.GetValue(FrameworkElement.NameProperty) as string;
                    if (string.IsNullOrEmpty(name))
                        path.Add(string.Format("{0}", container.GetType().Name));
                    else
                        path.Add(string.Format("\"{0}\" ({1})", name, container.GetType().Name));

                    container = VisualTreeHelper.GetParent(container);
                }
                path.Reverse();

                Debug.WriteLine(string.Join("->", path));

                // The placeholder's SelectorControl holds this proxy and reselects once its
                // DataContext is set.
                var template = new DataTemplate();
                    
                var control = new FrameworkElementFactory(typeof(SelectorControl));
                control.SetValue(SelectorControl.SelectorProxyProperty, this);
                template.VisualTree = control;
                return template;
            }

            // The order comes from Selector: the Key's selector first, then each inherited lookup
            // key.
            foreach (var lookup in _lookups)
            {
                var result = lookup.SelectTemplate(item, container);
                if (result != null)
                    return result;
            }

            // The base selector's answer is used when no lookup produces a template.
            return base.SelectTemplate(item, container);

        }
    }
}
