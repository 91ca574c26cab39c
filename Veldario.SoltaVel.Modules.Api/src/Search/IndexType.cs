/*
 * Enumerates six value kinds: text, four numeric types and date-time.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
    public enum IndexType
    {
        Text,
        Int,
        Long,
        Float,
        Double,
        DateTime
    }
}
