/*
 * Picks a data template from its own resource dictionary by matching each template's DataType
 * against the item's runtime type. If nothing matches, it defers first to the Parent selector and
 * then to a selector looked up by ParentKey in application resources. An exact type match beats a
 * base-type or interface match wherever each sits in the dictionary. If all of these fail, the
 * result is the base selector's answer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Veldario.TemplateSelector
{
    /// <summary>
    /// Child content written inside the element in XAML fills ResourceDictionary.
    /// </summary>
    [ContentProperty("ResourceDictionary")]
    public class ResourceDataTemplateSelector: DataTemplateSelector
    {
        private Dictionary<Type, DataTemplate> cache = new Dictionary<Type, DataTemplate>();
        private ResourceDictionary resourceDictionary = new ResourceDictionary();
        
        public ResourceDataTemplateSelector()
        {
        }

        public ResourceDictionary ResourceDictionary
        {
            get { return resourceDictionary; }
            set { resourceDictionary = value; }
        }

        public DataTemplateSelector Parent { get; set; }

        public object ParentKey { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            DataTemplate result;
            if (item == null)
                return null;

            if (cache.TryGetValue(item.GetType(), out result))
                return result;

            if (resourceDictionary != null)
            {
                // Only entry values that are DataTemplates are considered, in the dictionary's
                // enumeration order.
                var list = resourceDictionary.OfType<DictionaryEntry>().Select(x => x.Value).OfType<DataTemplate>().ToList();
                foreach (var template in list)
                {
                    var type = template.DataType as Type;
                    if (type != null && type.FullName == item.GetType().FullName)
                        return template;
                }
                
                foreach (var template in list)
                {
                    var type = template.DataType as Type;
                    if (type != null && type.IsInstanceOfType(item))
                        return template;
                }
            }

            if(Parent != null)
            {
                result = Parent.SelectTemplate(item, container);
                if (result != null)
                    return result;
            }

            if (ParentKey != null)
            {
                // ParentKey is resolved only against application-level resources, not the visual
                // tree.
                var selector = Application.Current.Resources[ParentKey] as DataTemplateSelector;
                if (selector != null)
                {
                    result = selector.SelectTemplate(item, container);
                    if (result != null)
                        return result;
                }
            }

            return base.SelectTemplate(item, container);
        }
    }

}
