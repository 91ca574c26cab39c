/*
 * Subtype of TaskAttribute for a removed task, adding no members of its own.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class RemovedTaskAttribute : TaskAttribute
    {
    }
}
