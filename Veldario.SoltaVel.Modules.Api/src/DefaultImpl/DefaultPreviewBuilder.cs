/*
 * Picks a preview view model for an attachment by asking the registered preview providers in turn,
 * highest Priority first. The first provider that accepts the attachment and returns a non-null
 * view model wins. A provider that throws is logged and skipped, and the loop moves on to the next
 * one. If no provider succeeds, the result is null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NLog;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.UI;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultPreviewBuilder : IPreviewBuilder
    {
        private readonly IHomeFolderProvider homeFolder;
        private readonly IPreviewProvider[] providers;
        private string previewFolder;

        public DefaultPreviewBuilder(IEnumerable<IPreviewProvider> previewProviders, IHomeFolderProvider homeFolder)
        {
            this.homeFolder = homeFolder;
            // The sort runs once at construction and is stable, so equal priorities keep their
            // enumeration order; priorities 1, 5a, 5b are tried as 5a, 5b, 1.
            this.providers = previewProviders.OrderByDescending(x => x.Priority).ToArray();
            this.previewFolder = Path.Combine(homeFolder.HomeFolder, "previews");
        }

        public object GetPreviewViewModel(Entities.File file, Attachment attachment)
        {
            foreach (var provider in this.providers)
            {
                try
                {
                    if (provider.CanHandle(attachment))
                    {
                        var viewModel = provider.GetViewModel(attachment);
                        // A provider that accepted the attachment but returned null does not end
                        // the search; the next provider is asked.
                        if (viewModel != null)
                        {
                            return viewModel;
                        }
                    }
                }
                catch (Exception e)
                {
                    if (logger.IsErrorEnabled)
                        logger.ErrorException($"Ошибка получения preview {provider}", e);
                }
            }
            return null;
        }

        private static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
