/*
 * FileCreated builds a file-creation modification that carries the given title and maps it to
 * FileCreatedViewModel. KnownModificationTypesModule registers it and fifteen other modification
 * types in an Autofac container. Each is one shared instance, exposed both by its own class and as
 * IModificationType.
 */
using Autofac;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class FileCreated : ModificationTypeBase, IModificationType
    {
        /// <summary>
        /// The new Modification gets this type's TypeId and a CreatedFileAttribute holding the
        /// title unchanged, null included.
        /// </summary>
        public Modification Create(string title)
        {
            var modification = new Modification
            {
                TypeId = TypeId
            };
            modification.Data.Value = new CreatedFileAttribute
            {
                Title = title
            };
            return modification;
        }

        /// <summary>
        /// The file argument is not used.
        /// </summary>
        public object GetViewModel(Modification modification, Entities.File file)
        {
            return new FileCreatedViewModel(modification);
        }
    }

    public class KnownModificationTypesModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            // Once As is called, Autofac exposes only the listed services. As of the class itself
            // keeps each type resolvable by class, and As IModificationType puts it among all
            // IModificationType registrations. SingleInstance gives one shared object per
            // container. A type left out here cannot be resolved as IModificationType through this
            // module.
            builder.RegisterType<FileCreated>().As<FileCreated>().As<IModificationType>().SingleInstance();
            builder.RegisterType<PropertyChanged>().As<PropertyChanged>().As<IModificationType>().SingleInstance();
            builder.RegisterType<StatusChanged>().As<StatusChanged>().As<IModificationType>().SingleInstance();
            builder.RegisterType<TaskCommentChanged>().As<TaskCommentChanged>().As<IModificationType>().SingleInstance();
            builder.RegisterType<AddFileComment>().As<AddFileComment>().As<IModificationType>().SingleInstance();
            builder.RegisterType<AttachmentAdd>().As<AttachmentAdd>().As<IModificationType>().SingleInstance();
            builder.RegisterType<AddParticipantModified>().As<AddParticipantModified>().As<IModificationType>().SingleInstance();
            builder.RegisterType<DeleteParticipantModified>().As<DeleteParticipantModified>().As<IModificationType>().SingleInstance();
            builder.RegisterType<AttachmentModified>().As<AttachmentModified>().As<IModificationType>().SingleInstance();
            builder.RegisterType<AttachmentRemoved>().As<AttachmentRemoved>().As<IModificationType>().SingleInstance();
            builder.RegisterType<FormCreated>().As<FormCreated>().As<IModificationType>().SingleInstance();
            builder.RegisterType<FormRemoved>().As<FormRemoved>().As<IModificationType>().SingleInstance();
            builder.RegisterType<TaskCreated>().As<TaskCreated>().As<IModificationType>().SingleInstance();
            builder.RegisterType<TaskRemoved>().As<TaskRemoved>().As<IModificationType>().SingleInstance();
            builder.RegisterType<TaskAssigned>().As<TaskAssigned>().As<IModificationType>().SingleInstance();
            builder.RegisterType<SignAttachFile>().As<SignAttachFile>().As<IModificationType>().SingleInstance();
        }
    }
}
