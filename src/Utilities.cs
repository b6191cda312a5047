using System;
using System.Globalization;

public static class Utilities
{
    private static readonly string[]
        suffixes = { "", "K", "M", "B", "T", "aa", "ab", "ac", "ad" };

    /// <summary>
    /// Shortens a value by thousands, with a suffix and at most the given number of decimals:
    /// 1234567 with 2 decimals gives "1.23M".
    /// </summary>
    public static string NiceCurrencyFormat(double value, int decimals)
    {
        int suffix = 0;
        while (Math.Abs(value) >= 1000 && suffix < suffixes.Length - 1)
        {
            value /= 1000;
            suffix++;
        }
        return value.ToString("0." + new string('#', decimals), CultureInfo.InvariantCulture) + suffixes[suffix];
    }
}
