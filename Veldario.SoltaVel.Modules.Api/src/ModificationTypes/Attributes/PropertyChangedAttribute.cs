/*
 * Payload describing one property change: its name, its display caption, and the old and new
 * values as text.
 */
namespace Veldario.SoltaVel.Modules.Api.ModificationTypes.Attributes
{
    public class PropertyChangedAttribute
    {
        public string From { get; set; }

        public string Property { get; set; }

        public string PropertyCaption { get; set; }

        public string To { get; set; }
    }
}
