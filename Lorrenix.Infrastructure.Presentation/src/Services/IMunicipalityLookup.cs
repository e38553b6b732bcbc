namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Catalog of Italian municipalities.
/// </summary>
public interface IMunicipalityLookup
{
    /// <summary>All municipalities loaded from the catalog.</summary>
    IReadOnlyList<MunicipalityEntry> All { get; }

    /// <summary>Searches by partial name, returning up to <paramref name="maxResults"/> entries.</summary>
    IReadOnlyList<MunicipalityEntry> Search(string query, int maxResults = 10);

    /// <summary>Finds an exact match by full name from the backing catalog.</summary>
    MunicipalityEntry? FindExact(string name);
}
