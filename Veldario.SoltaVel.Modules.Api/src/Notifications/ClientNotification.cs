/*
 * A notification record for a client: caption, message, type, date, read flag, tag, author and
 * file references, plus a free-form attribute dictionary. The indexer and Contains work on that
 * dictionary, which the constructor creates empty. Every member is virtual.
 */
using System;
using System.Collections.Generic;

namespace Veldario.SoltaVel.Modules.Api.Notifications
{
    public class ClientNotification
    {
        public ClientNotification()
        {
            Attributes = new Dictionary<string, object>();
        }

        public ClientNotification(ClientNotificationType type) : this()
        {
            MessageType = type;
        }

        public virtual string Caption { get; set; }
        
        public virtual string Message { get; set; }
        
        public virtual ClientNotificationType MessageType { get; set; }

        public virtual DateTime Date
        {
            get { return date; }
            set { date = value; }
        }

        /// <summary>
        /// Defaults to the local time at which the object is created.
        /// </summary>
        private DateTime date = DateTime.Now;

        public virtual string RecId { get; set; }

        public virtual bool Read { get; set; }

        public virtual string Tag
        {
            get { return tag; }
            set { tag = value; }
        }

        private string tag;

        public virtual string AuthorId { get; set; }

        public virtual string FileRecId { get; set; }

        public virtual string FileIdentificator { get; set; }

        public virtual string FileTitle { get; set; }

        public virtual Dictionary<string, object> Attributes { get; set; }

        /// <summary>
        /// A missing key reads as null instead of throwing, so a stored null and an absent key look
        /// the same; setting a key adds or overwrites it. Attributes must not be null, and a null
        /// key throws.
        /// </summary>
        public virtual object this[string key]
        {
            get { return Contains(key) ? Attributes[key] : null; }
            set { Attributes[key] = value; }
        }

        public virtual bool Contains(string key)
        {
            return Attributes.ContainsKey(key);
        }
    }
}
