/*
 * Fills a case file from the client's container with a title, an attribute, two attachments, a
 * participant, a comment and a note component with its log record, then commits it. The
 * serializer's bytes are decrypted to show the JSON, deserialized, and serialized again to check
 * the round trip.
 */
using System;
using System.Linq;
using System.Text;
using Autofac;
using Veldario.AttributeSource;
using Veldario.Example.Host;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Entities.Components;

namespace Veldario.Example
{
    /// <summary>004: a case file built by the client's container, committed, saved as JSON and read back.</summary>
    public static class ModulesApiCaseFileScenario
    {
        public static void Run()
        {
            var anna = HostUsers.Anna();
            using (var client = Client.Start(anna))
            {
                var container = client.Container;
                var file = container.Resolve<File>();
                // The "N" format gives 32 hex digits without hyphens.
                file.RecID = Guid.NewGuid().ToString("N");
                file.CommonInfo.Title = "Заявка на пропуск";
                file.Attributes.ExtendAttribute("срочно");
                foreach (var name in new[] { "заявление.txt", "паспорт.txt" })
                {
                    var attachment = container.Resolve<Attachment>();
                    attachment.Name = name;
                    attachment.Bytes = new ByteArrayStreamSource(Encoding.UTF8.GetBytes("текст " + name));
                    file.GetAttachments().Add(attachment);
                }
                file.EnsureParticipant(HostUsers.Boris());
                file.GetComments().Add(new Comment { Author = anna, AddedDate = DateTime.Now, Body = "Документы приложены" });
                var component = new Component { ComponentTypeId = "note", Data = new Note { Id = Guid.NewGuid(), Text = "пропуск на 3 дня" } };
                file.GetComponents().Add(component);
                // The log record's data holds the same Note object as the component.
                component.AddLogRecord(new Modification { TypeId = "note-added", DefaultText = "Добавлена заметка", Data = { Value = component.Data } });
                file.CommitChanges();

                var serializer = container.Resolve<IDataSerializer<File>>();
                var crypto = container.Resolve<ICryptography>();
                var bytes = serializer.SerializeObject(file);
                // SerializeObject returns bytes that must go through ICryptography.Decrypt before
                // they read as UTF-8 JSON; DeserializeObject takes those same undecrypted bytes.
                var json = Encoding.UTF8.GetString(crypto.Decrypt(bytes));
                Console.WriteLine("004 case file JSON (kept encrypted by the caller's cryptography, decrypted here):");
                Console.WriteLine(json);
                var loaded = serializer.DeserializeObject(bytes);
                // "same JSON" is True only when reading back and serializing again gives exactly
                // the first decrypted text, so any field lost or changed in the round trip shows
                // as False.
                Console.WriteLine("004 read back: " + loaded.CommonInfo.Title + "; " + string.Join("; ", loaded.GetAttachments().Select(x => x.Name + " = " + Encoding.UTF8.GetString(x.Bytes.GetBytes()))) +
                    "; same JSON " + (Encoding.UTF8.GetString(crypto.Decrypt(serializer.SerializeObject(loaded))) == json));
            }
        }
    }
}
