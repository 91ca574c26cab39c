/*
 * Runs two searches in one container, then serves an HTTP API. Users are put into the user cache
 * and the search index, and a user section matches them by a name prefix. A file is saved with two
 * host-task components and built directly through the builder's job, so that the task section can
 * find tasks by a title prefix. Last, a temporary folder backs a notes HTTP API, and three
 * requests are passed through an in-memory host with a culture and a user name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Autofac;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Http;
using Veldario.SoltaVel.Modules.Api.Jobs;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example
{
    /// <summary>004: users and a file's tasks found by the search sections; a plug-in's module API served over HTTP.</summary>
    public static class ModulesApiSearchScenario
    {
        public static void Run()
        {
            var anna = HostUsers.Anna();
            var boris = HostUsers.Boris();
            // HostTaskComponent is added as a single-instance IFileComponent, so the container
            // knows the "host-task" component type used below.
            using (var container = Client.BuildContainer(anna, b => b.RegisterType<HostTaskComponent>().As<IFileComponent>().SingleInstance()))
            {
                // Each user is put into the repository cache under its RecId and into the
                // full-text index; the section below searches that index.
                foreach (var user in new[] { anna, boris })
                    container.Resolve<IRepositoryCache<UserInfo>>().Create(user.RecId, user);
                ((InMemorySearchIndex<UserInfo, FullTextSearchDocument>)container.Resolve<IIndexDocument<UserInfo, FullTextSearchDocument>>()).Add(new[] { anna, boris });
                var users = new DefaultSearchSection<UserInfo>(
                    container.Resolve<ISearchProvider<UserInfo, FullTextSearchArguments, FullTextSearchDocument>>(), new SearchSectionParameters(1, "Пользователи"));
                Console.WriteLine("004 search users \"Бор\": " + string.Join("; ", users.MatchAll("Бор", 0, 10).Cast<UserInfo>()));

                var file = container.Resolve<Veldario.SoltaVel.Modules.Api.Entities.File>();
                file.RecID = Guid.NewGuid().ToString("N");
                foreach (var title in new[] { "Согласовать договор", "Составить опись" })
                {
                    // Each task is assigned to the second user and wrapped in a component with
                    // type id "host-task".
                    var task = new HostTask { Title = title, Performer = boris };
                    var component = new Component { ComponentTypeId = "host-task", Data = task };
                    file.GetComponents().Add(component);
                    // The full record id is taken from the component only after the component is
                    // added to the file, and is then stored on the task.
                    task.FullRecId = component.GetFullRecId();
                }
                file.CommitChanges();
                ((IOneTimeJobPerformer)container.Resolve<IFileBuilder>()).Perform(new BuildFileJob { FileId = file.RecID });
                // The task section searches ComponentElementViewModelBase results, and each match
                // is printed as its name with its full record id.
                var section = new DefaultComponentSearchSection<HostTaskSearchArguments, TaskSearchDocument>(
                    container.Resolve<ISearchProvider<ComponentElementViewModelBase, HostTaskSearchArguments, TaskSearchDocument>>(), new SearchSectionParameters(2, "Задачи"));
                Console.WriteLine("004 search tasks \"Согл\": " + string.Join("; ", section.MatchAll("Согл", 0, 10).Cast<ComponentElementViewModelBase>().Select(x => x.Name + " (" + x.FullRecId + ")")));
            }

            // A randomly named folder under the temp path keeps the notes API away from any
            // existing files, and it is deleted recursively at the end.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            System.IO.File.WriteAllText(Path.Combine(folder, "note.txt"), "Заметка");
            var host = new InMemoryHttpHost(new IHttpApi[] { new NotesHttpApi(folder) });
            // The context carries the ru-RU culture and a UserName value that every request below
            // is handled with.
            var context = new InMemoryHttpContext(CultureInfo.GetCultureInfo("ru-RU"), new Dictionary<string, string> { { "UserName", "Анна" } });
            foreach (var request in new[] { "GET /notes/hello", "GET /notes/note", "POST /notes/admin" })
            {
                var output = new MemoryStream();
                // Each request string is split at its space into the HTTP method and the path.
                host.Handle(request.Split(' ')[0], request.Split(' ')[1], context, output);
                // CRLF pairs in the response become " | " so that each response prints on one
                // console line.
                Console.WriteLine("004 http " + request + ": " + Encoding.UTF8.GetString(output.ToArray()).Replace("\r\n", " | "));
            }
            Directory.Delete(folder, true);
        }
    }
}
