/*
 * A File filter given both as a delegate and as an expression tree that LINQ query providers can
 * translate.
 */
using System;
using System.Linq.Expressions;
using Veldario.SoltaVel.Modules.Api.Entities;
using Veldario.SoltaVel.Modules.Api.Search;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IFileSpecification
    {
        Func<File, bool> Predicate { get; }
        Expression<Func<File, bool>> IsSatisfiedBy();
    }
}
