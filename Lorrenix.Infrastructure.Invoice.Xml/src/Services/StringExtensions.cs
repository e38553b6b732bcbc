namespace Lorrenix.Infrastructure.Invoice.Xml.Services;

/// <summary>
/// Extension methods per String legate alla generazione XML.
/// </summary>
internal static class StringExtensions
{
    /// <summary>
    /// Tronca la stringa ai caratteri massimi specificati.
    /// </summary>
    /// <param name="s">Stringa da troncare.</param>
    /// <param name="max">Lunghezza massima.</param>
    /// <returns>Stringa troncata o null se input è null.</returns> 
    internal static string? Truncate(this string? s, int max)
        => s?.Length > max ? s[..max] : s;
}
