using System;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// The folder where attachments are opened for work; the caller hands it in.
    /// </summary>
    public interface IWorkingFolder
    {
        void Create(string fileId);

        void ApplyChanges(string fileId, IEnumerable<IFileRepositoryEntryChange> changes);

        Uri GetEntryUrl(Attachment attachment);
    }
}
