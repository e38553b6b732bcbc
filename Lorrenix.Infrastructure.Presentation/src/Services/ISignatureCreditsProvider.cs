namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Supplies the current Cloud-backed signature credits for the active
/// company.
/// </summary>
public interface ISignatureCreditsProvider
{
    /// <summary>
    /// Returns the active company's signature credits, or <see langword="null"/>
    /// when no cloud login is available or the balance could not be fetched.
    /// </summary>
    /// <param name="cloudCompanyId">Cloud company ID, or null/empty when not available.</param>
    Task<int?> GetCreditsAsync(string? cloudCompanyId, CancellationToken ct = default);
}
