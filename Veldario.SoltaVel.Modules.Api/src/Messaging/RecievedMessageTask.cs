/*
 * A message received from outside and queued for processing. It adds a processing result and a
 * count of attempts made to the base task.
 */
using System;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    /// <summary> Полученное извне сообщение предназначенное для обработки системой. </summary>
    public class RecievedMessageTask : MessageTaskBase
    {
        private ProcessResult _processResult;
        private int _madeAttempts;

        public virtual ProcessResult ProcessResult { get { return this._processResult; } set { this._processResult = value; } }

        public virtual int MadeAttempts { get { return this._madeAttempts; } set { _madeAttempts = value; } }

        /// <summary>
        /// Leaves every field at its default: an empty Guid, DateTime.MinValue dates and a null
        /// message.
        /// </summary>
        public RecievedMessageTask() { }

        public RecievedMessageTask(Message message)
        {
            _id = Guid.NewGuid();
            _message = message;
            // The start is local time and the end is the far-future FutureEndDate, so the
            // processing window has no practical end.
            _startDate = DateTime.Now;
            _endDate = FutureEndDate;
            _processResult = ProcessResult.Unset;
            _madeAttempts = 0;
        }
    }
}
