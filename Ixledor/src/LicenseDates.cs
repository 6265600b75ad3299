using System;

internal static class LicenseDates
{
    /// <summary>The day that encoded expiry days count from.</summary>
    public static readonly DateTime BaseDate = new DateTime(2000, 1, 1);
}
