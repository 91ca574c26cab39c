/*
 * Builds log record ids from a timestamp plus a new GUID, so ids created within the same second
 * still differ.
 */
using System;
using System.Globalization;
using Veldario.SoltaVel.Modules.Api.Entities;

namespace Veldario.SoltaVel.Modules.Api.DefaultImpl
{
    public class DefaultLogRecordIdGenerator : IIdGenerator<LogRecord>
    {
        public string GenerateId()
        {
            return GenerateId(DateTime.Now);
        }

        public string GenerateId(LogRecord item)
        {
            return GenerateId(item.CreatedAt);
        }

        private static string GenerateId(DateTime dateTime)
        {
            // The layout is year_month_day, then a literal backslash, then 24-hour
            // hour_minute_second and the GUID. The parameterless overload uses local time.
            return string.Format(CultureInfo.InvariantCulture, "{0:yyyy}_{0:MM}_{0:dd}\\{0:HH}_{0:mm}_{0:ss}_{1}",
                                 dateTime, Guid.NewGuid());
        }
    }
}
