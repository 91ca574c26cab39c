/*
 * Applies edits to a task and records them. Each Change method returns false and touches nothing
 * when the new value equals the current one. Otherwise it stores the new value, invalidates the
 * owning component and adds a log record built by the matching modification factory. Creation is
 * logged on the file, and exceptions become comments on the file that have no author.
 */
using System;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;

namespace Veldario.SoltaVel.Modules.Api.Services
{
    public sealed class TaskLogicService
    {
        private readonly StatusChanged _statusChanged;
        private readonly TaskAssigned _taskAssigned;
        private readonly PropertyChanged _propertyChanged;
        private readonly TaskCommentChanged _taskCommentChanged;
        private readonly TaskCreated _taskCreated;
        private readonly ICurrentUserProvider currentUserProvider;

        public TaskLogicService(StatusChanged statusChanged, TaskAssigned taskAssigned, PropertyChanged propertyChanged, TaskCommentChanged taskCommentChanged, TaskCreated taskCreated, ICurrentUserProvider currentUserProvider)
        {
            _statusChanged = statusChanged;
            _taskAssigned = taskAssigned;
            _propertyChanged = propertyChanged;
            _taskCommentChanged = taskCommentChanged;
            _taskCreated = taskCreated;
            this.currentUserProvider = currentUserProvider;
        }

        /// <summary>
        /// Изменение статуса
        /// </summary>
        /// <param name="task">Задача</param>
        /// <param name="component">Компонента SoltaVel</param>
        /// <param name="newState">Новый статус</param>
        /// <returns>true - если статус фактически поменялся</returns>
        public bool ChangeStatus(ITask task, Component component, StatusItem newState)
        {
            // Uses the task's current status as the old state of the logged transition.
            return ChangeStatus(task, component, task.Status, newState);
        }

            /// <summary>
            /// Изменение статуса
            /// </summary>
            /// <param name="task">Задача</param>
            /// <param name="component">Компонента SoltaVel</param>
            /// <param name="oldState">Старый статус</param>
            /// <param name="newState">Новый статус</param>
            /// <returns>true - если статус фактически поменялся</returns>
        public bool ChangeStatus(ITask task, Component component, StatusItem oldState, StatusItem newState)
        {
            if (oldState == newState)
                return false;

            // The overload with an explicit oldState lets a caller log a transition from a state
            // other than task.Status; the task is set to newState either way.
            task.Status = newState;
            component.Invalidate();
            component.AddLogRecord(_statusChanged.Create(task.Title, oldState, newState));

            return true;
        }

        /// <summary>
        /// Изменение исполнителя
        /// </summary>
        /// <param name="task">Задача</param>
        /// <param name="component">Компонента SoltaVel</param>
        /// <param name="newPerformer">Новый исполнительт</param>
        /// <returns>true - если поменялся</returns>
        public bool ChangePerformer(ITask task, Component component, UserInfo newPerformer)
        {
            // object.Equals treats two nulls as equal and otherwise uses the performer's own
            // Equals, so clearing a performer that is already empty returns false.
            if (Equals(task.Performer, newPerformer))
                return false;

            // The record is built before the assignment so that it captures the previous
            // performer.
            var modification = _taskAssigned.Create(task.Title, "TaskAssigned", "Исполнитель задачи", task.Performer, newPerformer);
            task.Performer = newPerformer;
            component.AddLogRecord(modification);
            component.Invalidate();

            return true;
        }

        /// <summary>
        /// Изменение срока исполнения
        /// </summary>
        /// <param name="task">Задача</param>
        /// <param name="component">Компонента SoltaVel</param>
        /// <param name="newEndDate">Новый срок исполнения</param>
        /// <returns>true - если поменялся</returns>
        public bool ChangeEndDate(ITask task, Component component, DateTime? newEndDate)
        {
            // This is a lifted comparison of nullable dates: null equals null, and null compared
            // with a date counts as a change.
            if (task.EndDate == newEndDate)
                return false;

            string oldValue, newValue;
            // Only the day, month and four-digit year are logged, with day and month zero-padded;
            // a missing date is logged as an empty string.
            oldValue = task.EndDate == null ? string.Empty : task.EndDate.Value.ToString("dd.MM.yyyy");
            newValue = newEndDate.HasValue ? newEndDate.Value.ToString("dd.MM.yyyy") : string.Empty;

            component.AddLogRecord(_propertyChanged.Create("EndDate", "Срок выполнения задачи", oldValue, newValue));

            task.EndDate = newEndDate;
            component.Invalidate();

            return true;
        }

        /// <summary>
        /// Изменение примечания
        /// </summary>
        /// <param name="task">Задача</param>
        /// <param name="component">Компонента SoltaVel</param>
        /// <param name="newComment">Новое примечание</param>
        /// <returns>true - если поменялось</returns>and false if there are no changes
        public bool ChangeComment(ITask task, Component component, string newComment)
        {
            // Strings are compared by value, and null and empty count as different, so changing
            // null to an empty string is recorded.
            if (task.Comment == newComment)
                return false;

            string old = task.Comment;
            task.Comment = newComment;

            // The author is whatever the current user provider returns when this method is called.
            UserInfo author = currentUserProvider.CurrentUser;

            string body = string.Format("Оставил примечание к задаче {0} : \n{1}", task.Title, newComment);
            // Besides the log record, the new note is posted to the file's Comment folder, with
            // the task title and the full text in its body.
            component.File.Folders.Get<Comment>()
                .Add(new Comment()
                {
                    AddedDate = DateTime.Now,
                    Body = body,
                    Author = author
                });


            component.AddLogRecord(_taskCommentChanged.Create(task.Title, old, newComment));

            component.Invalidate();

            return true;
        }

        public void AddLogAboutCreateTask(ITask task, Component component)
        {
            // Unlike the Change methods, this logs on the file rather than on the component and
            // does not invalidate the component.
            component.File.AddLogRecord(_taskCreated.Create(task.Title));
        }

        public void AddCommentByException(File file, Exception ex)
        {
            // The body holds the exception's type name, its message and its full ToString text,
            // including the stack trace; each comment gets a new GUID as its record id.
            file.GetComments().Add(new Comment()
            {
                AddedDate = DateTime.Now,
                Author = null,
                Body =
                    string.Format("Произошла ошибка {0}\nСообщение: {1}\nFull print:\n{2}", ex.GetType().Name, ex.Message,
                        ex),
                RecId = Guid.NewGuid().ToString()
            });
        }
    }
}
