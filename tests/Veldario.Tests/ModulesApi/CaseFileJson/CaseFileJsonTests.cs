/*
 * Round-trips case-file entities and checks their change tracking, using containers built by
 * Client.BuildContainer. A whole File goes through the container's IDataSerializer, whose output
 * is decrypted with ICryptography before texts are compared. Attachments and items with attributes
 * go through plain Json.NET and their converters. The container's JsonSerializerSettings build
 * objects from registrations or from constructors. Other tests trace item states as items are
 * added, committed, removed, re-added or changed, and show how CommonInfoChanged follows attribute
 * sources.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Autofac;
using Newtonsoft.Json;
using Veldario.AttributeSource;
using Veldario.AttributeSource.Json;
using Veldario.Example;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;
using Xunit;

namespace Veldario.Tests.ModulesApi.CaseFileJson
{
    public class CaseFileJsonTests
    {
        /// <summary>
        /// A plain settable type, used as an attribute, as component data and, in the settings
        /// tests, as a type the container can be given a registration for.
        /// </summary>
        public class Stamp
        {
            public string Number { get; set; }
            public int Sheets { get; set; }
        }

        /// <summary>
        /// Has no parameterless constructor and a get-only Number, so reading it requires passing
        /// Number through the constructor.
        /// </summary>
        public class Sheet
        {
            public Sheet(string number) { Number = number; }
            public string Number { get; }
            public IEnumerable<string> Pages { get; set; }
        }

        /// <summary>
        /// A bare FileItemWithAttributes subclass that is read and written by
        /// FileItemWithAttributesJsonConverter.
        /// </summary>
        [JsonConverter(typeof(FileItemWithAttributesJsonConverter))]
        public class Sticker : FileItemWithAttributes
        {
        }

        [Fact]
        public void CaseFileSavedByTheDataSerializerReadsBackEqual()
        {
            var anna = HostUsers.Anna();
            using (var container = Client.BuildContainer(anna))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-6";
                file.CommonInfo.Title = "Заявка";
                file.Attributes.ExtendAttribute("срочно");
                file.Attributes.ExtendAttribute(new Stamp { Number = "В-17", Sheets = 3 });
                foreach (var name in new[] { "скан.pdf", "опись.txt" })
                {
                    var attachment = container.Resolve<Attachment>();
                    attachment.Name = name;
                    attachment.Title = "Вложение " + name;
                    attachment.Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("байты " + name));
                    attachment.Attributes.ExtendAttribute(name.Length);
                    file.GetAttachments().Add(attachment);
                }
                file.EnsureParticipant(HostUsers.Boris()).ReadCount = 2;
                file.GetComments().Add(new Comment { Author = anna, Body = "Проверено", AddedDate = new DateTime(2026, 12, 14, 10, 0, 0) });
                var component = new Component { ComponentTypeId = "stamp", Data = new Stamp { Number = "К-1", Sheets = 5 } };
                file.GetComponents().Add(component);
                component.AddLogRecord(new Modification { TypeId = "stamp-set", DefaultText = "Штамп", Data = { Value = new Stamp { Number = "К-1" } } });
                // Committing before serializing is what makes the loaded copy an existing file
                // whose items are all Unchanged.
                file.CommitChanges();

                var serializer = container.Resolve<IDataSerializer<File>>();
                var json = serializer.SerializeObject(file);
                var loaded = serializer.DeserializeObject(json);

                var crypto = container.Resolve<ICryptography>();
                // Both serializations are decrypted and compared as text, so the check is on
                // content: a second save of the loaded file must give the same JSON.
                Assert.Equal(Encoding.UTF8.GetString(crypto.Decrypt(json)), Encoding.UTF8.GetString(crypto.Decrypt(serializer.SerializeObject(loaded))));
                Assert.True(loaded.IsExisting);
                Assert.False(loaded.CommonInfoChanged);
                Assert.Equal(new object[] { "file-6", "Заявка", "срочно", "В-17" },
                    new object[] { loaded.RecID, loaded.CommonInfo.Title, loaded.Attributes.GetAttribute<string>(), loaded.Attributes.GetAttribute<Stamp>().Number });
                var attachment2 = loaded.GetAttachmentById("скан.pdf");
                // The int attribute was the name's length, and "скан.pdf" has 8 characters.
                Assert.Equal(new object[] { 8, "байты скан.pdf" }, new object[] { attachment2.Attributes.GetAttribute<int>(), Encoding.UTF8.GetString(attachment2.Bytes.GetBytes()) });
                Assert.Equal(2, Assert.Single(loaded.GetParticipants()).ReadCount);
                Assert.Equal("Проверено", Assert.Single(loaded.GetComments()).Body);
                Assert.Equal(5, ((Stamp)Assert.Single(loaded.GetComponents()).Data).Sheets);
                // Log modifications are grouped by the full record id of the item they describe,
                // so the component's entry is found through its GetFullRecId.
                var modification = loaded.GetLogs().SelectMany(x => x.Modifications).Single(x => x.FullRecId == component.GetFullRecId()).Modifications.Single();
                Assert.Equal("К-1", ((Stamp)modification.Data.Value).Number);
                var items = loaded.Folders.SelectMany(x => x.Cast<FileItem>()).ToList();
                Assert.Equal(6, items.Count);
                // Every item read back in every folder carries the owning file's id and the
                // Unchanged state.
                Assert.All(items, x => Assert.Equal(new object[] { "file-6", FileItemValueState.Unchanged }, new object[] { x.FileId, x.ItemState }));
            }
        }

        [Fact]
        public void AttachmentReadAloneComesFromTheClientsContainer()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var attachment = container.Resolve<Attachment>();
                attachment.RecId = "a.txt";
                attachment.Name = "a.txt";
                attachment.Attributes.ExtendAttribute("проверено");

                // The serializer is called without settings. The loaded attributes still use the
                // exact IAttributeResolver instance this container gives out.
                var loaded = JsonConvert.DeserializeObject<Attachment>(JsonConvert.SerializeObject(attachment));

                Assert.Equal("a.txt", loaded.Name);
                Assert.Equal("проверено", loaded.Attributes.GetAttribute<string>());
                Assert.Same(container.Resolve<IAttributeResolver>(), loaded.Attributes.AttributeResolver);
            }
        }

        [Fact]
        public void AttachmentsInAListReadBackEach()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                // Each attachment comes from the container and uses its file name as both RecId
                // and Name.
                var attachments = new[] { "a.txt", "b.txt", "c.txt" }.Select(x => { var a = container.Resolve<Attachment>(); a.RecId = x; a.Name = x; return a; }).ToList();

                var loaded = JsonConvert.DeserializeObject<List<Attachment>>(JsonConvert.SerializeObject(attachments));

                Assert.Equal(new[] { "a.txt", "b.txt", "c.txt" }, loaded.Select(x => x.Name));
            }
        }

        [Fact]
        public void ItemWithAttributesReadThroughItsConverterComesBackStored()
        {
            var sticker = new Sticker { RecId = "s1" };
            sticker.Attributes.ExtendAttribute("красный");

            var loaded = new Sticker();
            // A fresh Sticker is filled through its converter. It must take the stored RecId and
            // attribute and end up Unchanged, as a stored item.
            loaded.PopulateViaConverter(JsonConvert.SerializeObject(sticker), new JsonSerializerSettings());

            Assert.Equal(new object[] { "s1", "красный", FileItemValueState.Unchanged }, new object[] { loaded.RecId, loaded.Attributes.GetAttribute<string>(), loaded.ItemState });
        }

        [Fact]
        public void ContainersSerializerSettingsLookUpTheContainerAsOftenOnEachRead()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var settings = container.Resolve<JsonSerializerSettings>();
                var lookups = 0;
                // The handler counts every container lookup. Each read resets the counter so that
                // it measures one deserialization.
                container.ResolveOperationBeginning += (s, e) => lookups++;

                var counts = Enumerable.Range(0, 3).Select(_ => { lookups = 0; JsonConvert.DeserializeObject<Stamp>("{\"Number\":\"В-1\"}", settings); return lookups; }).ToList();

                // All three reads make the same number of lookups, so nothing is cached after the
                // first read.
                Assert.Equal(Enumerable.Repeat(counts[0], 3), counts);
            }
        }

        [Fact]
        public void ContainersSerializerSettingsTakeRegisteredObjectsFromTheContainerAndOthersFromTheirConstructors()
        {
            // The extra registration builds Stamp with Sheets 9. Since the JSON never sets Sheets,
            // a 9 proves the object came from the container.
            using (var container = Client.BuildContainer(HostUsers.Anna(), b => b.Register(x => new Stamp { Sheets = 9 })))
            {
                var settings = container.Resolve<JsonSerializerSettings>();

                var stamp = JsonConvert.DeserializeObject<Stamp>("{\"Number\":\"В-1\"}", settings);
                // Sheet is not registered, so it is built through its constructor, which receives
                // "Л-2", and then Pages is set.
                var sheet = JsonConvert.DeserializeObject<Sheet>("{\"Number\":\"Л-2\",\"Pages\":[\"1\",\"2\"]}", settings);

                Assert.Equal(new object[] { "В-1", 9, "Л-2", "1,2" }, new object[] { stamp.Number, stamp.Sheets, sheet.Number, string.Join(",", sheet.Pages) });
            }
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, false)]
        [InlineData(true, true)]
        public void RemovedNewItemDisappearsAndRemovedStoredOneIsHiddenAndMarkedRemoved(bool stored, bool sameAgain)
        {
            // Three cases: a new comment removed and re-added, a stored comment removed and
            // re-added as the same instance, and a stored comment removed and re-added as a new
            // instance with the same RecId.
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                var comments = file.GetComments();
                var comment = new Comment { Body = "первый" };
                comments.Add(comment);
                if (stored) file.CommitChanges();
                Assert.Equal(stored ? FileItemValueState.Unchanged : FileItemValueState.Created, comment.ItemState);

                // A comment that was never stored leaves the collection entirely and stays Created
                // with no Collection. A stored one is hidden from enumeration but stays findable
                // by RecId, is listed in ModifiedItems as Removed, and keeps its Collection.
                comments.Remove(comment);

                Assert.Empty(comments);
                Assert.Equal(stored, comments.Contains(comment.RecId));
                Assert.Equal(stored ? new[] { comment } : new Comment[0], comments.ModifiedItems.Cast<Comment>());
                Assert.Equal(stored ? FileItemValueState.Removed : FileItemValueState.Created, comment.ItemState);
                Assert.Equal(stored ? comments : null, comment.Collection);

                var again = sameAgain ? comment : new Comment { RecId = comment.RecId, Body = "второй" };
                // Re-adding under the same RecId gives a single visible item. A stored one comes
                // back as Changed; a new one stays Created.
                comments.Add(again);
                Assert.Equal(stored ? FileItemValueState.Changed : FileItemValueState.Created, again.ItemState);
                Assert.Same(again, Assert.Single(comments));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ComponentDataChangeMarksAStoredComponentChangedAndANewOneStaysCreated(bool stored)
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                var component = new Component { ComponentTypeId = "stamp" };
                file.GetComponents().Add(component);
                if (stored) file.CommitChanges();

                // Setting Data is enough to change the state: Changed after a commit, Created
                // before one. Either way the component is the only modified item.
                component.Data = new Stamp { Number = "К-2" };

                Assert.Equal(stored ? FileItemValueState.Changed : FileItemValueState.Created, component.ItemState);
                Assert.Same(component, Assert.Single(file.GetComponents().ModifiedItems.Cast<Component>()));
            }
        }

        [Fact]
        public void ReplacedAttributeSourceMarksCommonInfoChangedAndOnlyTheNewSourceIsFollowed()
        {
            using (var container = Client.BuildContainer(HostUsers.Anna()))
            {
                var file = container.Resolve<File>();
                file.RecID = "file-1";
                file.CommitChanges();
                // The old source is kept so the test can show that edits to it no longer count
                // once it is replaced.
                var old = file.CommonInfo.Attributes;

                var replacement = new JsonSerializableAttributeSource();
                replacement.ExtendAttribute("первый");
                file.CommonInfo.Attributes = replacement;
                Assert.True(file.CommonInfoChanged);
                // Replacing the source marked the info changed. The commit clears the flag, so
                // only edits made after this point are measured.
                file.CommitChanges();

                old.ExtendAttribute("старый");
                Assert.False(file.CommonInfoChanged);
                replacement.ExtendAttribute("новый");
                Assert.True(file.CommonInfoChanged);
            }
        }
    }
}
