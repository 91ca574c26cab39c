using NHibernate.Cfg.Loquacious;
using NHibernate.Dialect;
using NHibernate.Driver;
using Veldario.SoltaVel.NHibernateOrm;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's connection setup for 005: PostgreSQL through Npgsql, the connection string handed in
    /// (the start and the tests read it from the VELDARIO_PG environment variable).
    /// </summary>
    public class PostgreSqlConnectionProvider : INHibernateConnectionProvider
    {
        public const string Variable = "VELDARIO_PG";

        private readonly string connectionString;

        public PostgreSqlConnectionProvider(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void Configure(IDbIntegrationConfigurationProperties cfg)
        {
            cfg.Driver<NpgsqlDriver>();
            cfg.Dialect<PostgreSQL83Dialect>();
            cfg.ConnectionString = connectionString;
        }
    }
}
