/*
 * Extension helpers that add template components to a file, look up or create items by RecId in
 * item collections, and summarize a component's tasks as performers, completeness and overdue
 * state. Each task helper queries GetTasks for the component again on every call.
 */
using System;
using System.Linq;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.SoltaVel.Modules.Api
{
	public static class FileComponentContainerExt
	{
		public static FileTemplateComponent AddComponent( this IFileComponent container, File file )
		{
			// Each call uses a fresh GUID as the component id, then creates the component in the
			// file from the built template.
			string componentId = Guid.NewGuid().ToString();
			FileTemplateComponent component = container.BuildFileTemplateComponent(componentId);
			file.CreateComponentByTemplate(component);
			return component;
		}
		

		public static FileTemplateComponent BuildFileTemplateComponent( this IFileComponent container )
		{
			string componentId = System.Guid.NewGuid().ToString();
			return container.BuildFileTemplateComponent(componentId);
		}

		public static T Ensure<T>(this FileItemsCollection<T> collection, string id) where T : FileItem
		{
			T item;
			// Returns the first item with a matching RecId; otherwise a new item marked Created is
			// added and returned.
			item = collection.Where(x => x.RecId == id).FirstOrDefault();
			if (item == null)
			{
				item = collection.CreateItem();
				item.RecId = id;
				item.ItemState = FileItemValueState.Created;
				collection.Add(item);
			}
			return item;
		}

		public static T CreateFileItem<T>(this FileItemsCollection<T> collection, string id) where T : FileItem
		{
			T item;
			item = collection.Where(x => x.RecId == id).FirstOrDefault();
			// Same lookup as Ensure, but a newly created item is returned without being added to
			// the collection.
			if (item == null)
			{
				item = collection.CreateItem();
				item.RecId = id;
				item.ItemState = FileItemValueState.Created;
			}
			return item;
		}

        public static bool CheckIfHasUnassigned(this ITaskComponent taskComponent, Component component)
        {
            return taskComponent.GetTasks(component).Any(task => task.Performer == null);
        }

        public static float? GetComplitness(this ITaskComponent taskComponent, Component component)
        {
            var tasks = taskComponent.GetTasks(component).ToArray();
            // Averages per-task completeness, so tasks at 0.5 and 1 give 0.75; no tasks gives null
            // rather than dividing by zero.
            return tasks.Any() ? tasks.Aggregate(0f, (cur, task) => cur + task.GetCompleteness()) / tasks.Length : (float?)null;
        }

        public static System.Collections.Generic.IEnumerable<string> GetPerformers(this ITaskComponent taskComponent, Component component)
        {
            return taskComponent.GetTasks(component).Where(task => task.Performer != null).Select(task => task.Performer.RecId).Distinct();
        }

        public static System.Collections.Generic.IEnumerable<string> GetPerformerUncompleteTasks(this ITaskComponent taskComponent, Component component)
        {
            // Yields one RecId per open task, so a performer with two open tasks appears twice;
            // tasks without a status are left out.
            return taskComponent.GetTasks(component).Where(task => task.Status != null && !task.Status.IsClosed && task.Performer != null).Select(task => task.Performer.RecId);
        }

        public static bool HasOverdueTasksOnAnyone(this ITaskComponent taskComponent, Component component)
        {
            // Compares EndDate with the local current time.
            return taskComponent.GetTasks(component).Any((task => !task.Status.IsClosed && task.EndDate != null && task.EndDate < DateTime.Now));
        }
	}
}
