namespace BMS.Facade
{
    using System;
    using System.Reflection;

    public static class TimeZoneUtil
    {
        /// <summary>
        /// Converts the object's DateTime and DateTime? properties in place: from UTC to the time zone
        /// when toTimeZone is true, else from the time zone back to UTC.
        /// </summary>
        public static void ConvertObjectDates(object value, bool toTimeZone, TimeZoneInfo timeZone)
        {
            foreach (PropertyInfo property in value.GetType().GetProperties())
            {
                if (property.PropertyType != typeof(DateTime) && property.PropertyType != typeof(DateTime?))
                    continue;

                object date = property.GetValue(value, null);
                if (date != null)
                    property.SetValue(value, toTimeZone
                        ? TimeZoneInfo.ConvertTimeFromUtc(DateTime.SpecifyKind((DateTime)date, DateTimeKind.Utc), timeZone)
                        : TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind((DateTime)date, DateTimeKind.Unspecified), timeZone), null);
            }
        }
    }
}
