/*
 * Formatting helpers that turn any object into a string, with null giving an empty string, and a
 * DateTime into an invariant-culture UTC timestamp.
 */
using System;
using System.Globalization;

namespace FormattingExtensions
{
    [Android.Runtime.Preserve(AllMembers = true)]
    static class FormatHelpers
    {
        public static string ToStringSafe(object v)
        {
            return v == null ? string.Empty : v.ToString();
        }

        public static string ToUniversalString(this DateTime v)
        {
            return v.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
        }
    }
}
