using ErrorOr;

namespace Lorrenix.Application.Commercialista;

public interface ICommercialZipService
{
    /// <summary>
    /// year and month identify the selected company's archive, the same pair used by ExistsAsync and
    /// GetZipPath.
    /// </summary>
    Task<ErrorOr<string>> GenerateAsync(int year, int month, string companyId, bool includePassiveCycle, CancellationToken cancellationToken = default);
    Task<bool> ExistsAsync(int year, int month);
    string GetZipPath(int year, int month);
}
