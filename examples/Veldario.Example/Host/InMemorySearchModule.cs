using Autofac;
using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's search engine, in memory: one index per (entity, document) pair, one provider per (entity, arguments,
    /// document), and the repository cache the result transforms read.
    /// </summary>
    public class InMemorySearchModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterGeneric(typeof(InMemorySearchIndex<,>)).As(typeof(IIndexDocument<,>)).SingleInstance();
            builder.RegisterGeneric(typeof(InMemorySearchProvider<,,>)).As(typeof(ISearchProvider<,,>)).SingleInstance();
            builder.RegisterGeneric(typeof(InMemoryRepositoryCache<>)).As(typeof(IRepositoryCache<>)).SingleInstance();
        }
    }
}
