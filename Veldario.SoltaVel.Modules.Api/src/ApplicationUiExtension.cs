/*
 * Loads a resource dictionary from the given URI once, applies it over the application's resources
 * on Load through the base class, and rolls those resources back on Unload.
 */
using System;
using System.Windows;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// Контроллер интерактивного взаимодействия окна приложения
    /// </summary>
    public class ApplicationUiExtension : BaseApplicationUi, IApplicationUiExtension
    {
        /// <inheritdoc />
        public ApplicationUiExtension(IApplication application, Uri source): base(application)
        {
            // Built once here, so every Load reuses this same dictionary instance.
            myResources = new ResourceDictionary {Source = source};
        }

        private ResourceDictionary myResources;

        public void Load()
        {
            OverrideApplicationResources(new[] {myResources});
        }

        public void Unload()
        {
            RollbackApplicationResources();
        }
    }
}
