/*
 * Maps one search document to a value of a result type.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
	public interface ISearchResultTransform<TDocument, TEntity>
	{
		TEntity Transform(TDocument doc);
	}
}
