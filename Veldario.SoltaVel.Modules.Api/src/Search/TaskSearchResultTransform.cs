/*
 * Maps a task search document back to its task view model. It reads the file from the repository
 * cache by the document's record id, finds the component inside that file, and returns null as
 * soon as either one is missing.
 */
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.SoltaVel.Modules.Api.Search
{
    public class TaskSearchResultTransform : ISearchResultTransform<TaskSearchDocument, ComponentElementViewModelBase>
    {
        private readonly IRepositoryCache<File> _fileRepository;

        public TaskSearchResultTransform(IRepositoryCache<File> fileRepository)
        {
            _fileRepository = fileRepository;
        }

        public ComponentElementViewModelBase Transform(TaskSearchDocument doc)
        {
            var file = _fileRepository.Read(doc.RecId);
            if (file == null) return null;

            var component = file.GetComponentById(doc.ComponentId);
            if (component == null) return null;

            // The component's tasks are turned into view models, and the first whose full record
            // id equals the one stored in the document is returned.
            var taskComponent = component.FileComponent as ITaskComponent;
            if (taskComponent != null)
                return taskComponent.GetTasks(component)
                    .Select(item => taskComponent.GetTaskViewModel(component, item))
                    .FirstOrDefault(x => x.FullRecId == doc.ComponentElementViewModelFullRecId);
            // Null is also returned when the file component does not implement ITaskComponent.
            return null;
        }
    }
}
