/*
 * Brings the local company register in line with the companies the license server reports for this
 * tenant. SyncAsync fetches the cloud list and reads all local companies, then matches each cloud
 * entry to a local one by the string form of its cloud Guid. Missing companies are created.
 * Existing ones are rebuilt and saved only when the cloud UpdatedAt is newer than the stored
 * CloudUpdatedAt. Repository failures are logged instead of thrown, so one failing company does
 * not stop the others.
 */
using System.Net.Http;
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Repositories;
using Serilog;

namespace Lorrenix.Services;

/// <summary>
/// Sincronizza le aziende cloud con il registro locale.
/// </summary>
public sealed class CompanySyncService : ICompanySyncService
{
    private readonly LicenseServerClient _client;
    private readonly ICompanyRepository _repository;

    public CompanySyncService(LicenseServerClient client, ICompanyRepository repository)
    {
        _client = client;
        _repository = repository;
    }

    /// <summary>
    /// Local companies whose CloudId is not in the cloud list are left as they are, because this
    /// method only creates or updates.
    /// </summary>
    public async Task SyncAsync(CancellationToken ct = default)
    {
        var cloudCompanies = await _client.GetMyCompaniesAsync(ct);
        if (cloudCompanies is null || cloudCompanies.Count == 0)
        {
            Log.Debug("CompanySyncService: nessuna azienda cloud da sincronizzare.");
            return;
        }

        var localResult = await _repository.GetAllAsync(ct);
        // If the local read fails the sync stops and the local register is left untouched.
        if (localResult.IsError)
        {
            Log.Warning("CompanySyncService: impossibile leggere le aziende locali: {Errors}",
                string.Join(", ", localResult.Errors.Select(e => e.Description)));
            return;
        }
        // Companies created inside the loop are not added to this list, so a cloud Id repeated in
        // one response is created once per occurrence.
        var localList = localResult.Value.ToList();

        foreach (var cloud in cloudCompanies)
        {
            // The Guid is turned into a string in the same way as in CreateFromCloudAsync, so the
            // exact string comparison finds companies this service created.
            var cloudIdStr = cloud.Id.ToString();
            var existing = localList.FirstOrDefault(c => c.CloudId == cloudIdStr);

            // A null CloudUpdatedAt counts as DateTimeOffset.MinValue, so any cloud timestamp
            // triggers an update. A cloud timestamp equal to or older than the stored one skips
            // the company.
            if (existing is null)
            {
                await CreateFromCloudAsync(cloud, ct);
            }
            else if (cloud.UpdatedAt > (existing.CloudUpdatedAt ?? DateTimeOffset.MinValue))
            {
                await UpdateFromCloudAsync(existing, cloud, ct);
            }
        }
    }

    /// <summary>
    /// Builds a new company with a fresh local id and stores the cloud Id and timestamp that later
    /// syncs compare against.
    /// </summary>
    private async Task CreateFromCloudAsync(CloudCompanyDto cloud, CancellationToken ct)
    {
        var id = CompanyId.New();
        var company = Company.Create(id);
        company.CloudId = cloud.Id.ToString();
        company.CloudUpdatedAt = cloud.UpdatedAt;

        // Country falls back to "IT" only when it is null, so an empty string is passed through.
        // The address fields below also replace blank or whitespace values with placeholders.
        var country = cloud.Country ?? "IT";
        var street = string.IsNullOrWhiteSpace(cloud.Address) ? "N/D" : cloud.Address;
        var postalCode = string.IsNullOrWhiteSpace(cloud.ZipCode) ? "00000" : cloud.ZipCode;
        var city = string.IsNullOrWhiteSpace(cloud.City) ? "N/D" : cloud.City;

        var supplierInfoResult = SupplierInfo.Create(
            countryCode: country,
            vatId: cloud.VatNumber,
            fiscalCode: cloud.FiscalCode,
            companyName: cloud.Name,
            firstName: null,
            lastName: null,
            taxRegime: TaxRegime.Ordinary,
            street: street,
            streetNumber: null,
            postalCode: postalCode,
            city: city,
            province: cloud.Province,
            country: country,
            phone: cloud.Phone,
            fax: null,
            email: cloud.Email,
            adminReference: null,
            applyStampByDefault: false,
            defaultWithholdingType: null,
            defaultWithholdingRate: null,
            defaultWithholdingPaymentReason: null,
            defaultRivalsaTipoCassa: null,
            defaultRivalsaRate: null,
            defaultRivalsaVatRate: null,
            true);

        // If SupplierInfo.Create returns an error, the company is still added, without supplier
        // info, and that error is not logged.
        if (!supplierInfoResult.IsError)
            company.UpdateSupplierInfo(supplierInfoResult.Value);

        var addResult = await _repository.AddAsync(company, ct);
        if (addResult.IsError)
            Log.Warning("CompanySyncService: impossibile creare azienda {Name}: {Errors}",
                cloud.Name, string.Join(", ", addResult.Errors.Select(e => e.Description)));
        else
            Log.Information(
                "CompanySyncService: creata azienda '{Name}' (CloudId={CloudId})",
                cloud.Name, cloud.Id);
    }

    private async Task UpdateFromCloudAsync(Company existing, CloudCompanyDto cloud, CancellationToken ct)
    {
        existing.CloudUpdatedAt = cloud.UpdatedAt;

        // Here each value is taken from the cloud first, then from the current supplier info, then
        // from the default. For example, if the cloud ZipCode is "  " and the stored code is
        // "20100", "20100" is kept. If both are blank, "00000" is used.
        var country = cloud.Country ?? existing.SupplierInfo?.Country ?? "IT";
        var street = string.IsNullOrWhiteSpace(cloud.Address) ? (string.IsNullOrWhiteSpace(existing.SupplierInfo?.Street) ? "N/D" : existing.SupplierInfo!.Street) : cloud.Address;
        var postalCode = string.IsNullOrWhiteSpace(cloud.ZipCode) ? (string.IsNullOrWhiteSpace(existing.SupplierInfo?.PostalCode) ? "00000" : existing.SupplierInfo!.PostalCode) : cloud.ZipCode;
        var city = string.IsNullOrWhiteSpace(cloud.City) ? (string.IsNullOrWhiteSpace(existing.SupplierInfo?.City) ? "N/D" : existing.SupplierInfo!.City) : cloud.City;

        // Preservo i campi non gestiti dal cloud DTO fetching la SupplierInfo corrente.
        var current = existing.SupplierInfo;
        // Name always comes from the cloud, while the other cloud strings win only when non-null,
        // so an empty cloud string still replaces a stored value. Fields the DTO lacks are copied
        // from the current supplier info.
        var supplierInfoResult = SupplierInfo.Create(
            countryCode: cloud.Country ?? current?.CountryCode ?? "IT",
            vatId: cloud.VatNumber ?? current?.VatId,
            fiscalCode: cloud.FiscalCode ?? current?.FiscalCode,
            companyName: cloud.Name,
            firstName: current?.FirstName,
            lastName: current?.LastName,
            taxRegime: current?.TaxRegime ?? TaxRegime.Ordinary,
            street: street,
            streetNumber: current?.StreetNumber,
            postalCode: postalCode,
            city: city,
            province: cloud.Province ?? current?.Province,
            country: country,
            phone: cloud.Phone ?? current?.Phone,
            fax: current?.Fax,
            email: cloud.Email ?? current?.Email,
            adminReference: current?.AdminReference,
            applyStampByDefault: current?.ApplyStampByDefault ?? false,
            defaultWithholdingType: current?.DefaultWithholdingType,
            defaultWithholdingRate: current?.DefaultWithholdingRate,
            defaultWithholdingPaymentReason: current?.DefaultWithholdingPaymentReason,
            defaultRivalsaTipoCassa: null,
            defaultRivalsaRate: null,
            defaultRivalsaVatRate: null,
            true);

        // When creation fails, the old supplier info is kept, but the CloudUpdatedAt set above is
        // still saved. The company is then skipped on later syncs until the cloud timestamp
        // changes again.
        if (!supplierInfoResult.IsError)
            existing.UpdateSupplierInfo(supplierInfoResult.Value);

        var saveResult = await _repository.SaveAsync(existing, ct);
        if (saveResult.IsError)
            Log.Warning("CompanySyncService: impossibile aggiornare azienda {Name}: {Errors}",
                cloud.Name, string.Join(", ", saveResult.Errors.Select(e => e.Description)));
        else
            Log.Information(
                "CompanySyncService: aggiornata azienda '{Name}' (CloudId={CloudId})",
                cloud.Name, cloud.Id);
    }
}
