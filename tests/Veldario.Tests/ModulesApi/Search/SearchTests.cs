/*
 * Sets up a container with three users, stores them in the repository cache and adds them to both
 * user indexes. The tests then check search from end to end: converting users to search documents,
 * paging a search section over the full-text index, filtering by expression and turning hits with
 * transforms. They also find file revisions and task components after a file is committed and
 * rebuilt by a one-time build job. Each test gets a fresh container from the constructor, which
 * Dispose drops, so indexed users and files do not carry over between tests.
 */
using System;
using System.Linq;
using Autofac;
using Newtonsoft.Json;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.DefaultImpl;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Veldario.SoltaVel.Modules.Api.Jobs;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;
using Veldario.SoltaVel.Modules.Api.Search;
using Xunit;

namespace Veldario.Tests.ModulesApi.Search
{
    public class SearchTests : IDisposable
    {
        private readonly IContainer container;
        /// <summary>
        /// Ann is the only user with a role and an e-mail, and Bob the only one with an
        /// organisation; the tests below rely on these differences to tell which fields reach the
        /// documents, sections and filters.
        /// </summary>
        private readonly UserInfo ann = new UserInfo { RecId = "u1", UserName = "Ann Lee", Email = "ann@example.org", Role = UserRole.Administrator };
        private readonly UserInfo bob = new UserInfo { RecId = "u2", UserName = "Bob", Organisation = "Anders & Co" };
        private readonly UserInfo anton = new UserInfo { RecId = "u3", UserName = "Anton" };

        public SearchTests()
        {
            // Registers the host's task component as a file component, one instance per container,
            // so files built in these tests can carry task components.
            container = Client.BuildContainer(HostUsers.Anna(), b => b.RegisterType<HostTaskComponent>().As<IFileComponent>().SingleInstance());
            var users = new[] { ann, bob, anton };
            // Search filters below return these very objects, as Assert.Same checks, so hits come
            // back through this cache rather than as copies made by the index.
            foreach (var user in users)
                container.Resolve<IRepositoryCache<UserInfo>>().Create(user.RecId, user);
            Index<FullTextSearchDocument>().Add(users);
            Index<UserGroupSearchDocument>().Add(users);
        }

        public void Dispose() => container.Dispose();

        /// <summary>
        /// Casts to the in-memory index to reach Add and Documents; an InvalidCastException here
        /// means the container registers another index type for that document.
        /// </summary>
        private InMemorySearchIndex<UserInfo, T> Index<T>() where T : ISearchDocument =>
            (InMemorySearchIndex<UserInfo, T>)container.Resolve<IIndexDocument<UserInfo, T>>();

        [Fact]
        public void UsersAreIndexedByTheirTwoDocumentsAndFoundByTheSectionThroughTheCache()
        {
            var withRole = container.Resolve<IDocumentConverter<UserInfo, UserGroupSearchDocument>>().Convert(ann);
            // The role comes through as its integer value, 1 for Administrator, and the words
            // carry both the name and the e-mail.
            Assert.Equal(("u1", "Ann Lee", "Ann Lee  ann@example.org ", 1), (withRole.RecId, withRole.SortKey, withRole.Words, withRole.Role));
            // Each document type has its own index: the full-text index holds documents that are
            // not of the group document type.
            Assert.IsNotType<UserGroupSearchDocument>(Index<FullTextSearchDocument>().Documents.First());
            // The converter exposes the index it feeds, and that is the very instance the
            // container hands out for the same document type.
            Assert.Same(Index<FullTextSearchDocument>(), container.Resolve<IDocumentConverter<UserInfo, FullTextSearchDocument>>().Index);

            var section = new DefaultSearchSection<UserInfo>(
                container.Resolve<ISearchProvider<UserInfo, FullTextSearchArguments, FullTextSearchDocument>>(), new SearchSectionParameters(1, "Users"));
            // "An" finds Ann and Anton but not Bob, although Bob's organisation begins with it;
            // the last two arguments skip and take, so (1, 1) leaves only the second hit, Anton.
            Assert.Equal(new[] { ann, anton }, section.MatchAll("An", 0, 10).Cast<UserInfo>());
            Assert.Equal(new[] { anton }, section.MatchAll("An", 1, 1).Cast<UserInfo>());
            // "Co" occurs only in Bob's organisation, so the empty result shows this section does
            // not match on organisation.
            Assert.Empty(section.MatchAll("Co", 0, 10));
        }

        /// <summary>A task component as the task plug-in adds it; the task is known by the component's full id.</summary>
        private static Component AddTask(File file, string title, UserInfo performer = null)
        {
            // The full id is read from the component only after Add, and the task keeps it so that
            // a search hit can be matched back to its component, as the next test checks.
            var task = new HostTask { Title = title, Performer = performer };
            var component = new Component { ComponentTypeId = "host-task", Data = task };
            file.GetComponents().Add(component);
            task.FullRecId = component.GetFullRecId();
            return component;
        }

        [Fact]
        public void RebuiltFileIsFoundByItsRevisionAndItsTasksByTheComponentSection()
        {
            var file = container.Resolve<File>();
            file.RecID = "file-1";
            // Only this first task has a performer; the three-word query at the end of the test
            // relies on that.
            AddTask(file, "Согласовать договор", HostUsers.Boris());
            AddTask(file, "Составить опись");
            var last = AddTask(file, "Согласовать опись");
            // The build job runs on the file's id after the commit, and the file is then read back
            // from the cache; both searches below work on that rebuilt instance, not on the local
            // object.
            file.CommitChanges();
            ((IOneTimeJobPerformer)container.Resolve<IFileBuilder>()).Perform(new BuildFileJob { FileId = file.RecID });

            var rebuilt = container.Resolve<IRepositoryCache<File>>().Read(file.RecID);
            ((InMemorySearchIndex<File, FileRevisionDocument>)container.Resolve<IIndexDocument<File, FileRevisionDocument>>()).Add(new[] { rebuilt });
            // The filter pairs the rebuilt file's revision with an upper bound of its modification
            // time, so the single hit must be the rebuilt instance itself.
            var revisions = container.Resolve<ISearchProvider<File, FileRevisionSearchArguments, FileRevisionDocument>>().BuildFilter("Revisions", "IconFile",
                (a, d) => d.Revision == a.Revision && d.TimeStamp <= a.To, new FileRevisionSearchArguments { Revision = rebuilt.Revision, To = rebuilt.ModifiedAt });
            Assert.Same(rebuilt, revisions.MatchAll().Single());

            var section = new DefaultComponentSearchSection<HostTaskSearchArguments, TaskSearchDocument>(
                container.Resolve<ISearchProvider<ComponentElementViewModelBase, HostTaskSearchArguments, TaskSearchDocument>>(), new SearchSectionParameters(2, "Tasks"));
            // Two of the three titles hold the search word; skipping the first of them leaves only
            // the task that was added last.
            var found = section.MatchAll("Согласовать", 1, 5).Cast<HostItemViewModel>().Single();
            Assert.Equal(("Согласовать опись", last.GetFullRecId()), (found.Name, found.FullRecId));
            // The view model's file is the cached rebuilt file, not the object the test built.
            Assert.Same(rebuilt, found.FileItem.File);
            // The longer query leaves only the first task, the one with a performer.
            Assert.Equal(new[] { "Согласовать договор" }, section.MatchAll("Согласовать договор Борис", 0, 5).Cast<HostItemViewModel>().Select(x => x.Name));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ComponentDataIsReadBackWhenTheFileIsRebuilt(bool array)
        {
            var file = container.Resolve<File>();
            file.RecID = "file-2";
            // One case stores a plain string array and the other a task object, so both kinds of
            // component data go through the commit and rebuild.
            var data = array ? (object)new[] { "опись", "договор" } : new HostTask { Title = "опись" };
            file.GetComponents().Add(new Component { ComponentTypeId = "host-task", Data = data });
            file.CommitChanges();
            ((IOneTimeJobPerformer)container.Resolve<IFileBuilder>()).Perform(new BuildFileJob { FileId = file.RecID });

            var read = container.Resolve<IRepositoryCache<File>>().Read(file.RecID).GetComponents().Single().Data;
            // Comparing the serialized JSON checks the content of the read-back data, not its
            // identity, for both the array and the task.
            Assert.Equal(JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(read));
        }

        [Fact]
        public void TasksReadBackOnARebuildKeepTheirOwnStatusesInTheSearch()
        {
            var file = container.Resolve<File>();
            file.RecID = "file-3";
            AddTask(file, "Составить опись");
            ((HostTask)AddTask(file, "Согласовать опись").Data).Status = StatusItem.Completed;
            file.CommitChanges();
            ((IOneTimeJobPerformer)container.Resolve<IFileBuilder>()).Perform(new BuildFileJob { FileId = file.RecID });

            // Ordered by title, the completed task comes first; the other task, whose status was
            // never set, reads back as Opened.
            var read = container.Resolve<IRepositoryCache<File>>().Read(file.RecID).GetComponents().Select(x => (HostTask)x.Data).OrderBy(x => x.Title);
            Assert.Equal(new[] { "Completed", "Opened" }, read.Select(x => x.Status.Key));
            var index = (InMemorySearchIndex<ComponentElementViewModelBase, TaskSearchDocument>)container.Resolve<IIndexDocument<ComponentElementViewModelBase, TaskSearchDocument>>();
            // The task index holds just the two documents, and ordered by words the completed
            // task's document comes first and is the only one marked closed.
            Assert.Equal(new[] { true, false }, index.Documents.OrderBy(x => x.Words).Select(x => x.IsClosed));
        }

        [Fact]
        public void FilterBuiltFromAnExpressionRunsWithTheGivenArguments()
        {
            var provider = container.Resolve<ISearchProvider<UserInfo, UserGroupSearchArguments, UserGroupSearchDocument>>();
            // The arguments object supplies the role the expression compares against, so the same
            // expression can serve any role.
            var filter = provider.BuildFilter("Administrators", "IconUser", (a, d) => d.Role == a.Role,
                new UserGroupSearchArguments { Role = (int)UserRole.Administrator });
            // Only Ann has the Administrator role.
            Assert.Equal(1, filter.Count());
            Assert.Same(ann, filter.MatchAll().Single());

            // Role is left unset here, so it stays 0 and matches Bob and Anton; Count reports
            // both, while Take = 1 limits MatchAll to one hit, and Bob comes first.
            filter = provider.BuildFilter("Users", "IconUser", provider.GetQueryFactory((a, d) => d.Role == a.Role), new UserGroupSearchArguments { Take = 1 });
            Assert.Equal(2, filter.Count());
            Assert.Same(bob, filter.MatchAll().Single());
        }

        [Fact]
        public void HitsAreTurnedByTheTransformGiven()
        {
            var provider = container.Resolve<ISearchProvider<UserInfo, FullTextSearchArguments, FullTextSearchDocument>>();
            // The expression compares each document against the arguments given to the MatchAll
            // call.
            var query = provider.GetQueryFactory((a, d) => d.Words.StartsWith(a.SearchString));
            var args = new FullTextSearchArguments { SearchString = "Bob" };

            // With no transform the hit is the document itself; the convert transform to the same
            // type returns that very instance, a custom transform maps it to any value, and
            // converting to an unrelated type fails with a cast exception.
            var document = provider.MatchAll(args, query, NoSearchResultTransform<FullTextSearchDocument>.Default).Single();
            Assert.Same(document, provider.MatchAll(args, query, ConvertSearchResultTransform<FullTextSearchDocument, FullTextSearchDocument>.Default).Single());
            Assert.Equal("u2 Bob", provider.MatchAll(args, query, new SearchResultTransform<FullTextSearchDocument, string>(d => d.RecId + " " + d.SortKey)).Single());
            Assert.Throws<InvalidCastException>(() => ConvertSearchResultTransform<FullTextSearchDocument, UserInfo>.Default.Transform(document));
        }
    }
}
