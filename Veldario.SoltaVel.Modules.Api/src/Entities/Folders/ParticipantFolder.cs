/*
 * Folder for a file's participants. It builds ParticipantCollection instances with its id
 * generator. It reports the folder name stored in ParticipantCollection.ParticipantFolder, so the
 * folder and the collection share one value.
 */
using Veldario.SoltaVel.Modules.Api.Entities.Folders;
using Autofac;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    /// <summary>
    /// Фолдер участников процесса
    /// </summary>
    public class ParticipantFolder : BaseFolder<Participant>
    {
        public ParticipantFolder(IIdGenerator<Participant> idGenerator, ISignCryptography signCryptography, IContainer container)
            : base(idGenerator, signCryptography, container)
        {
        }

        public override string Title
        {
            get { return "Участники дела"; }
        }

        public override FileItemsCollection CreateCollection(File file)
        {
            return new ParticipantCollection(file, this, IdGenerator);
        }

        /// <summary>
        /// Read from the collection's static field rather than a literal, so both classes use the
        /// same name.
        /// </summary>
        public override string FolderName
        {
            get { return ParticipantCollection.ParticipantFolder; }
        }
    }
}
