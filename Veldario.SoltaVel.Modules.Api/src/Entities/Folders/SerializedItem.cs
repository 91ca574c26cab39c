/*
 * Pairs an entity id with a source of that entity's serialized bytes.
 */
namespace Veldario.SoltaVel.Modules.Api.Entities.Folders
{
    public class SerializedItem
    {
        public string EntityId { get; set; }

        public IStreamSource Bytes { get; set; }
    }
}
