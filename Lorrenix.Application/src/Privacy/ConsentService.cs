/*
 * Reads consent data behind the DataPrivacy module flag. When the module is off, each method
 * returns an empty result (an empty list, null or false) without touching the repositories. Active
 * consent items come from a single definition obtained through GetOrCreateAsync. Customer consent
 * questions are answered from the customer's latest consent record only.
 */
using Lorrenix.Application.Modules;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Modules;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;

namespace Lorrenix.Application.Privacy;

public sealed class ConsentService : IConsentService
{
    private readonly IConsentDefinitionRepository _definitions;
    private readonly IConsentRecordRepository _records;
    private readonly IModuleRegistry _modules;

    public ConsentService(
        IConsentDefinitionRepository definitions,
        IConsentRecordRepository records,
        IModuleRegistry modules)
    {
        _definitions = definitions;
        _records = records;
        _modules = modules;
    }

    public async Task<IReadOnlyList<ConsentItemDto>> GetActiveItemsAsync(
        CancellationToken ct = default)
    {
        if (!_modules.IsEnabled(LorrenixModule.DataPrivacy))
            return [];

        var definition = await _definitions.GetOrCreateAsync(ct);

        // Inactive items are dropped and the rest are sorted by DisplayOrder before mapping to
        // DTOs.
        return definition.Items
            .Where(i => i.IsActive)
            .OrderBy(i => i.DisplayOrder)
            .Select(PrivacyMappers.ToDto)
            .ToList();
    }

    public async Task<ConsentRecordDto?> GetLatestForCustomerAsync(
        CustomerId customerId,
        CancellationToken ct = default)
    {
        if (!_modules.IsEnabled(LorrenixModule.DataPrivacy))
            return null;

        var record = await _records.GetLatestByCustomerAsync(customerId, ct);
        return record is null ? null : PrivacyMappers.ToDto(record);
    }

    public async Task<bool> HasGrantedAsync(
        CustomerId customerId,
        ConsentTreatmentCategory category,
        CancellationToken ct = default)
    {
        if (!_modules.IsEnabled(LorrenixModule.DataPrivacy))
            return false;

        var record = await _records.GetLatestByCustomerAsync(customerId, ct);
        if (record is null) return false;

        // Only the latest record counts: a category granted in an older record but absent or not
        // granted here yields false, and no record at all also yields false.
        return record.Decisions.Any(d => d.Category == category && d.Granted);
    }
}
