/*
 * Search filter contracts. IFilter holds search arguments, an icon and a title, and yields untyped
 * matches and a long count. The generic layers hide MatchAll with a TEntity sequence and Arguments
 * with a TArgs type.
 */
using System.Collections;
using System.Collections.Generic;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFilter
    {
        ISearchArguments Arguments { get; set; }

        string Icon { get; }
        string Title { get; }

        IEnumerable MatchAll();

        long Count();
    }

    public interface IFilter<TEntity> : IFilter
    {
        new IEnumerable<TEntity> MatchAll();
    }

    public interface IFilter<TEntity, TArgs> : IFilter<TEntity>
        where TArgs : ISearchArguments
    {
        new TArgs Arguments { get; set; }
    }
}
