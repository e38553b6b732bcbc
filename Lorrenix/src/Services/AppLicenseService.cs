/*
 * Keeps one signed license in memory and turns it into a verification status, the current payload
 * and the list of licensed modules. SyncAsync fills that cache: it loads from the store, activates
 * on the server when nothing is stored, replaces the license when the selected company's cloud id
 * differs from the payload's, refreshes, and ends by calling VerifyLocal. VerifyLocal reads only
 * the cached copy, so it returns NoLicense until SyncAsync has loaded something.
 * ReportModuleUsageAsync depends on the CurrentLicense that VerifyLocal sets.
 */
using Lorrenix.Domain.Companies;
using Lorrenix.Licensing;
using Lorrenix.Licensing.MachineId;
using Lorrenix.Licensing.Model;
using Lorrenix.Licensing.Signing;
using Lorrenix.Licensing.Storage;
using System.Security.Cryptography;
using System.Text.Json;

namespace Lorrenix.Services;

/// <summary>
/// Orchestrates local license management:
///   1. Loads the stored signed license from local storage.
///   2. Tries to sync with the remote license server (silent on network failure).
///   3. Verifies the signature against the embedded public key.
///   4. Exposes a simple VerifyLocal() that works without network access.
/// </summary>
public sealed class AppLicenseService : ILicenseService
{
    private readonly ILicenseStore _store;
    private readonly LicenseServerClient _client;
    private readonly IMachineIdProvider _machineId;
    private readonly LicenseServerSettings _settings;
    /// <summary>
    /// Optional; when null, the licensed modules are exposed only through AllowedModules.
    /// </summary>
    private readonly Lorrenix.Application.Modules.IModuleRegistry? _moduleRegistry;
    private readonly ICompanyPreferenceRepository _companyPreferences;
    private readonly ICompanyRepository _companyRepository;
    /// <summary>
    /// Null means not loaded yet or cleared by SetNotActivatedForMissingCompanyLicense; SyncAsync
    /// reads the store only while this is null.
    /// </summary>
    private SignedLicense? _cached;
    private LicenseVerificationResult _currentStatus = LicenseVerificationResult.NoLicense;

    public LicenseVerificationResult CurrentStatus => _currentStatus;
    public LicensePayload? CurrentLicense { get; private set; }
    public IReadOnlyList<string> AllowedModules { get; private set; } = Array.Empty<string>();

    public AppLicenseService(
        ILicenseStore store,
        LicenseServerClient client,
        IMachineIdProvider machineId,
        LicenseServerSettings settings,
        ICompanyPreferenceRepository companyPreferences,
        ICompanyRepository companyRepository,
        Lorrenix.Application.Modules.IModuleRegistry? moduleRegistry = null)
    {
        _store = store;
        _client = client;
        _machineId = machineId;
        _settings = settings;
        _companyPreferences = companyPreferences;
        _companyRepository = companyRepository;
        _moduleRegistry = moduleRegistry;
    }

    /// <summary>
    /// Verifies the locally-cached license without network access.
    /// Use this inside a decorator so it is instant and non-blocking.
    /// </summary>
    public LicenseVerificationResult VerifyLocal()
    {
        // CurrentLicense and AllowedModules are not reset here, so they keep whatever values an
        // earlier call set.
        if (_cached is null)
        {
            _currentStatus = LicenseVerificationResult.NoLicense;
            return _currentStatus;
        }

        // The payload is parsed before any signature check because its CompanyId and access expiry
        // feed the checks below.
        var payload = ParsePayload(_cached.PayloadJson);
        if (payload is null)
        {
            _currentStatus = LicenseVerificationResult.Corrupted;
            return _currentStatus;
        }

        // If no embedded public key, accept (dev / pre-production).
        if (string.IsNullOrWhiteSpace(_settings.PublicKeyPem))
        {
            // No signature is checked here: an empty MachineId gives NoLicense, an
            // AccessExpiresAtUtc earlier than now (for example one day ago) gives Expired,
            // anything else Valid; AllowedModules and the registry are not updated on this path.
            CurrentLicense = payload;
            _currentStatus = string.IsNullOrEmpty(payload.MachineId)
                ? LicenseVerificationResult.NoLicense
                : (payload.AccessExpiresAtUtc is not null && payload.AccessExpiresAtUtc < DateTimeOffset.UtcNow
                    ? LicenseVerificationResult.Expired
                    : LicenseVerificationResult.Valid);
            return _currentStatus;
        }

        // A new key object is imported on every call and disposed when the method returns.
        using var publicKey = ECDsa.Create();
        publicKey.ImportFromPem(_settings.PublicKeyPem);

        _currentStatus = LicenseVerifier.Verify(_cached, publicKey, _machineId.GetMachineId(), payload.CompanyId,
            BuildInfo.ReleaseDate);

        // Expiry is applied only on top of Valid, so any other status from the verifier is kept
        // rather than replaced by Expired.
        if (_currentStatus == LicenseVerificationResult.Valid &&
            payload.AccessExpiresAtUtc is not null &&
            payload.AccessExpiresAtUtc < DateTimeOffset.UtcNow)
            _currentStatus = LicenseVerificationResult.Expired;

        // For Expired or other failures the previous CurrentLicense stays in place, while
        // AllowedModules below is taken from the payload whatever the status.
        if (_currentStatus is LicenseVerificationResult.Valid or LicenseVerificationResult.NoLicense)
            CurrentLicense = payload;
        AllowedModules = payload.AllowedModules ?? Array.Empty<string>();
        _moduleRegistry?.SetLicensedModules(AllowedModules);
        return _currentStatus;
    }

    /// <summary>
    /// Async full sync: tries to refresh the license from the server, then verifies.
    /// Silently ignores network failures and falls back to cached license.
    /// </summary>
    public async Task<LicenseVerificationResult> SyncAsync(CancellationToken ct = default)
    {
        // Resolved first because it chooses between the company-specific and the generic
        // activation call in every server request below.
        var selectedCloudCompanyId = await ResolveSelectedCloudCompanyIdAsync(ct);
        // Load from local storage first if not already in memory
        if (_cached is null)
        {
            // The store is read only when nothing is in memory; later calls reuse the cached
            // license.
            _cached = await _store.LoadAsync(ct);

            // No local license → first-time boot: activate automatically.
            if (_cached is null)
            {
                // First-boot activation; a null response or any exception yields NoLicense and
                // nothing is saved.
                try
                {
                    var signed = selectedCloudCompanyId.HasValue
                        ? await _client.ActivateOrGetMyLicenseForCompanyAsync(selectedCloudCompanyId.Value, _machineId.GetMachineId(), ct)
                        : await _client.ActivateOrGetMyLicenseAsync(_machineId.GetMachineId(), ct);
                    if (signed is null)
                    {
                        _currentStatus = LicenseVerificationResult.NoLicense;
                        return _currentStatus;
                    }

                    _cached = signed;
                    await _store.SaveAsync(signed, ct);
                }
                catch
                {
                    _currentStatus = LicenseVerificationResult.NoLicense;
                    return _currentStatus;
                }
            }
        }

        // A corrupt cached payload returns Corrupted directly without updating _currentStatus.
        var payload = ParsePayload(_cached.PayloadJson);
        if (payload is null)
            return LicenseVerificationResult.Corrupted;

        // Guid.ToString() gives the lowercase hyphenated form, so the case-insensitive comparison
        // also matches a stored uppercase id. On a mismatch the license for the selected company
        // is fetched, and a null response or failure clears the state instead of keeping another
        // company's license.
        if (selectedCloudCompanyId.HasValue &&
            !string.Equals(payload.CompanyId, selectedCloudCompanyId.Value.ToString(), StringComparison.OrdinalIgnoreCase))
        {
            try
            {
                var discovered = await _client.ActivateOrGetMyLicenseForCompanyAsync(
                    selectedCloudCompanyId.Value,
                    _machineId.GetMachineId(),
                    ct);
                if (discovered is not null)
                {
                    _cached = discovered;
                    await _store.SaveAsync(discovered, ct);
                    // The replaced license is parsed again so the payload matches the new cache.
                    payload = ParsePayload(discovered.PayloadJson);
                    if (payload is null)
                        return LicenseVerificationResult.Corrupted;
                }
                else
                {
                    return SetNotActivatedForMissingCompanyLicense();
                }
            }
            catch
            {
                return SetNotActivatedForMissingCompanyLicense();
            }
        }

        // Try to refresh from server
        try
        {
            // When the company switch above has just fetched a license, this sends a second
            // request for the same company.
            var fresh = selectedCloudCompanyId.HasValue
                ? await _client.ActivateOrGetMyLicenseForCompanyAsync(selectedCloudCompanyId.Value, _machineId.GetMachineId(), ct)
                : await _client.ActivateOrGetMyLicenseAsync(_machineId.GetMachineId(), ct);
            if (fresh is not null)
            {
                _cached = fresh;
                await _store.SaveAsync(fresh, ct);
            }
        }
        catch
        {
            // Network unavailable or server error → use cached license, not a problem.
        }

        // The returned status always comes from VerifyLocal on whatever license is cached at this
        // point.
        return VerifyLocal();
    }

    /// <summary>
    /// Reports which modules are currently used by the running app instance.
    /// Intended to be called at app exit.
    /// </summary>
    public async Task ReportModuleUsageAsync(IEnumerable<string> activeModules, CancellationToken ct = default)
    {
        // Taken once so the checks and calls below use the same payload; without a license nothing
        // is reported.
        var license = CurrentLicense;
        if (license is null)
            return;

        // Every exception is swallowed, so a failed report never reaches the caller.
        try
        {
            // A CompanyId that parses as a GUID selects the per-company endpoint; otherwise usage
            // is posted by machine id alone.
            if (Guid.TryParse(license.CompanyId, out var companyId))
            {
                await _client.PostModuleUsageForCompanyAsync(companyId, license.MachineId, activeModules.ToArray(), ct);
            }
            else
            {
                await _client.PostModuleUsageAsync(license.MachineId, activeModules.ToArray(), ct);
            }
        }
        catch
        {
        }
    }

    /// <summary>
    /// Returns null at the first failing step: no selected company, a repository error, an empty
    /// cloud id or a cloud id that is not a GUID.
    /// </summary>
    private async Task<Guid?> ResolveSelectedCloudCompanyIdAsync(CancellationToken ct)
    {
        var selectedCompanyId = await _companyPreferences.GetSelectedCompanyIdAsync(ct);
        if (selectedCompanyId is null)
            return null;

        var companyResult = await _companyRepository.GetByIdAsync(selectedCompanyId, ct);
        if (companyResult.IsError)
            return null;

        var cloudId = companyResult.Value.CloudId;
        if (string.IsNullOrWhiteSpace(cloudId))
            return null;

        return Guid.TryParse(cloudId, out var parsed) ? parsed : null;
    }

    private static LicensePayload? ParsePayload(string json)
    {
        try
        {
            // Property names match case-insensitively; any exception, or a JSON literal null,
            // yields null, which callers report as Corrupted.
            return JsonSerializer.Deserialize<LicensePayload>(json, new JsonSerializerOptions
            {
                PropertyNameCaseInsensitive = true
            });
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Clears the in-memory license and the registry's modules, but the stored license is left, so
    /// the next SyncAsync reloads it and repeats the company check.
    /// </summary>
    private LicenseVerificationResult SetNotActivatedForMissingCompanyLicense()
    {
        _cached = null;
        CurrentLicense = null;
        AllowedModules = Array.Empty<string>();
        _moduleRegistry?.SetLicensedModules(AllowedModules);
        _currentStatus = LicenseVerificationResult.NoLicense;
        return _currentStatus;
    }
}
