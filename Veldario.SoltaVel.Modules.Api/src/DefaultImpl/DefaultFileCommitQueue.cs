/*
 * Runs file actions one at a time per file ID. Each ID gets its own queue whose task chain grows
 * by one continuation per CommitAsync call. Each action receives the file read from the repository
 * cache when its turn comes. Actions on different IDs are not ordered against each other.
 */
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public sealed class DefaultFileCommitQueue : IFileCommitQueue
    {
        private readonly IFileRepository fileRepository;
        private readonly IRepositoryCache<File> repository;
        private readonly ConcurrentDictionary<string, FileCommitQueue> queues = new ConcurrentDictionary<string, FileCommitQueue>();

        public DefaultFileCommitQueue(IRepositoryCache<File> repository, IFileRepository fileRepository)
        {
            this.repository = repository;
            this.fileRepository = fileRepository;
        }
        
        public Task CommitAsync(string fileId, Action<File> action)
        {
            return GetQueueById(fileId).AddToQueue(action);
        }

        public void Dispose()
        {
        }

        private FileCommitQueue GetQueueById(string fileId)
        {
            // GetOrAdd keeps one queue per ID; under a race the factory may run twice, but only
            // one queue is stored.
            return queues.GetOrAdd(fileId, s => new FileCommitQueue(s, repository));
        }

        internal class FileCommitQueue
        {
            public FileCommitQueue(string fileId, IRepositoryCache<File> repository)
            {
                this.fileId = fileId;
                this.repository = repository;
                task = Task.Factory.StartNew(InitialCode);
            }

            public string FileId { get { return fileId; } }

            public Task AddToQueue(Action<File> action)
            {
                // The lock makes reading and replacing the chain's tail one step, so two callers
                // cannot both continue from the same task.
                lock (gate)
                {
                    return task = task.ContinueWith(prev =>
                    {
                        // Wait rethrows a failure of the previous action, so once one action
                        // throws, every later action for this file ends in error without running.
                        prev.Wait();
                        action(repository.Read(fileId));
                    });
                }
            }

            private void InitialCode()
            {
            }

            private readonly string fileId;
            private readonly IRepositoryCache<File> repository;
            private Task task;

            private object gate = new object();
        }
    }
}
