using System;
using System.Globalization;

public static class DateParser
{
    /// <summary>An ISO 8601 timestamp as a UTC date; null or unparsable text gives null.</summary>
    public static DateTime? Parse(string value) =>
        DateTime.TryParse(value, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date) ? date : (DateTime?)null;
}
