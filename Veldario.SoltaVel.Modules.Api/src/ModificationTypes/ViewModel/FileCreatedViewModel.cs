/*
 * Reads the CreatedFileAttribute from a modification's data once, at construction, and exposes its
 * Title. Title is null when GetValueAs yields null; this is the read side of FileCreated.Create.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel
{
    public class FileCreatedViewModel
    {
        private readonly Modification modification;
        private CreatedFileAttribute fileCreated;

        public FileCreatedViewModel(Modification modification)
        {
            this.modification = modification;
            fileCreated = modification.Data.GetValueAs<CreatedFileAttribute>();
        }

        public string Title
        {
            get { return fileCreated == null ? null : fileCreated.Title; }
        }
    }
}
