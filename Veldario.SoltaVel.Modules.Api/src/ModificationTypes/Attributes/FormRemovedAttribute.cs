/*
 * Marks a form removal; FormRemoved sets its Title, which comes from FormAttribute.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class FormRemovedAttribute : FormAttribute
    {
    }
}
