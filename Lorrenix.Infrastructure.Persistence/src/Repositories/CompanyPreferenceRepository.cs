/*
 * Keeps application preferences in the master database's key-value store as UTF-8 strings: one
 * global key for the selected company and one key per company for the chosen purchase importer.
 * The store calls are synchronous, so each method returns an already completed task and ignores
 * its cancellation token.
 */
using System.Text;

using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Persistence.Context;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class CompanyPreferenceRepository(LorrenixMasterDbContext context)
    : ICompanyPreferenceRepository
{
    private const string SelectedCompanyKey = "app:selected_company_id";

    // Chiavi per azienda specifica
    private static string PurchaseImporterKey(string companyId) =>
        "ui:purchase_importer:" + companyId;

    public Task<CompanyId?> GetSelectedCompanyIdAsync(CancellationToken cancellationToken = default)
    {
        var bytes = context.KvStore.Get(SelectedCompanyKey);
        if (bytes is null)
            return Task.FromResult<CompanyId?>(null);

        var str = Encoding.UTF8.GetString(bytes);
        // A stored value that is not a valid Ulid is reported as no selection instead of failing.
        return Task.FromResult<CompanyId?>(Ulid.TryParse(str, out var ulid)
            ? new CompanyId(ulid)
            : null);
    }

    public Task SetSelectedCompanyIdAsync(CompanyId companyId, CancellationToken cancellationToken = default)
    {
        // The company id is written as the Ulid's string form, which is what
        // GetSelectedCompanyIdAsync parses back.
        context.KvStore.Set(SelectedCompanyKey, Encoding.UTF8.GetBytes(companyId.Value.ToString()));
        return Task.CompletedTask;
    }

    public Task ClearSelectedCompanyIdAsync(CancellationToken cancellationToken = default)
    {
        context.KvStore.Delete(SelectedCompanyKey);
        return Task.CompletedTask;
    }

    // Importer di acquisto per azienda (persistito in KV store per azienda)
    public Task<string?> GetSelectedPurchaseImporterKeyAsync(string companyId, CancellationToken cancellationToken = default)
    {
        // The key is built from the company id, so for company id "A" the key is
        // "ui:purchase_importer:A"; a missing key gives null.
        var bytes = context.KvStore.Get(PurchaseImporterKey(companyId));
        return Task.FromResult<string?>(bytes is null ? null : Encoding.UTF8.GetString(bytes));
    }

    public Task SetSelectedPurchaseImporterKeyAsync(string companyId, string importerKey, CancellationToken cancellationToken = default)
    {
        context.KvStore.Set(PurchaseImporterKey(companyId), Encoding.UTF8.GetBytes(importerKey));
        return Task.CompletedTask;
    }
}
