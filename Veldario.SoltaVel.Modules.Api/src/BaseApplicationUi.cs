/*
 * Lets UI extensions override application-wide resources and later restore them. BaseApplicationUi
 * replaces each key from the given dictionaries through the application and remembers the value
 * each key had before its first override. Rollback writes those values back and forgets them.
 * ApplicationUiResource loads one dictionary from a URI, then ties Load to overriding and Unload
 * to rolling back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Veldario.TemplateSelector;

namespace Veldario.SoltaVel.Modules.Api
{
    public abstract class BaseApplicationUi
    {
        #region Private fields

        private readonly IApplication _application;
        private readonly Dictionary<object, object> originalResources = new Dictionary<object, object>();
        #endregion

        protected BaseApplicationUi(IApplication application)
        {
            _application = application;
        }

        #region Public properties

        public IApplication Application
        {
            get
            {
                return _application;
            }
        }

        #endregion

        protected void OverrideApplicationResources(IEnumerable<ResourceDictionary> dictionaries)
        {
            Debug.WriteLine(string.Format("{0}.OverrideApplicationResources", GetType().Name));
            var resources = from dictionary in dictionaries
                            from DictionaryEntry entry in dictionary
                            select entry;

            foreach (var entry in resources)
            {
                // Only the first override of a key records its original, so repeated loads without
                // a rollback still restore the value the key had before the extension touched it.
                if (!originalResources.ContainsKey(entry.Key))
                {
                    originalResources.Add(entry.Key, Application.GetResource(entry.Key));
                }

                // A template selector is chained to the resource it replaces. This step must run
                // before OverrideResource, while GetResource still returns the previous value.
                var selector = entry.Value as ResourceDataTemplateSelector;
                if (selector != null)
                {
                    selector.Parent = Application.GetResource(entry.Key) as DataTemplateSelector;
                }

                Application.OverrideResource(entry.Key, entry.Value);
            }
        }

        protected void RollbackApplicationResources()
        {
            Debug.WriteLine(string.Format("{0}.RollbackApplicationResources", GetType().Name));

            foreach (var entry in originalResources)
            {
                Application.OverrideResource(entry.Key, entry.Value);
            }
            // Clearing lets a later override record fresh originals.
            originalResources.Clear();
        }
    }

    public class ApplicationUiResource : BaseApplicationUi, IApplicationUiExtension
    {
        #region Private properties

        private readonly ResourceDictionary myResources;

        #endregion

        public ApplicationUiResource(IApplication application, Uri uri)
            : base(application)
        {
            // Setting Source makes WPF load the dictionary from the URI here, in the constructor.
            myResources = new ResourceDictionary { Source = uri };
        }

        #region IApplicationUiExtension

        public void Load()
        {
            OverrideApplicationResources(new[] { myResources });
        }

        public void Unload()
        {
            RollbackApplicationResources();
        }

        #endregion
    }
}
