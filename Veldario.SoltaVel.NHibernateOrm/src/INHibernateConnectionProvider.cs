/*
 * Hooks for setting database connection properties and for editing the NHibernate Configuration
 * before the factory is built.
 */
using NHibernate.Cfg;
using NHibernate.Cfg.Loquacious;

namespace Veldario.SoltaVel.NHibernateOrm
{
    public interface INHibernateConnectionProvider
    {
        void Configure(IDbIntegrationConfigurationProperties cfg);
    }

    public interface INHibernateConfigurationProvider
    {
        void Configure(Configuration cfg);
    }

}
