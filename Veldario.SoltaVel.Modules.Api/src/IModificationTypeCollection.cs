namespace Veldario.SoltaVel.Modules.Api
{
    /// <summary>
    /// The known modification types, found by their type id.
    /// </summary>
    public interface IModificationTypeCollection
    {
        IModificationType GetByTypeId(string typeId);
    }
}
