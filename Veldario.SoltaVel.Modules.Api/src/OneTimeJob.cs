/*
 * The base record for scheduled one-off jobs. It carries a date that defaults to creation time in
 * UTC, an attempt count and a performer id. It also holds a record id that can be assigned once
 * and never replaced.
 */
namespace Veldario.SoltaVel.Modules.Api
{
    using System;

    public class OneTimeJob
    {
        /// <summary>
        /// A fixed sentinel date in year 9999 (UTC), kept apart from any real scheduling date.
        /// </summary>
        public static readonly DateTime InProgressDateMarker = new DateTime(9999, 12, 31, 0, 0, 0, DateTimeKind.Utc);

        private DateTime date = DateTime.UtcNow;

        private string recId;

        public DateTime Date
        {
            get { return this.date; }
            set { this.date = value; }
        }

        public int Attempts { get; set; }

        public string PerformerId { get; set; }

        public string RecId
        {
            get
            {
                return this.recId;
            }

            // Assigning the same value, or assigning to a null id, is allowed. Changing an id that
            // is already set throws InvalidOperationException.
            set
            {
                if (this.recId != value)
                {
                    if (this.recId != null)
                    {
                        throw new InvalidOperationException("Нельзя менять RecID на ходу.");
                    }

                    this.recId = value;
                }
            }
        }
    }
}
