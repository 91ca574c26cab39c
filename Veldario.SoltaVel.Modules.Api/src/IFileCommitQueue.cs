/*
 * Takes a file id and an action on its File, and returns a Task to await.
 */
using System;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileCommitQueue
    {
        Task CommitAsync(string fileId, Action<File> action);
    }
}
