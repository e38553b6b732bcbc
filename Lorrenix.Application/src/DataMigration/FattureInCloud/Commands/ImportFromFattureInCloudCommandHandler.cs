/*
 * Imports a FattureInCloud zip export into the domain: the importer parses the archive, then
 * customers, suppliers, products and issued sale invoices are upserted in that fixed order, each
 * section switched on by a request flag. Suppliers are mapped into the customer DTO shape and go
 * through the same customer upsert with a supplier flag. Products share a name-keyed category
 * cache, and invoices share a set of already-used invoice numbers; the helpers read and add to
 * both. Most per-item failures become warnings and the loop continues, but a parse error, a
 * company lookup error or missing supplier data aborts the whole call. Every section's counters
 * and warnings are returned together in one result.
 */
using System.Globalization;
using ErrorOr;
using Synaptrix;
using Lorrenix.Application.DataMigration.FattureInCloud;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Application.DataMigration.FattureInCloud.Commands;

/// <summary>
/// Depends on the zip importer and five repositories; it keeps no state between calls, since all
/// caches are local to one Handle run.
/// </summary>
internal sealed class ImportFromFattureInCloudCommandHandler(
    IFattureInCloudImporter           importer,
    ICustomerRepository               customerRepository,
    ICategoryRepository               categoryRepository,
    IProductRepository                productRepository,
    IInvoiceRepository                invoiceRepository,
    ICompanyRepository                companyRepository)
    : IRequestHandler<ImportFromFattureInCloudCommand, ErrorOr<FattureInCloudImportResult>>
{
    /// <summary>
    /// Runs the sections in order. Invoices look customers up through the same customer repository,
    /// so the customer and supplier sections come before them. An abort in the invoice section
    /// happens after the earlier sections have already called their repositories.
    /// </summary>
    public async ValueTask<ErrorOr<FattureInCloudImportResult>> Handle(
        ImportFromFattureInCloudCommand request,
        CancellationToken               cancellationToken)
    {
        // A parse failure returns the importer's errors before any repository is touched.
        var parseResult = importer.ParseZip(request.ZipFilePath);
        if (parseResult.IsError)
            return parseResult.Errors;

        var export   = parseResult.Value;
        var warnings = new List<string>();

        // An item that produces a warning is counted as neither created nor updated, so created +
        // updated can be lower than the number of input rows.
        var clientiCreati    = 0; var clientiAggiornati  = 0;
        var fornitoriCreati  = 0; var fornitoriAggiornati = 0;
        var prodottiCreati   = 0; var prodottiAggiornati  = 0;
        var fattureVenditaCreate = 0; var fattureVenditaSaltate = 0;

        // ── Clienti ──────────────────────────────────────────────────────────
        if (request.ImportClienti)
        {
            foreach (var dto in export.Clienti)
            {
                // The warning check comes first: a failed row only adds its message, and success
                // is split by IsNew into the created or updated counter.
                var (isNew, warning) = await UpsertCustomerAsync(dto, isSupplier: false, cancellationToken);
                if (warning is not null) warnings.Add(warning);
                else if (isNew) clientiCreati++;
                else clientiAggiornati++;
            }
        }

        // ── Fornitori ─────────────────────────────────────────────────────────
        if (request.ImportFornitori)
        {
            foreach (var dto in export.Fornitori)
            {
                // Fax, SdiCode and IndirizzoSpedizione are set to null here, so a supplier never
                // gets a fax contact or an SDI code in its billing info.
                var asCliente = new FattureInCloudClienteDto(
                    Denominazione: dto.Denominazione,
                    Indirizzo:     dto.Indirizzo,
                    Comune:        dto.Comune,
                    Cap:           dto.Cap,
                    Provincia:     dto.Provincia,
                    Paese:         dto.Paese,
                    Email:         dto.Email,
                    Telefono:      dto.Telefono,
                    Fax:           null,
                    VatNumber:     dto.VatNumber,
                    FiscalCode:    dto.FiscalCode,
                    PecAddress:    dto.PecAddress,
                    SdiCode:       null,
                    IndirizzoSpedizione: null);

                var (isNew, warning) = await UpsertCustomerAsync(asCliente, isSupplier: true, cancellationToken);
                if (warning is not null) warnings.Add(warning);
                else if (isNew) fornitoriCreati++;
                else fornitoriAggiornati++;
            }
        }

        // ── Prodotti ──────────────────────────────────────────────────────────
        if (request.ImportProdotti)
        {
            // Pre-load existing categories to avoid repeated DB hits
            var existingCategories = await categoryRepository.GetAllActiveAsync(cancellationToken);
            // Keys compare case-insensitively, so "Servizi" and "servizi" resolve to one category.
            // UpsertProductAsync adds the categories it creates to this same dictionary, which
            // lets later products reuse them without another query.
            var categoryCache = existingCategories.ToDictionary(
                c => c.Name,
                c => c,
                StringComparer.OrdinalIgnoreCase);

            foreach (var dto in export.Prodotti)
            {
                var (isNew, warning) = await UpsertProductAsync(dto, categoryCache, cancellationToken);
                if (warning is not null) warnings.Add(warning);
                else if (isNew) prodottiCreati++;
                else prodottiAggiornati++;
            }
        }

        // ── Fatture di vendita ────────────────────────────────────────────────
        if (request.ImportFattureVendita && export.FattureEmesse.Count > 0)
        {
            // Need a Company with SupplierInfo to build the seller snapshot
            var companyResult = await companyRepository.GetAsync(cancellationToken);
            // This runs only when invoice import is requested and the export has at least one
            // issued invoice. A lookup error discards the counters already gathered by the earlier
            // sections.
            if (companyResult.IsError)
                return companyResult.Errors;

            var company = companyResult.Value;
            // Both a null company and a company without SupplierInfo end the import with a
            // validation error, because the seller snapshot cannot be built.
            if (company?.SupplierInfo is null)
                return Error.Validation(
                    "FattureInCloud.SupplierInfo",
                    "Configurare i dati del cedente/prestatore prima di importare le fatture.");

            var supplier = company.SupplierInfo;
            // The seller snapshot is built once here and passed unchanged to every invoice.
            var sellerResult = PartySnapshot.Create(
                countryCode:        supplier.CountryCode,
                vatId:              supplier.VatId,
                fiscalCode:         supplier.FiscalCode,
                companyName:        supplier.CompanyName,
                firstName:          supplier.FirstName,
                lastName:           supplier.LastName,
                taxRegime:          supplier.TaxRegime,
                street:             supplier.Street,
                streetNumber:       supplier.StreetNumber,
                postalCode:         supplier.PostalCode,
                city:               supplier.City,
                province:           supplier.Province,
                addressCountry:            supplier.Country);

            // The snapshot error is re-coded under this import's own code, keeping only the first
            // error's description.
            if (sellerResult.IsError)
                return Error.Validation("FattureInCloud.SupplierSnapshot", sellerResult.FirstError.Description);

            // Supplier defaults are used when present; otherwise the fixed fallbacks apply
            // ("TC22", a rate of 4.0 and a VAT rate of 0.0). These values are used only for
            // invoices whose RivalsaInps is positive.
            var rivalsaTipoCassa              = supplier.DefaultRivalsaTipoCassa            ?? "TC22";
            var rivalsaRate                   = supplier.DefaultRivalsaRate                  ?? 4.0m;
            var rivalsaVatRate                = supplier.DefaultRivalsaVatRate               ?? 0.0m;
            var rivalsaSubjectToWithholding   = supplier.DefaultRivalsaSubjectToWithholding;

            // Pre-load existing invoice numbers per year to skip duplicates
            var years       = export.FattureEmesse.Select(f => f.Data.Year).Distinct();
            // Holds numbers in the same "Numero/year" form that ImportSaleInvoiceAsync builds,
            // compared without regard to case.
            var existingNumbers = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

            // Issues one repository query per distinct invoice year. A year whose query fails is
            // ignored, so its existing invoices are not known in advance.
            foreach (var year in years)
            {
                // Only the Number of each returned invoice is kept; the invoices themselves are
                // not used further.
                var existing = await invoiceRepository.GetByYearAsync(year, cancellationToken);
                if (!existing.IsError)
                    foreach (var inv in existing.Value)
                        existingNumbers.Add(inv.Number);
            }

            // ImportSaleInvoiceAsync adds each saved number to existingNumbers, so a repeated
            // number later in the same export is not imported twice.
            foreach (var dto in export.FattureEmesse)
            {
                var (isNew, skipped, warning) =
                    await ImportSaleInvoiceAsync(
                        dto, company.Id, sellerResult.Value,
                        rivalsaTipoCassa, rivalsaRate, rivalsaVatRate,
                        rivalsaSubjectToWithholding,
                        existingNumbers,
                        cancellationToken);

                // Unlike the other sections, a warning does not stop counting: a created invoice
                // can still carry a warning about its pension fund amount. Duplicates return
                // neither flag, so they appear in no counter.
                if (warning is not null) warnings.Add(warning);
                if (isNew)    fattureVenditaCreate++;
                if (skipped)  fattureVenditaSaltate++;
            }
        }

        // Returns the counters as zero for every section whose flag was off.
        return new FattureInCloudImportResult(
            ClientiCreati:       clientiCreati,       ClientiAggiornati:    clientiAggiornati,
            FornitoriCreati:     fornitoriCreati,     FornitoriAggiornati:  fornitoriAggiornati,
            ProdottiCreati:      prodottiCreati,      ProdottiAggiornati:   prodottiAggiornati,
            FattureVenditaCreate: fattureVenditaCreate, FattureVenditaSaltate: fattureVenditaSaltate,
            Warnings:            warnings);
    }

    // ── Customer / Supplier ───────────────────────────────────────────────────

    private async Task<(bool IsNew, string? Warning)> UpsertCustomerAsync(
        FattureInCloudClienteDto dto,
        bool                     isSupplier,
        CancellationToken        cancellationToken)
    {
        // Billing info is built before the lookup so the same value serves both the update path
        // and the create path; it is null when nothing valid was found.
        var billingInfo = BuildBillingInfo(dto.FiscalCode, dto.VatNumber, dto.SdiCode, dto.PecAddress);

        // Attempt to locate an existing customer by fiscal code or VAT
        Customer? existing = null;

        // The lookup by fiscal code needs exactly 16 characters on the raw, untrimmed value. A
        // lookup error is treated the same as "not found".
        if (dto.FiscalCode?.Length == 16)
        {
            var fc = FiscalCode.Create(dto.FiscalCode);
            if (!fc.IsError)
            {
                var byFc = await customerRepository.GetByFiscalCodeAsync(fc.Value, cancellationToken);
                if (!byFc.IsError) existing = byFc.Value;
            }
        }

        // Falls back to the VAT number only when the fiscal code gave no match. For example, "
        // it01234567890" is uppercased and loses "IT", leaving "01234567890" for CreateItalian.
        if (existing is null && !string.IsNullOrWhiteSpace(dto.VatNumber))
        {
            // Strip leading "IT" if present
            var vatDigits = dto.VatNumber.TrimStart().ToUpperInvariant();
            if (vatDigits.StartsWith("IT", StringComparison.OrdinalIgnoreCase))
                vatDigits = vatDigits[2..];

            var parsedVat = VatNumber.CreateItalian(vatDigits);
            if (!parsedVat.IsError)
            {
                var byVat = await customerRepository.GetByVatNumberAsync(parsedVat.Value, cancellationToken);
                if (!byVat.IsError) existing = byVat.Value;
            }
        }

        // An existing match is always counted as updated, even when UpdateCustomer changes
        // nothing.
        if (existing is not null)
        {
            UpdateCustomer(existing, dto, billingInfo, isSupplier);
            await customerRepository.UpdateAsync(existing, cancellationToken);
            return (IsNew: false, Warning: null);
        }

        // A create failure is reported as a warning naming the Denominazione, and nothing is
        // added.
        var createResult = CreateCustomer(dto, billingInfo, isSupplier);
        if (createResult.IsError)
            return (IsNew: false, Warning: $"Impossibile creare '{dto.Denominazione}': {createResult.FirstError.Description}");

        await customerRepository.AddAsync(createResult.Value, cancellationToken);
        return (IsNew: true, Warning: null);
    }

    /// <summary>
    /// Parses each identifier on its own and silently drops the invalid ones, so one bad field
    /// never blocks the others.
    /// </summary>
    private static BillingInfo? BuildBillingInfo(
        string? fiscalCodeRaw, string? vatRaw, string? sdiCode, string? pec)
    {
        FiscalCode? fc = null;
        VatNumber?  vat = null;

        if (!string.IsNullOrWhiteSpace(fiscalCodeRaw))
        {
            var fcResult = FiscalCode.Create(fiscalCodeRaw.Trim());
            if (!fcResult.IsError) fc = fcResult.Value;
        }

        if (!string.IsNullOrWhiteSpace(vatRaw))
        {
            var vatDigits = vatRaw.TrimStart().ToUpperInvariant();
            // The value is already uppercase, so an ordinal check also catches a lowercase "it"
            // prefix.
            if (vatDigits.StartsWith("IT", StringComparison.Ordinal)) vatDigits = vatDigits[2..];
            var vatResult = VatNumber.CreateItalian(vatDigits);
            if (!vatResult.IsError) vat = vatResult.Value;
        }

        // The SDI code is kept only if it is exactly 7 characters after trimming and uppercasing;
        // for example, " abc1234 " becomes "ABC1234", and a 6-character code becomes null.
        var sdi = sdiCode?.Trim().ToUpperInvariant();
        if (sdi?.Length != 7) sdi = null;

        // PEC is passed through as given, without trimming. When all four parts are absent, the
        // result is null and no billing info is set.
        if (fc is null && vat is null && sdi is null && pec is null) return null;

        // If BillingInfo.Create rejects the combination, null is returned, so the customer is
        // saved without billing info instead of failing.
        var result = BillingInfo.Create(fc, vat, sdi, pec);
        return result.IsError ? null : result.Value;
    }

    /// <summary>
    /// Merges the export into an existing customer by adding only: it replaces billing info when a
    /// new one exists, and otherwise only adds an address or contacts that are missing.
    /// </summary>
    private static void UpdateCustomer(
        Customer      customer,
        FattureInCloudClienteDto dto,
        BillingInfo?  billingInfo,
        bool          isSupplier)
    {
        if (billingInfo is not null)
            customer.UpdateBillingInfo(billingInfo);

        // The supplier flag is only ever turned on here; importing a customer row never clears it.
        if (isSupplier && !customer.IsSupplier)
            customer.SetIsSupplier(true);

        // Add address if the customer has none of this type yet
        if (!string.IsNullOrWhiteSpace(dto.Indirizzo) && !string.IsNullOrWhiteSpace(dto.Comune))
        {
            // The address type follows the stored customer type, not the fiscal code length, which
            // CreateCustomer uses instead.
            var addrType = customer.Type == CustomerType.Person
                ? AddressType.Residence
                : AddressType.RegisteredOffice;

            // An address of that type already on the customer is never overwritten by the export.
            var hasAddress = customer.Addresses.Any(a => a.Type == addrType);
            if (!hasAddress)
            {
                var (street, number) = SplitStreet(dto.Indirizzo);
                var addrResult = Address.Create(
                    type:         addrType,
                    street:       street,
                    streetNumber: number,
                    city:         dto.Comune,
                    province:     dto.Provincia ?? string.Empty,
                    postalCode:   FormatCap(dto.Cap),
                    country:      MapCountry(dto.Paese));

                if (!addrResult.IsError)
                    customer.AddAddress(addrResult.Value);
            }
        }

        // Contacts added on update are never primary; each one is added only if the customer has
        // no contact of that type yet.
        TryAddContact(customer, ContactType.Email,     dto.Email);
        TryAddContact(customer, ContactType.Phone,     dto.Telefono);
        TryAddContact(customer, ContactType.Fax,       dto.Fax);
    }

    private static ErrorOr<Customer> CreateCustomer(
        FattureInCloudClienteDto dto,
        BillingInfo?  billingInfo,
        bool          isSupplier)
    {
        // A 16-char alphanumeric CF always belongs to a natural person (private)
        var isPrivate = dto.FiscalCode?.Trim().Length == 16;

        Customer customer;

        // The 16-character test here trims the fiscal code, while the lookup in
        // UpsertCustomerAsync does not. A padded code can therefore fail the lookup and still be
        // created as a person.
        if (isPrivate)
        {
            // Splits at the first space; for example, "Alpha Beta Gamma" gives first name "Alpha"
            // and last name "Beta Gamma".
            var (first, last) = SplitPersonName(dto.Denominazione);
            var nameResult = PersonName.Create(first, last);
            if (nameResult.IsError) return nameResult.Errors;

            var createResult = Customer.CreatePerson(
                id:          CustomerId.New(),
                name:        nameResult.Value,
                birthInfo:   null,
                billingInfo: billingInfo);

            if (createResult.IsError) return createResult.Errors;
            customer = createResult.Value;
        }
        else
        {
            var compNameResult = CompanyName.Create(dto.Denominazione);
            if (compNameResult.IsError) return compNameResult.Errors;

            var createResult = Customer.CreateCompany(
                id:          CustomerId.New(),
                name:        compNameResult.Value,
                billingInfo: billingInfo);

            if (createResult.IsError) return createResult.Errors;
            customer = createResult.Value;
        }

        // The supplier flag is set after creation because neither factory method takes it.
        if (isSupplier) customer.SetIsSupplier(true);

        // Address
        if (!string.IsNullOrWhiteSpace(dto.Indirizzo) && !string.IsNullOrWhiteSpace(dto.Comune))
        {
            // Private customers don't have Headquarters/LegalHead — use Residence
            var addrType = isPrivate ? AddressType.Residence : AddressType.RegisteredOffice;
            // An address is added only when both street and city are present. An address that
            // fails validation is dropped without a warning.
            var (street, number) = SplitStreet(dto.Indirizzo);
            var addrResult = Address.Create(
                type:         addrType,
                street:       street,
                streetNumber: number,
                city:         dto.Comune,
                province:     dto.Provincia ?? string.Empty,
                postalCode:   FormatCap(dto.Cap),
                country:      MapCountry(dto.Paese));

            if (!addrResult.IsError) customer.AddAddress(addrResult.Value);
        }

        // Contacts
        TryAddContact(customer, ContactType.Email,     dto.Email, isPrimary: true);
        // Only the email is marked primary, and only on creation.
        TryAddContact(customer, ContactType.Phone,     dto.Telefono);
        TryAddContact(customer, ContactType.Fax,       dto.Fax);

        return customer;
    }

    // ── Product ───────────────────────────────────────────────────────────────

    private async Task<(bool IsNew, string? Warning)> UpsertProductAsync(
        FattureInCloudProdottoDto dto,
        Dictionary<string, Category> categoryCache,
        CancellationToken cancellationToken)
    {
        // Resolve or create category
        var categoryName = string.IsNullOrWhiteSpace(dto.Categoria)
            ? "Importati da Fatture in Cloud"
            : dto.Categoria.Trim();

        // A blank Categoria falls back to a single fixed category name shared by all such
        // products. A missing category is created, saved and cached, so later products with the
        // same name (ignoring case) reuse it.
        if (!categoryCache.TryGetValue(categoryName, out var category))
        {
            var catResult = Category.Create(CategoryId.New(), categoryName);
            if (catResult.IsError)
                return (IsNew: false, Warning: $"Impossibile creare categoria '{categoryName}': {catResult.FirstError.Description}");

            await categoryRepository.AddAsync(catResult.Value, cancellationToken);
            category = catResult.Value;
            categoryCache[categoryName] = category;
        }

        // Try to find an existing product with the same name in this category
        var existingProducts = await productRepository.GetByCategoryAsync(category.Id, cancellationToken);
        // A product matches by name ignoring case, or by exact, case-sensitive internal code. The
        // search is limited to the resolved category, and it runs one repository query per
        // product.
        var existing = existingProducts.FirstOrDefault(p =>
            p.Name.Equals(dto.Nome.Trim(), StringComparison.OrdinalIgnoreCase) ||
            (!string.IsNullOrWhiteSpace(dto.Codice) && p.InternalCode == dto.Codice.Trim()));

        // Prices are always EUR. An invalid price yields a warning before any update or create is
        // tried.
        var moneyResult = Lorrenix.Domain.Invoices.ValueObjects.Money.Create(dto.PrezzoNetto, "EUR");
        if (moneyResult.IsError)
            return (IsNew: false, Warning: $"Prezzo non valido per '{dto.Nome}': {moneyResult.FirstError.Description}");

        // The description falls back to the trimmed product name.
        var description = string.IsNullOrWhiteSpace(dto.Descrizione) ? dto.Nome.Trim() : dto.Descrizione.Trim();
        // A VAT nature is set only for a zero rate: the rate's description if given, else
        // "Esente". Any non-zero rate gets null.
        var vatNorm     = dto.AliquotaIva == 0 ? (string.IsNullOrWhiteSpace(dto.DescrizioneAliquotaIva) ? "Esente" : dto.DescrizioneAliquotaIva.Trim()) : null;

        if (existing is not null)
        {
            // An update overwrites every field from the export, including the category, and resets
            // the default discount and duration to null.
            var updateResult = existing.Update(
                categoryId:           category.Id,
                name:                 dto.Nome.Trim(),
                description:          description,
                unitOfMeasure:        dto.UnitaDiMisura?.Trim(),
                defaultUnitPrice:     moneyResult.Value,
                vatRate:              dto.AliquotaIva,
                vatNature:            vatNorm,
                defaultDiscountPercent: null,
                internalCode:         dto.Codice?.Trim(),
                defaultDurationMinutes: null);

            if (updateResult.IsError)
                return (IsNew: false, Warning: $"Impossibile aggiornare '{dto.Nome}': {updateResult.FirstError.Description}");

            await productRepository.UpdateAsync(existing, cancellationToken);
            return (IsNew: false, Warning: null);
        }

        // Creation uses the same values as the update path, with a new id.
        var productResult = Product.Create(
            id:                   ProductId.New(),
            categoryId:           category.Id,
            name:                 dto.Nome.Trim(),
            description:          description,
            unitOfMeasure:        dto.UnitaDiMisura?.Trim(),
            defaultUnitPrice:     moneyResult.Value,
            vatRate:              dto.AliquotaIva,
            vatNature:            vatNorm,
            defaultDiscountPercent: null,
            internalCode:         dto.Codice?.Trim(),
            defaultDurationMinutes: null);

        if (productResult.IsError)
            return (IsNew: false, Warning: $"Impossibile creare '{dto.Nome}': {productResult.FirstError.Description}");

        await productRepository.AddAsync(productResult.Value, cancellationToken);
        return (IsNew: true, Warning: null);
    }

    // ── Sale Invoice ──────────────────────────────────────────────────────────

    private async Task<(bool IsNew, bool Skipped, string? Warning)> ImportSaleInvoiceAsync(
        FattureInCloudFatturaEmessaDto dto,
        CompanyId                      companyId,
        PartySnapshot                  supplierSnapshot,
        string                         rivalsaTipoCassa,
        decimal                        rivalsaRate,
        decimal                        rivalsaVatRate,
        bool                           rivalsaSubjectToWithholding,
        HashSet<string>                existingNumbers,
        CancellationToken              cancellationToken)
    {
        // The number combines Numero and the issue year; for example, Numero 12 gives "12/<year>".
        // A number that is already known returns with neither IsNew nor Skipped set.
        var invoiceNumber = $"{dto.Numero}/{dto.Data.Year}";

        // Already imported: nothing to do
        if (existingNumbers.Contains(invoiceNumber))
            return (IsNew: false, Skipped: false, Warning: null);

        // Resolve existing customer
        Customer? customer = null;

        // Same lookup order as the customer upsert: fiscal code first, then VAT. Lookup errors are
        // treated as "not found".
        if (!string.IsNullOrWhiteSpace(dto.CodiceFiscale) && dto.CodiceFiscale.Length == 16)
        {
            var fc = FiscalCode.Create(dto.CodiceFiscale);
            if (!fc.IsError)
            {
                var byFc = await customerRepository.GetByFiscalCodeAsync(fc.Value, cancellationToken);
                if (!byFc.IsError) customer = byFc.Value;
            }
        }

        if (customer is null && !string.IsNullOrWhiteSpace(dto.VatNumber))
        {
            var vatDigits = dto.VatNumber.TrimStart().ToUpperInvariant();
            if (vatDigits.StartsWith("IT", StringComparison.Ordinal)) vatDigits = vatDigits[2..];
            var parsedVat = VatNumber.CreateItalian(vatDigits);
            if (!parsedVat.IsError)
            {
                var byVat = await customerRepository.GetByVatNumberAsync(parsedVat.Value, cancellationToken);
                if (!byVat.IsError) customer = byVat.Value;
            }
        }

        // When no customer matches, the invoice is stored with a null customer id, and the
        // snapshot is built from the invoice row alone.
        var customerId = customer?.Id;

        // Build customer snapshot
        ErrorOr<PartySnapshot> customerSnapshotResult;

        if (customer is not null)
        {
            // Prefers a Domicile address, else the first address. With no address, the
            // placeholders "—", "00000" and "IT" below fill the required fields.
            var addr = customer.Addresses
                .FirstOrDefault(a => a.Type == AddressType.Domicile)
                    ?? customer.Addresses.FirstOrDefault();

            // The country code comes from the stored VAT number, defaulting to "IT". SDI code and
            // PEC are passed only in this branch.
            customerSnapshotResult = PartySnapshot.Create(
                countryCode:  customer.BillingInfo?.VatNumber?.CountryCode ?? "IT",
                vatId:        customer.BillingInfo?.VatNumber?.Number,
                fiscalCode:   customer.BillingInfo?.FiscalCode?.Value,
                companyName:  customer.CompanyName?.Name,
                firstName:    customer.PersonName?.FirstName,
                lastName:     customer.PersonName?.LastName,
                taxRegime:    null,
                street:       addr?.Street ?? "—",
                streetNumber: addr?.StreetNumber,
                postalCode:   addr?.PostalCode ?? "00000",
                city:         addr?.City ?? "—",
                province:     addr?.Province,
                addressCountry:      addr?.Country ?? "IT",
                sdiCode:      customer.BillingInfo?.SdiCode,
                pecAddress:   customer.BillingInfo?.PecAddress);
        }
        else
        {
            // Anonymous — build from invoice data
            var (first, last) = SplitPersonName(dto.ClienteNome);
            // The VAT number is passed trimmed but keeps any "IT" prefix, unlike the lookup above.
            // The name is split like a person's, with company name always null.
            customerSnapshotResult = PartySnapshot.Create(
                countryCode: "IT",
                vatId:       string.IsNullOrWhiteSpace(dto.VatNumber) ? null : dto.VatNumber.Trim(),
                fiscalCode:  string.IsNullOrWhiteSpace(dto.CodiceFiscale) ? null : dto.CodiceFiscale.Trim().ToUpperInvariant(),
                companyName: null,
                firstName:   first,
                lastName:    last,
                taxRegime:   null,
                street:      "—",
                streetNumber: null,
                postalCode:  "00000",
                city:        "—",
                province:    null,
                addressCountry:     "IT");
        }

        // An invalid snapshot skips the invoice and counts it as skipped, with the snapshot's
        // first error appended.
        if (customerSnapshotResult.IsError)
            return (IsNew: false, Skipped: true,
                    Warning: $"Fattura {invoiceNumber} ({dto.ClienteNome}): cliente non valido — saltata. {customerSnapshotResult.FirstError.Description}");

        var snapshot = customerSnapshotResult.Value;

        var amountResult = Lorrenix.Domain.Invoices.ValueObjects.Money.Create(dto.Imponibile, "EUR");
        if (amountResult.IsError)
            return (IsNew: false, Skipped: true,
                    Warning: $"Fattura {invoiceNumber}: importo non valido — saltata.");

        // Build line items
        var lines = new List<InvoiceLine>();
        // The whole taxable amount becomes one line with quantity 1. The rate is derived from the
        // amounts: Iva 220 on Imponibile 1000 gives 22. Math.Round uses banker's rounding, so 22.5
        // becomes 22, and a zero base gives rate 0.
        var lineResult = InvoiceLine.Create(
            lineNumber:  1,
            description: "Prestazione professionale",
            quantity:    1m,
            unitPrice:   amountResult.Value,
            vatRate:     dto.Imponibile == 0 ? 0m : Math.Round(dto.Iva * 100m / dto.Imponibile),
            vatNature:   dto.Iva == 0 ? "N2.2" : null);

        // A rejected line skips the whole invoice, since an invoice is built only with this single
        // line.
        if (lineResult.IsError)
            return (IsNew: false, Skipped: true,
                    Warning: $"Fattura {invoiceNumber}: riga non valida — saltata. {lineResult.FirstError.Description}");

        lines.Add(lineResult.Value);

        // Rivalsa
        var rivalsa = (Lorrenix.Domain.Invoices.ValueObjects.Rivalsa?)null;
        // RivalsaInps only triggers the rivalsa; its own amount is not used. The rivalsa is built
        // from the supplier defaults on Imponibile, and a failure silently drops it.
        if (dto.RivalsaInps > 0)
        {
            var rivalsaImponibile = Lorrenix.Domain.Invoices.ValueObjects.Money.Create(dto.Imponibile, "EUR");
            if (!rivalsaImponibile.IsError)
            {
                var rivalsaResult = Lorrenix.Domain.Invoices.ValueObjects.Rivalsa.Create(
                    tipoCassa:           rivalsaTipoCassa,
                    rate:                rivalsaRate,
                    taxableBase:         rivalsaImponibile.Value,
                    vatRate:             rivalsaVatRate,
                    subjectToWithholding: rivalsaSubjectToWithholding);
                if (!rivalsaResult.IsError) rivalsa = rivalsaResult.Value;
            }
        }

        // Cassa previdenziale — reported as a warning since it isn't imported
        string? cassaWarning = null;
        // The pension fund amounts are summed and formatted with the current culture's currency
        // format. The invoice is still imported, and this warning is returned with it.
        if (dto.CassaPrevidenziale > 0 || dto.AltraCassaPrevidenziale > 0)
            cassaWarning = $"Fattura {invoiceNumber}: cassa previdenziale ({dto.CassaPrevidenziale + dto.AltraCassaPrevidenziale:C}) non importata — verificare manualmente.";

        // Every imported invoice gets a new id, Sent status, EUR currency and no payments, with
        // the supplier and customer snapshots built above.
        var invoiceResult = Domain.Invoices.Invoice.Reconstitute(
            id:             InvoiceId.New(),
            type:           InvoiceType.Invoice,
            status:         InvoiceStatus.Sent,
            customerId:     customerId,
            companyId:      companyId,
            number:         invoiceNumber,
            issueDate:      dto.Data,
            receiptDate:    null,
            currency:       "EUR",
            description:    null,
            supplier:       supplierSnapshot,
            customer:       snapshot,
            withholdingTax: null,
            stamp:          null,
            transmissionData: null!,
            lines:          lines,
            payments:       [],
            xmlContent:     null,
            sdiTracking:    null,
            rivalsa:        rivalsa);

        // A save error turns into a skipped invoice with a warning, and the number is not
        // recorded.
        var saveResult = await invoiceRepository.AddAsync(invoiceResult, cancellationToken);
        if (saveResult.IsError)
            return (IsNew: false, Skipped: true,
                    Warning: $"Fattura {invoiceNumber}: errore nel salvataggio — {saveResult.FirstError.Description}");

        // Recording the number only after a successful save means a failed row does not block a
        // later row with the same number.
        existingNumbers.Add(invoiceNumber);
        return (IsNew: true, Skipped: false, Warning: cassaWarning);
    }

    // ── Name / address helpers ────────────────────────────────────────────────

    private static (string First, string Last) SplitPersonName(string denominazione)
    {
        // Splits on the first space only. A blank name gives "SCONOSCIUTO" for both parts, and a
        // single word gets "-" as its last name.
        var parts = denominazione.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
        return parts.Length switch
        {
            0 => ("SCONOSCIUTO", "SCONOSCIUTO"),
            1 => (parts[0],      "-"),
            _ => (parts[0],      parts[1])
        };
    }

    /// <summary>
    /// Splits an address line into Street and StreetNumber.
    /// </summary>
    private static (string Street, string StreetNumber) SplitStreet(string address)
    {
        // Expected format: "<street> <number>" or "<street>, <number>"
        var trimmed  = address.Trim().TrimEnd(',');
        // Examples: "Via Roma 10" gives ("Via Roma", "10"); "Via Roma, 10" gives ("Via Roma",
        // "10") after the comma is trimmed; "Piazza 5A" gives ("Piazza", "5A").
        var tokens   = trimmed.Split(' ', StringSplitOptions.RemoveEmptyEntries);

        // A one-word address has no number and is returned whole.
        if (tokens.Length < 2) return (trimmed, string.Empty);

        // Last token is usually the civic number
        var last = tokens[^1];
        // Street number is usually a digit (possibly with a letter suffix)
        if (char.IsDigit(last[0]))
            return (string.Join(' ', tokens[..^1]).TrimEnd(','), last);

        // When the last token does not start with a digit, as in "Corso Italia", the whole line is
        // the street and the number is empty.
        return (trimmed, string.Empty);
    }

    /// <summary>
    /// Always returns a value, using "00000" for blank input.
    /// </summary>
    private static string FormatCap(string? cap)
    {
        if (string.IsNullOrWhiteSpace(cap)) return "00000";
        // Handle numeric strings like "94100.00" → "94100"
        if (decimal.TryParse(cap, NumberStyles.Number, CultureInfo.InvariantCulture, out var numeric))
            return ((int)numeric).ToString("D5");
        // A non-numeric code is trimmed and left-padded; for example, "AB12" becomes "0AB12".
        return cap.Trim().PadLeft(5, '0');
    }

    /// <summary>
    /// Matches trimmed, uppercased Italian or English country names. Null and any unlisted value
    /// map to "IT".
    /// </summary>
    private static string MapCountry(string? paese) =>
        paese?.Trim().ToUpperInvariant() switch
        {
            "ITALIA" or "ITALY" => "IT",
            "FRANCE" or "FRANCIA" => "FR",
            "GERMANY" or "GERMANIA" => "DE",
            "SPAGNA" or "SPAIN" => "ES",
            "SVIZZERA" or "SWITZERLAND" => "CH",
            "AUSTRIA" => "AT",
            "BELGIO" or "BELGIUM" => "BE",
            _ => "IT"
        };

    /// <summary>
    /// Skips blank values and any type the customer already has, so at most one contact per type
    /// comes from an import. A value that Contact.Create rejects is dropped without a warning.
    /// </summary>
    private static void TryAddContact(Customer customer, ContactType type, string? value, bool isPrimary = false)
    {
        if (string.IsNullOrWhiteSpace(value)) return;
        if (customer.Contacts.Any(c => c.Type == type)) return;

        var result = Domain.Customers.ValueObjects.Contact.Create(type, value, isPrimary);
        if (!result.IsError) customer.AddContact(result.Value);
    }
}
