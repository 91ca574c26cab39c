/*
 * Describes a titled, ordered search section that pages text-query matches by skip and take and
 * builds detail and preview view models for an item.
 */
namespace Veldario.SoltaVel.Modules.Api.Search
{
	public interface ISearchSection
	{
		string IconKey { get; }
		double Order { get; }
		string Title { get; }

		System.Collections.IEnumerable MatchAll(string query, int skip, int take);

		object GetDetailsViewModel(object item);

		object GetPreviewViewModel(object item);
	}
}
