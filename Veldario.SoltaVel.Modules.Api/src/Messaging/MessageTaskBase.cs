using System;

namespace Veldario.SoltaVel.Modules.Api.Messaging
{
    /// <summary> Сообщение, предназначенное для обработки </summary>
    public abstract class MessageTaskBase
    {
        /// <summary> Указатель на окончание периода, в течении которого сообщение должно быть обработано </summary>
        protected DateTime _endDate;

        protected Guid _id;

        /// <summary> Сообщение </summary>
        protected Message _message;

        /// <summary> Указатель на начало периода, в течении которого сообщение должно быть обработано </summary>
        protected DateTime _startDate;

        /// <summary>
        /// Set by the constructors of derived types; the parameterless constructors leave it at
        /// Guid.Empty.
        /// </summary>
        public virtual Guid Id { get { return this._id; } set { this._id = value; } }

        /// <summary> Сообщение </summary>
        public virtual Message Message { get { return this._message; } set { this._message = value; } }

        /// <summary> Указатель на начало периода, в течении которого сообщение должно быть обработано </summary>
        public virtual DateTime StartDate { get { return this._startDate; } set { this._startDate = value; } }

        /// <summary> Указатель на окончание периода, в течении которого сообщение должно быть обработано </summary>
        public virtual DateTime EndDate { get { return this._endDate; } set { this._endDate = value; } }

        private string processingError;
        public virtual string ProcessingError { get { return this.processingError; } set { this.processingError = value; } }

        /// <summary>
        /// The end date for tasks with no deadline. It is a shared mutable static, so changing it
        /// affects every task created afterwards.
        /// </summary>
        public static DateTime FutureEndDate = new DateTime(2999, 12, 31, 0, 0, 0, 0);

        /// <summary>
        /// The doubled braces print literal braces, for example {Id=..., Message=...}.
        /// </summary>
        public override string ToString() { return String.Format("{{Id={0}, Message={1}}}", this.Id, this.Message); }
    }
}
