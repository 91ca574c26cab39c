/*
 * Autofac module that registers two converters from UserInfo to search documents, one carrying the
 * role and one without it. It also registers UserInfo as externally owned, so the container does
 * not dispose the instances it resolves.
 */
using System;
using System.Linq;

using Autofac;

using Veldario.SoltaVel.Modules.Api;
using Veldario.SoltaVel.Modules.Api.Entities.Roles;

namespace Veldario.SoltaVel.Modules.Api.Entities
{
    public class UserInfoRepositoryModule : Module
    {
        protected override void Load(ContainerBuilder builder)
        {
            base.Load(builder);

            // A null UserName becomes an empty SortKey. Role is stored as the enum's integer
            // value.
            builder.RegisterDocumentConverter((UserInfo x) => new UserGroupSearchDocument()
            {
                RecId = x.RecId,
                SortKey = x.UserName ?? "",
                Words = GetUserWords(x),
                Role = (int)x.Role
            });

            builder.RegisterDocumentConverter((UserInfo x) => new FullTextSearchDocument()
            {
                RecId = x.RecId,
                SortKey = x.UserName ?? "",
                Words = GetUserWords(x),
            });

            builder.RegisterType<UserInfo>().As<UserInfo>().ExternallyOwned();
        }

        private static string GetUserWords(UserInfo user)
        {
            // String.Join writes a null part as empty. For example, UserName "u", Email "e" and
            // the other two null give "u  e ", with a doubled space and a trailing space.
            return String.Join(" ", new[]{user.UserName, user.Organisation, user.Email, user.ContactInfo});
        }
    }
}
