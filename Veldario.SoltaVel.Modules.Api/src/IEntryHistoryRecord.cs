/*
 * One version in an entry's history graph, giving its version and file revision ids; Parents is
 * re-declared with new, typed as history records.
 */
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api
{
    public interface IEntryHistoryRecord: IDirectedAcyclicGraphNode<IEntryHistoryRecord>
    {
        string VersionId { get; }
        string FileRevisionId { get; }
        new IList<IEntryHistoryRecord> Parents { get; }
    }
}
