/*
 * Checks file history and the view models built on it, using a container that also registers
 * HostTaskComponent as the only file component. Modifications logged on a file are rebuilt through
 * HistoricalFileBuilder from the stored history and shown through the view model of each
 * modification type. The remaining tests cover restoring a removed attachment, TaskLogicService
 * changes and their log entries, status rules, related-item lists and messages, user display,
 * relay command events and component deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autofac;
using Veldario.AttributeSource;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;
using Veldario.SoltaVel.Modules.Api.Services;
using Veldario.SoltaVel.Modules.Api.UI;
using Xunit;

namespace Veldario.Tests.ModulesApi.History
{
    public class HistoryTests
    {
        /// <summary>
        /// The HostTaskComponent registration is what makes "host-task" available to AddTask.
        /// </summary>
        private static IContainer Build() => Client.BuildContainer(HostUsers.Anna(),
            b => b.RegisterType<HostTaskComponent>().As<IFileComponent>().SingleInstance());

        /// <summary>A new file saved under an id from the container's generator.</summary>
        private static File NewFile(IContainer c)
        {
            var file = c.Resolve<File>();
            file.RecID = c.Resolve<IIdGenerator<File>>().GenerateId(file);
            return file;
        }

        /// <summary>
        /// Builds a template from the registered "host-task" component and sets its title as a
        /// string attribute. The file then creates and adds the component from that template.
        /// </summary>
        private static Component AddTask(File file, string title)
        {
            var template = file.ComponentCollection.GetComponent("host-task").BuildFileTemplateComponent();
            template.Attributes.ExtendAttribute(title);
            return file.CreateComponentByTemplate(template);
        }

        /// <summary>A view model's shown values: its text properties and the users' names.</summary>
        private static string Show(object vm) => vm.GetType().Name + ":" + string.Join(",", vm.GetType().GetProperties()
            .Where(p => p.PropertyType == typeof(string) || p.PropertyType == typeof(UserViewModel)).OrderBy(p => p.Name)
            .Select(p => p.GetValue(vm) is UserViewModel u ? u.UserName : p.GetValue(vm)));

        [Fact]
        public void EveryModificationTypeIsLoggedStoredAndShownBackWithItsValues()
        {
            using (var c = Build())
            {
                var file = NewFile(c);
                var anna = HostUsers.Anna();
                var boris = HostUsers.Boris();
                var changes = new[]
                {
                    c.Resolve<FileCreated>().Create("Заявка"),
                    c.Resolve<PropertyChanged>().Create("Title", "Заголовок", "А", "Б"),
                    c.Resolve<StatusChanged>().Create("Задача 1", StatusItem.Opened, StatusItem.InWork),
                    c.Resolve<TaskCommentChanged>().Create("Задача 1", "было", "стало"),
                    c.Resolve<AddFileComment>().Create("Заявка", "текст"),
                    c.Resolve<AttachmentAdd>().Create("a.txt"),
                    c.Resolve<AddParticipantModified>().Create("Заявка", "Борис", "b1"),
                    c.Resolve<DeleteParticipantModified>().Create("Борис"),
                    c.Resolve<AttachmentModified>().Create("b.txt"),
                    c.Resolve<AttachmentRemoved>().Create("c.txt"),
                    c.Resolve<FormCreated>().Create("Форма 1"),
                    c.Resolve<FormRemoved>().Create("Форма 2"),
                    c.Resolve<TaskCreated>().Create("Задача 2"),
                    c.Resolve<TaskRemoved>().Create("Задача 3"),
                    c.Resolve<TaskAssigned>().Create("Задача 1", "Performer", "Исполнитель", anna, boris),
                    c.Resolve<SignAttachFile>().Create("d.txt"),
                };
                // Every modification is logged against the file itself, and a single commit stores
                // them all.
                foreach (var change in changes) file.AddLogRecord(change);
                file.CommitChanges();

                File stored;
                // The builder takes the file id as its string parameter, replays the stored
                // history into a new File, and is disposed right after.
                using (var history = c.Resolve<HistoricalFileBuilder>(new TypedParameter(typeof(string), file.RecID)))
                    stored = history.BuildFile(history.GetHistory());
                var types = c.Resolve<IModificationTypeCollection>();
                var shown = stored.GetLogs().SelectMany(x => x.Modifications).SelectMany(x => x.Modifications)
                    .Select(x => Show(types.GetByTypeId(x.TypeId).GetViewModel(x, stored))).ToList();

                // The first empty FileCreated entry is the record written when the file was
                // resolved; the second is the one logged above. Show orders each view model's
                // values by property name, which is why, for example, the PropertyChanged values
                // do not appear in the order they were given.
                Assert.Equal(new[]
                {
                    "FileCreatedViewModel:", "FileCreatedViewModel:Заявка",
                    "PropertyChangedViewModel:А,Title,Заголовок,Б",
                    "StatusChangedViewModel:Открыта,Задача 1,В работе",
                    "TaskCommentChangedViewModel:было,Задача 1,стало",
                    "AddFileCommentViewModel:Заявка",
                    "AttachmentAddViewModel:Прикреплен файл,a.txt",
                    "AddParticipantModifiedViewModel:Добавлен участник к делу,Борис",
                    "DeleteParticipantModifiedViewModel:Удален участник из дела,Борис",
                    "AttachmentModifyViewModel:Изменен файл,b.txt",
                    "AttachmentRemovedViewModel:Удален файл,c.txt",
                    "FormAddViewModel:Форма 1", "FormRemovedViewModel:Форма 2",
                    "TaskCreatedViewModel:Задача 2", "TaskRemovedViewModel:Задача 3",
                    "TaskAssignedViewModel:" + anna.UserName + ",Performer,Исполнитель,Задача 1," + boris.UserName,
                    "SignAttachFileViewModel:d.txt",
                }, shown);
            }
        }

        [Fact]
        public void RemovedAttachmentIsRestoredFromItsHistoryWithItsContentAndLogged()
        {
            using (var c = Build())
            {
                var file = NewFile(c);
                file.GetAttachments().Add(new Attachment { Name = "a.txt", Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("текст")) });
                file.CommitChanges();
                file.GetAttachments().Remove(file.GetAttachmentById("a.txt"));
                var removed = c.Resolve<AttachmentRemoved>().Create("a.txt");
                file.AddLogRecord(removed);
                // The restore runs through the removal's view model command, not through the
                // attachment collection.
                file.CommitChanges();

                ((AttachmentRemovedViewModel)c.Resolve<IModificationTypeCollection>().GetByTypeId(removed.TypeId).GetViewModel(removed, file)).RestoreCommand.Execute(null);

                File stored;
                using (var history = c.Resolve<HistoricalFileBuilder>(new TypedParameter(typeof(string), file.RecID)))
                    stored = history.BuildFile(history.GetHistory());
                // The restored attachment has its original bytes. Its own log holds a single
                // AttachmentAdd modification, and that entry was written by the restore.
                Assert.Equal("текст", Encoding.UTF8.GetString(stored.GetAttachmentById("a.txt").Bytes.GetBytes()));
                var fullRecId = stored.GetAttachments().GetFullEntryId("a.txt");
                Assert.Equal(typeof(AttachmentAdd).FullName, stored.GetLogs().SelectMany(x => x.Modifications).Single(x => x.FullRecId == fullRecId).Modifications.Single().TypeId);
            }
        }

        [Fact]
        public void TaskLogicServiceChangesStatusPerformerAndCommentAndLogsEachChangeOnce()
        {
            using (var c = Build())
            {
                var file = NewFile(c);
                var component = AddTask(file, "Проверить");
                var task = (HostTask)component.Data;
                var service = c.Resolve<TaskLogicService>();
                var boris = HostUsers.Boris();

                // Each service call returns true when it changes the value and false when the new
                // value already matches. A status equal by Key, a second HostUsers.Boris()
                // instance or the same comment text all count as no change.
                Assert.True(service.ChangeStatus(task, component, StatusItem.InWork));
                Assert.False(service.ChangeStatus(task, component, new StatusItem { Key = "InWork" }));
                Assert.True(service.ChangePerformer(task, component, boris));
                Assert.False(service.ChangePerformer(task, component, HostUsers.Boris()));
                Assert.True(service.ChangeComment(task, component, "срочно"));
                Assert.False(service.ChangeComment(task, component, "срочно"));

                Assert.Equal(StatusItem.InWork, task.Status);
                Assert.Same(boris, task.Performer);
                Assert.Equal("срочно", task.Comment);
                var logged = file.LogRecord[component.GetFullRecId()].Modifications;
                // Each successful change is logged once, in call order, under the component's full
                // record id.
                Assert.Equal(new[] { typeof(StatusChanged), typeof(TaskAssigned), typeof(TaskCommentChanged) }.Select(x => x.FullName), logged.Select(x => x.TypeId));
                var comment = Assert.Single(file.GetComments());
                // The comment change also adds one file comment by the container's user. Its body
                // gives the task title, then a newline and the text.
                Assert.Equal("Оставил примечание к задаче Проверить : \nсрочно", comment.Body);
                Assert.Equal(HostUsers.Anna().UserName, comment.Author.UserName);
            }
        }

        [Theory]
        [InlineData("Opened", false, false)]
        [InlineData("InWork", false, true)]
        [InlineData("Completed", true, false)]
        [InlineData("Canceled", true, false)]
        public void StatusIsClosedOnlyInAFinalStateAndEqualByKey(string key, bool closed, bool inProgress)
        {
            // Only Completed and Canceled are closed, and only InWork is in progress. Equality
            // uses the Key alone, so a different Description still compares equal, and ToString
            // gives the Description.
            var status = new[] { StatusItem.Opened, StatusItem.InWork, StatusItem.Completed, StatusItem.Canceled }.Single(x => x.Key == key);
            Assert.Equal(closed, status.IsClosed);
            Assert.Equal(inProgress, status.InProgress);
            Assert.True(status == new StatusItem { Key = key, Description = "другое" });
            Assert.Equal(status.Description, status.ToString());
        }

        [Fact]
        public void RelatedItemsListTheComponentsOtherItemsAndOpenThemThroughTheMessenger()
        {
            using (var c = Build())
            {
                var file = NewFile(c);
                var component = AddTask(file, "Подписать");
                foreach (var name in new[] { "a.txt", "b.txt" })
                    file.GetAttachments().Ensure<Attachment>(name).Name = name;
                var messenger = new HostUiMessenger();

                // The view model is built for the task component with a.txt as the current item.
                // Its attachment list holds the other attachment, b.txt, and its task list holds
                // the component itself.
                var related = new RelatedItemsViewModel(component, file.GetAttachments().GetFullEntryId("a.txt"), messenger);

                var other = Assert.Single(related.RelatedAttachments);
                Assert.Equal("b.txt", other.Name);
                Assert.Equal("Подписать", Assert.Single(related.RelatedTasks).Name);
                Assert.Empty(related.RelatedForms);
                // Running an item's command sends one SelectFileItemMessage carrying that item's
                // full record id and the file id.
                other.Command.Execute(other);
                var sent = Assert.IsType<SelectFileItemMessage>(Assert.Single(messenger.Sent));
                Assert.Equal(file.GetAttachments().GetFullEntryId("b.txt"), sent.FullRecId);
                Assert.Equal(file.RecID, sent.FileId);

                var changed = new List<string>();
                related.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
                file.GetAttachments().Ensure<Attachment>("c.txt").Name = "c.txt";
                // Reset rebuilds the three lists from the file and raises PropertyChanged for each
                // list in this order. The new c.txt now appears next to b.txt.
                related.Reset(file);
                Assert.Equal(new[] { "RelatedAttachments", "RelatedForms", "RelatedTasks" }, changed);
                Assert.Equal(new[] { "b.txt", "c.txt" }, related.RelatedAttachments.Select(x => x.Name).OrderBy(x => x));
            }
        }

        [Fact]
        public void UserIsShownAsNameAndEmailOrEmptyWithoutUserInfo()
        {
            using (var c = Build())
            {
                var users = c.Resolve<Func<UserInfo, UserViewModel>>();
                var anna = HostUsers.Anna();

                Assert.Equal(anna.UserName + " <" + anna.Email + ">", users(anna).ToString());
                // Without user info, the name and e-mail are empty, but the " <" and ">" framing
                // stays.
                Assert.Equal(" <>", users(null).ToString());
            }
        }

        [Fact]
        public void RelayCommandRaisesCanExecuteChangedOnlyWhenTheAnswerChanges()
        {
            var can = true;
            var runs = 0;
            var changes = 0;
            // The answer goes true, true and then false across the CanExecute calls, and only two
            // CanExecuteChanged events are counted in total. The single Execute call runs the
            // action once.
            var command = new RelayViewModelCommand(() => runs++, () => can);
            command.CanExecuteChanged += (s, e) => changes++;

            command.CanExecute(null);
            command.CanExecute(null);
            can = false;
            Assert.False(command.CanExecute(null));
            command.Execute(null);

            Assert.Equal(2, changes);
            Assert.Equal(1, runs);
        }

        [Fact]
        public void DeleteComponentLogsTheTaskRemovalTakesTheComponentOutAndCommits()
        {
            using (var c = Build())
            {
                var file = NewFile(c);
                file.CommitChanges();
                var component = AddTask(file, "Удалить меня");
                file.CommitChanges();
                var fullRecId = component.GetFullRecId();

                // The delete command removes the component, logs a TaskRemoved entry and commits.
                // That is why no log record is pending afterwards and the rebuilt history shows no
                // component.
                c.Resolve<DefaultDeleteComponentCommand>().Execute(component);

                Assert.Empty(file.GetComponents());
                Assert.False(file.HasLogRecord);
                File stored;
                using (var history = c.Resolve<HistoricalFileBuilder>(new TypedParameter(typeof(string), file.RecID)))
                    stored = history.BuildFile(history.GetHistory());
                Assert.Empty(stored.GetComponents());
                // The removal is the last modification under the component's full record id, and
                // its view model shows the task's title.
                var removed = stored.GetLogs().SelectMany(x => x.Modifications).Single(x => x.FullRecId == fullRecId).Modifications.Last();
                Assert.Equal("Удалить меня", ((TaskRemovedViewModel)c.Resolve<IModificationTypeCollection>().GetByTypeId(removed.TypeId).GetViewModel(removed, stored)).Title);
            }
        }
    }
}
