/*
 * Autofac module that registers five default folders as IFileFolder singletons: attachments,
 * participants, comments, components and the change log. Resolving IEnumerable<IFileFolder> yields
 * all of them, while a plain IFileFolder resolve returns the last one registered, LogFolder.
 */
using Autofac;


namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    /// <summary>
    /// Default folders module
    /// </summary>
    public class DefaultFoldersAutofacModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);
            builder.RegisterType<AttachmentsFolder>().As<IFileFolder>().SingleInstance();
            builder.RegisterType<ParticipantFolder>().As<IFileFolder>().SingleInstance();
            builder.RegisterType<BaseFolder<Comment>>().As<IFileFolder>().SingleInstance();
            builder.RegisterType<ComponentFolder>().As<IFileFolder>().SingleInstance();
            builder.RegisterType<LogFolder>().As<IFileFolder>().SingleInstance();
        }
    }
}
