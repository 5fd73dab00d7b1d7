using System;

namespace AnthStat.Infrastructure.Common
{
    public static class StringExtensions
    {
        /// <summary>
        /// Whether value occurs in source under the given comparison, which string.Contains of
        /// .NET Framework does not take.
        /// </summary>
        public static bool Contains(this string source, string value, StringComparison comparisonType)
        {
            return source.IndexOf(value, comparisonType) >= 0;
        }
    }
}
