using NHibernate.Cfg;
using NHibernate.Mapping.ByCode;
using Veldario.SoltaVel.NHibernateOrm;

namespace Veldario.Example.Host
{
    /// <summary>
    /// The caller's mapping for 005: Note mapped by code; its table is created or updated when the factory is built
    /// (a failure there is logged, not thrown; keywords are not read from the database).
    /// </summary>
    public class NoteConfigurationProvider : INHibernateConfigurationProvider
    {
        public void Configure(Configuration cfg)
        {
            var mapper = new ModelMapper();
            mapper.Class<Note>(c =>
            {
                c.Table("veldario_note");
                c.Id(n => n.Id, id => id.Generator(Generators.GuidComb));
                c.Property(n => n.Text);
            });
            cfg.AddMapping(mapper.CompileMappingForAllExplicitlyAddedEntities());
            cfg.SetProperty(Environment.Hbm2ddlAuto, "update");
            cfg.SetProperty(Environment.Hbm2ddlKeyWords, "none");
        }
    }
}
