/*
 * Plain data holders. UniqueAttribute carries only a RecId; ComponentTag adds an element id and a
 * type id, copying the type id from a template component when built from one.
 */
namespace Veldario.SoltaVel.Modules.Api.Entities.Attributes
{
    public class UniqueAttribute
    {                
        public string RecId { get; set; }
    }

    public class ComponentTag : UniqueAttribute
    {
        public ComponentTag()
        {
            
        }

        public ComponentTag(FileTemplateComponent component)
        {
            TypeId = component.TypeId;
        }

        public string ElementId { get; set; }
        public string TypeId { get; set; }
    }
}
