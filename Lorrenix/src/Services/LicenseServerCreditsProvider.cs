using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Services;

/// <summary>
/// Provider dei crediti che interroga il License Server tramite la sessione utente
/// corrente.
/// </summary>
public sealed class LicenseServerCreditsProvider : IInvoiceCreditsProvider
{
    private LicenseServerClient _client;

    public LicenseServerCreditsProvider(LicenseServerClient client)
    {
        _client = client;
    }

    public async Task<int?> GetCreditsAsync(string cloudCompanyId, CancellationToken ct = default)
    {
        // A blank or non-GUID id returns null without a network call, the same as a server
        // failure.
        if (string.IsNullOrWhiteSpace(cloudCompanyId)) return null;
        if (!Guid.TryParse(cloudCompanyId, out var guid)) return null;
        return await _client.GetCompanyCreditsAsync(guid, ct);
    }
}
