/*
 * Loads the municipality list once from a semicolon-separated resource embedded in the assembly,
 * sorted by name, and answers name searches on it. Search ranks prefix matches before substring
 * matches; FindExact matches a whole name, ignoring case and surrounding spaces.
 */
namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Italian municipalities read from the CSV shipped inside this assembly
/// (name;province;postcode;cadastral code).
/// </summary>
public sealed class MunicipalityLookupService : IMunicipalityLookup
{
    private const string ResourceName = "Lorrenix.Infrastructure.Presentation.Services.Data.comuni.csv";

    /// <summary>
    /// Static and lazy, so the resource is parsed once per process on first use and shared by every
    /// instance.
    /// </summary>
    private static readonly Lazy<IReadOnlyList<MunicipalityEntry>> Catalog = new(Load);

    public IReadOnlyList<MunicipalityEntry> All => Catalog.Value;

    public IReadOnlyList<MunicipalityEntry> Search(string query, int maxResults = 10)
    {
        // A blank query returns an empty list without scanning the catalog.
        if (string.IsNullOrWhiteSpace(query)) return [];
        var q = query.Trim();
        // Names that start with the text come first, then names that only contain it.
        return All.Where(m => m.Nome.StartsWith(q, StringComparison.OrdinalIgnoreCase))
            .Concat(All.Where(m => !m.Nome.StartsWith(q, StringComparison.OrdinalIgnoreCase)
                                   && m.Nome.Contains(q, StringComparison.OrdinalIgnoreCase)))
            .Take(maxResults)
            .ToList();
    }

    public MunicipalityEntry? FindExact(string name)
    {
        if (string.IsNullOrWhiteSpace(name)) return null;
        var n = name.Trim();
        // If several entries share the name, the first in alphabetical order is returned.
        return All.FirstOrDefault(m => string.Equals(m.Nome, n, StringComparison.OrdinalIgnoreCase));
    }

    private static IReadOnlyList<MunicipalityEntry> Load()
    {
        using var stream = typeof(MunicipalityLookupService).Assembly.GetManifestResourceStream(ResourceName);
        // A missing resource yields an empty catalog instead of an exception, so Search and
        // FindExact then find nothing.
        if (stream is null) return [];
        using var reader = new StreamReader(stream);
        var list = new List<MunicipalityEntry>();
        string? line;
        while ((line = reader.ReadLine()) is not null)
        {
            // A plain split with no quote handling, so a ';' inside a field would shift the
            // columns.
            var parts = line.Split(';');
            // The header line and malformed lines are skipped.
            if (parts.Length < 4 || parts[0] == "Nome") continue;
            list.Add(new MunicipalityEntry(parts[0].Trim(), parts[1].Trim(), parts[2].Trim(), parts[3].Trim()));
        }
        // Sorting here gives both Search groups their alphabetical order, since the Where filters
        // keep catalog order.
        return list.OrderBy(m => m.Nome, StringComparer.OrdinalIgnoreCase).ToList();
    }
}
