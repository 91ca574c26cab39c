/*
 * Answers ancestry questions over the revision graph by walking Parents one generation at a time,
 * starting from a head record. FindEarilerRevision locates a revision by id.
 * GetReachableEarlierRevisions collects every ancestor. GetRevisionDifference combines the two to
 * get what one revision has that another lacks. Records are compared by object identity, since the
 * class does not override Equals.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    public static class FileRepositoryHistoryRecordExtensions
    {
        /// <summary>
        /// Searches breadth-first, generation by generation, and returns the first record whose id
        /// matches, or null when no ancestor has it.
        /// </summary>
        public static FileRepositoryHistoryRecord FindEarilerRevision(
            this FileRepositoryHistoryRecord head,
            string revisionId)
        {
            if (head.Revision == revisionId)
                return head;

            // Each revision is examined once, even when several paths reach it.
            var processedRevisions = new HashSet<FileRepositoryHistoryRecord>();

            bool hasParents = true;
            IEnumerable<FileRepositoryHistoryRecord> queue = head.Parents;

            while (hasParents)
            {
                // HashSet.Add returns false for records already seen, so the filter drops them.
                // ToList runs the filter once, so each record is added exactly once.
                var list = queue.Where(x => processedRevisions.Add(x)).ToList();
                hasParents = list.Count > 0;

                foreach (var rev in list)
                {
                    if (rev.Revision == revisionId)
                        return rev;
                }

                // The next generation is built lazily and evaluated by the Where on the following
                // pass. That pass happens after this generation has been marked as processed.
                queue = list.SelectMany(x => x.Parents);
            }

            return null;
        }


        // returns all reachable revisions including current
        public static ISet<FileRepositoryHistoryRecord> GetReachableEarlierRevisions(
            this FileRepositoryHistoryRecord head)
        {
            var reachableRevisions = new HashSet<FileRepositoryHistoryRecord>(new[] { head });

            IEnumerable<FileRepositoryHistoryRecord> queue = head.Parents;

            while (true)
            {
                // Contains skips records from earlier passes. Distinct removes a parent that two
                // records in the same generation share, because it is not yet in the set.
                var list = queue.Where(x => !reachableRevisions.Contains(x)).Distinct().ToList();

                // The queue is lazy, so it is read on the next pass, after the loop below has
                // added this generation.
                queue = list.SelectMany(x => x.Parents);

                foreach (var rev in list)
                {
                    reachableRevisions.Add(rev);
                }

                if (list.Count == 0) break;
            }

            return reachableRevisions;
        }


        /// <summary>
        /// For example, take head C with parent B, and B with parent A. With no unknown id and
        /// known id "A", the result is {C,B,A} minus {A}, which is {C,B}.
        /// </summary>
        public static ISet<FileRepositoryHistoryRecord> GetRevisionDifference(
            this FileRepositoryHistoryRecord head,
            string unknownRevisionId = null,
            string knownRevisionId = null)
        {
            var unknownRev = unknownRevisionId == null
                ? head 
                : head.FindEarilerRevision(unknownRevisionId);

            // A null known id, or one that cannot be found, leaves knownRev null. In that case
            // nothing is subtracted and every revision reachable from unknownRev is returned.
            var knownRev = knownRevisionId == null 
                ? null 
                : head.FindEarilerRevision(knownRevisionId);

            var reachableWhatWeDontKnow = unknownRev.GetReachableEarlierRevisions();

            if (knownRev != null)
                reachableWhatWeDontKnow.ExceptWith(knownRev.GetReachableEarlierRevisions());

            return reachableWhatWeDontKnow;
        }
    }
}
