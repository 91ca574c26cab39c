/*
 * Modification type for deleting a participant. Create stamps the inherited TypeId and stores the
 * user name, and GetViewModel wraps the record in its view model.
 */
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes;
using Veldario.SoltaVel.Modules.Api.ModificationTypes.ViewModel;

namespace Veldario.SoltaVel.Modules.Api.ModificationTypes
{
    public class DeleteParticipantModified : ModificationTypeBase, IModificationType
    {
        public Modification Create(string userName)
        {
            // The nested initializer sets Value on the Data object that Modification already holds
            // rather than creating a new one.
            return new Modification { TypeId = TypeId, Data = { Value = new ParticipantModifyAttribute { UserName = userName } } };
        }

        public object GetViewModel(Modification modification, File file)
        {
            return new DeleteParticipantModifiedViewModel(modification, null);
        }
    }
}
