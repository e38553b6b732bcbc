/*
 * Persists the selected company and, for each company, the chosen purchase importer key.
 */
namespace Lorrenix.Domain.Companies;

public interface ICompanyPreferenceRepository
{
    Task<CompanyId> GetSelectedCompanyIdAsync(CancellationToken cancellationToken = default);

    Task SetSelectedCompanyIdAsync(CompanyId companyId, CancellationToken cancellationToken = default);

    Task ClearSelectedCompanyIdAsync(CancellationToken cancellationToken = default);

    /// <summary>
    /// The importer key is kept per company, with the company id passed as a plain string rather
    /// than a CompanyId.
    /// </summary>
    Task<string> GetSelectedPurchaseImporterKeyAsync(
        string companyId,
        CancellationToken cancellationToken = default);

    Task SetSelectedPurchaseImporterKeyAsync(
        string companyId,
        string importerKey,
        CancellationToken cancellationToken = default);
}
