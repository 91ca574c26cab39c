using System;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// A task of a task component; the plug-in hands it in.
    /// </summary>
    public interface ITask
    {
        string FullRecId { get; }

        string Title { get; }

        DateTime? CreateDate { get; }

        DateTime? EndDate { get; set; }

        UserInfo Performer { get; set; }

        StatusItem Status { get; set; }

        string Comment { get; set; }

        float GetCompleteness();
    }
}
