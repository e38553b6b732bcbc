namespace Lorrenix;

/// <summary>Data di rilascio della build.</summary>
internal static class BuildInfo
{
    /// <summary>
    /// Parsed as UTC; LicenseVerifier receives it when checking signed licenses.
    /// </summary>
    public static readonly DateTimeOffset ReleaseDate =
        DateTimeOffset.Parse("2026-05-12T00:00:00Z", null, System.Globalization.DateTimeStyles.RoundtripKind);
}
