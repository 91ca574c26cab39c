/*
 * A graph node that exposes its parent nodes as a list of T.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IDirectedAcyclicGraphNode<T>
    {
        IList<T> Parents { get; }
    }
}
