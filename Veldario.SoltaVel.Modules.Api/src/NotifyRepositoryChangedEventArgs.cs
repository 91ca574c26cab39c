/*
 * Carries the record id of a changed entity and the collection-change action applied to it, as the
 * payload of a repository change notification; both values are fixed when the object is built and
 * are exposed read-only.
 */
using System.Collections.Specialized;

namespace Veldario.SoltaVel.Modules.Api
{
    public class NotifyRepositoryChangedEventArgs : System.EventArgs
    {
        private readonly NotifyCollectionChangedAction action;
        private readonly string recId;

        /// <summary>
        /// RecId и действие
        /// </summary>
        /// <param name="recId">RecId</param>
        /// <param name="action">действие</param>
        public NotifyRepositoryChangedEventArgs(string recId, NotifyCollectionChangedAction action)
        {
            // The id is stored as passed, so a null or empty id reaches subscribers unchanged.
            this.recId = recId;
            this.action = action;
        }

        /// <summary>
        /// Выполненное действие
        /// </summary>
        public NotifyCollectionChangedAction Action
        {
            get { return action; }
        }

        /// <summary>
        /// RecId сущности
        /// </summary>
        public string RecId
        {
            get { return recId; }
        }
    }
}
