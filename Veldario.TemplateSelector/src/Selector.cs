/*
 * Markup extension that resolves selectors when the XAML is loaded and wraps them in a
 * SelectorProxy. The selector named by Key comes first, followed by one for each key in the target
 * element's inherited SelectorLookup.Keys. Keys that resolve to no selector are dropped. The
 * lookup happens once, so resources added later are not seen by the proxy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Veldario.TemplateSelector
{
    [ContentProperty("Key")]
    public class Selector: MarkupExtension
    {
        public Selector()
        {
        }

        public Selector(object key)
        {
            Key = key;
        }

        public override string ToString()
        {
            // Doubled braces are format escapes, so a key of Foo prints as {s:Selector Key=Foo}.
            return string.Format("{{s:Selector Key={0}}}", Key);
        }

        public object Key { get; set; }


        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            
            var provider = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            // Without a target provider the extension yields null rather than a proxy.
            if (provider != null)
            {
                // A target that is not a FrameworkElement skips the tree search and the Keys list,
                // leaving only application resources.
                FrameworkElement element = provider.TargetObject as FrameworkElement;
                // Key's selector is placed first so the proxy consults it before any inherited
                // keys.
                var selectors = new List<DataTemplateSelector>() { FindTemplateSelector(Key, element) };
                if (element != null)
                {
                    var list = SelectorLookup.GetKeys(element);
                    if (list != null)
                    {
                        selectors.AddRange(list.Select(key => FindTemplateSelector(key, element)));
                    }
                }
                // Unresolved keys produce nulls, which are removed here.
                return new SelectorProxy(selectors.Where(x => x != null).ToArray());
            }
            return null;
        }

        /// <summary>
        /// The element's and its ancestors' resources first, then application resources; a null
        /// key or a non-selector resource yields null.
        /// </summary>
        private static DataTemplateSelector FindTemplateSelector(object key, FrameworkElement element)
        {
            if (key == null)
                return null;
            
            DataTemplateSelector selector;
            if (element != null)
            {
                selector = element.TryFindResource(key) as DataTemplateSelector;
                if (selector != null)
                    return selector;
            }

            selector = Application.Current.Resources[key] as DataTemplateSelector;
            if (selector != null)
                return selector;

            return null;
        }
    }


   
}
