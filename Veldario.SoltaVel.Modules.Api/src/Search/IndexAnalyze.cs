/*
 * Lists the ways a field can be analyzed for indexing, with or without norms.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
	public enum IndexAnalyze
	{
		NO,
		ANALYZED,
		NOT_ANALYZED,
		NOT_ANALYZED_NO_NORMS,
		ANALYZED_NO_NORMS
	}
}
