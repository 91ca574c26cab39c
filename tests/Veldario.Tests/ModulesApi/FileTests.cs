/*
 * Checks File entities resolved from a client container. A new file starts with its folders and a
 * creation log record by the current user, gets an identificator when first committed, and flags
 * CommonInfoChanged when its title or attributes change after a commit.
 */
using System.Linq;
using Autofac;
using Veldario.AttributeSource;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Jobs;
using Veldario.SoltaVel.Modules.Api.ModificationTypes;
using Veldario.SoltaVel.Modules.Api.Modules;
using Xunit;

namespace Veldario.Tests.ModulesApi
{
    public class FileTests
    {
        [Fact]
        public void NewFileFromTheClientContainerHasItsFoldersAndCreationRecord()
        {
            var user = HostUsers.Anna();
            using (var container = Client.BuildContainer(user))
            {
                var file = container.Resolve<File>();

                // With ordinal ordering, the capitalized folder names sort before the lower-case
                // ones.
                Assert.Equal(new[] { "Comment", "Component", "LogRecord", "attachments", "participants" },
                    file.Folders.Select(x => x.FolderName).OrderBy(x => x, System.StringComparer.Ordinal));
                // A new file already holds exactly one log record, written by the container's user
                // and holding one FileCreated modification. The file's creation info takes its
                // author and time from this record.
                var record = Assert.Single(file.GetLogs());
                Assert.Same(user, record.Author);
                var created = Assert.Single(record.Modifications.SelectMany(x => x.Modifications));
                Assert.Equal(typeof(FileCreated).FullName, created.TypeId);
                Assert.Same(user, file.CommonInfo.CreatedBy);
                Assert.Equal(record.CreatedAt, file.CommonInfo.CreatedAt);
                // The file does not exist in storage until CommitChanges is called.
                Assert.False(file.IsExisting);
            }
        }

        [Fact]
        public void CommittedNewFileGetsAnIdentificatorOfItsUser()
        {
            var user = HostUsers.Anna();
            using (var container = Client.BuildContainer(user))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                file.CommitChanges();

                // The identificator is digits, then " - ", then the committing user's RecId.
                // Running the build job and reading the file back from the repository must give
                // the same value.
                Assert.Matches("^[0-9]+ - " + user.RecId + "$", file.CommonInfo.Identificator);
                ((IOneTimeJobPerformer)container.Resolve<IFileBuilder>()).Perform(new BuildFileJob { FileId = "file-1" });
                Assert.Equal(file.CommonInfo.Identificator, container.Resolve<IRepository<File>>().Read("file-1").CommonInfo.Identificator);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CommonInfoChangedTurnsTrueWhenTheTitleOrAnAttributeChanges(bool title)
        {
            // Committing first clears the flag, so the check shows that a single title or
            // attribute change sets it again.
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                file.CommitChanges();
                Assert.False(file.CommonInfoChanged);

                if (title) file.CommonInfo.Title = "Заявка";
                else file.Attributes.ExtendAttribute("срочно");

                Assert.True(file.CommonInfoChanged);
            }
        }
    }
}
