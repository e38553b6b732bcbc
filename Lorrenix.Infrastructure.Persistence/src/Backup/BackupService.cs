/*
 * Copies each company's master record and its per-company document collections into ZIP entries as
 * JSON, and writes them back into the databases. ExportCompanyAsync and ExportFullAsync only
 * choose which master records to include; both go through ExportAsync. ImportAsync reads the
 * manifest, upserts each listed company's master record and then hands each collection to a
 * BackupSet. The same Sets list drives export and import, so a collection added there is covered
 * in both directions. WithContextAsync chooses the database context for each company: either the
 * one the manager already holds or a new one from the factory.
 */
using System.IO.Compression;
using System.Text.Json;
using BLite.Core.Collections;
using ErrorOr;
using Lorrenix.Application;
using Lorrenix.Domain.Companies;
using Lorrenix.Infrastructure.Persistence.Backup;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence;

/// <summary>
/// Exports companies to a ZIP and imports them back. The ZIP holds manifest.json and, per company,
/// companies/&lt;id&gt;/company.json (the master record) plus one JSON file per collection. The
/// content is plain documents, not the encrypted database files, so a backup can be restored on a
/// device whose database key differs.
/// </summary>
public sealed class BackupService : IBackupService
{
    /// <summary>
    /// One options instance serves every read and write. Export and import must keep using the same
    /// settings, because System.Text.Json matches property names case-sensitively by default and a
    /// changed naming policy would read older backups with fields missing.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new() { WriteIndented = false };

    private readonly LorrenixMasterDbContext _master;
    private readonly ICompanyContextManager _manager;
    private readonly Func<CompanyId, LorrenixDbContext> _contextFactory;
    /// <summary>
    /// Stored in every exported manifest; ImportAsync never reads it back or compares it.
    /// </summary>
    private readonly string _userId;

    public BackupService(
        LorrenixMasterDbContext master,
        ICompanyContextManager manager,
        Func<CompanyId, LorrenixDbContext> contextFactory,
        string userId)
    {
        _master = master;
        _manager = manager;
        _contextFactory = contextFactory;
        _userId = userId;
    }

    public async Task ExportCompanyAsync(string destinationPath, CancellationToken ct = default)
    {
        // With no company selected this throws instead of returning an ErrorOr error as
        // ImportAsync does.
        var companyId = _manager.CurrentCompanyId
            ?? throw new InvalidOperationException("Nessuna azienda selezionata.");
        var company = await _master.Companies.FindByIdAsync(companyId, ct)
            ?? throw new InvalidOperationException("Azienda corrente non trovata.");
        await ExportAsync(destinationPath, BackupManifest.KindCompany, [company], ct);
    }

    public async Task ExportFullAsync(string destinationPath, CancellationToken ct = default)
    {
        // Every master record is loaded into memory. With no companies, the ZIP holds only the
        // manifest.
        var companies = _master.Companies.AsQueryable().ToList();
        await ExportAsync(destinationPath, BackupManifest.KindFull, companies, ct);
    }

    public async Task<ErrorOr<Success>> ImportAsync(string sourcePath, CancellationToken ct = default)
    {
        if (!File.Exists(sourcePath))
            return Error.NotFound("Backup.NotFound", "File di backup non trovato.");

        try
        {
            // A damaged archive throws InvalidDataException here or on a later read, which the
            // first catch maps to InvalidFile.
            using var zip = ZipFile.OpenRead(sourcePath);
            var manifestEntry = zip.GetEntry(BackupManifest.ManifestFileName);
            if (manifestEntry is null)
                return Error.Validation("Backup.InvalidFile", "Il file non è un backup valido (manifest mancante).");

            BackupManifest? manifest;
            await using (var s = manifestEntry.Open())
                manifest = await JsonSerializer.DeserializeAsync<BackupManifest>(s, Json, ct);
            // A manifest from a newer format version is refused, while equal or older versions are
            // accepted. A JSON null manifest is refused too.
            if (manifest is null || manifest.Version > BackupManifest.CurrentVersion)
                return Error.Validation("Backup.UnsupportedVersion", "Versione del backup non supportata.");

            // The manifest, not the folders in the ZIP, decides which companies are restored, so
            // folders it does not list are ignored.
            foreach (var entry in manifest.Companies)
            {
                var dir = $"companies/{entry.Id}/";
                // entry.Id must match the string form used as the folder name at export, which is
                // company.Id.Value.ToString().
                var company = await ReadAsync<CompanyDocument>(zip, dir + "company.json", ct);
                if (company is null)
                    return Error.Validation("Backup.InvalidFile", $"Dati azienda mancanti nel backup: {entry.Id}.");

                // The upsert is keyed on the id inside company.json, not on entry.Id from the
                // manifest.
                if (await _master.Companies.FindByIdAsync(company.Id, ct) is null)
                    await _master.Companies.InsertAsync(company, ct);
                else
                    await _master.Companies.UpdateAsync(company, ct);

                // The matching context is opened only after the master record exists, so a new
                // company is registered before its collections are written.
                await WithContextAsync(company.Id, async ctx =>
                {
                    foreach (var set in Sets(ctx))
                        await set.ImportAsync(zip, dir, ct);
                });
            }

            return Result.Success;
        }
        catch (Exception ex) when (ex is InvalidDataException or JsonException)
        {
            return Error.Validation("Backup.InvalidFile", "Il file di backup è danneggiato o non valido.");
        }
        catch (Exception ex) when (ex is not OperationCanceledException)
        {
            return Error.Failure("Backup.ImportFailed", $"Importazione non riuscita: {ex.Message}");
        }
    }

    private async Task ExportAsync(string destinationPath, string kind, IReadOnlyList<CompanyDocument> companies, CancellationToken ct)
    {
        // Companies is filled inside the loop as each company is written, so the manifest can only
        // be written after the loop.
        var manifest = new BackupManifest
        {
            Kind = kind,
            UserId = _userId,
            CreatedAt = DateTimeOffset.UtcNow,
        };

        // Written to a temporary file first, so a failed export never leaves a half-written ZIP
        // at the destination.
        var tempPath = destinationPath + ".tmp";
        try
        {
            // The using block must close before the move, because disposing the archive is what
            // writes the ZIP's central directory. Moving any earlier would publish an unreadable
            // file.
            using (var zip = ZipFile.Open(tempPath, ZipArchiveMode.Create))
            {
                foreach (var company in companies)
                {
                    var id = company.Id.Value.ToString();
                    manifest.Companies.Add(new BackupManifest.CompanyEntry { Id = id, DisplayName = DisplayName(company) });
                    var dir = $"companies/{id}/";
                    await WriteAsync(zip, dir + "company.json", company, ct);
                    await WithContextAsync(company.Id, async ctx =>
                    {
                        foreach (var set in Sets(ctx))
                            await set.ExportAsync(zip, dir, ct);
                    });
                }
                // The manifest goes in last, once its company list is complete.
                await WriteAsync(zip, BackupManifest.ManifestFileName, manifest, ct);
            }
            // overwrite replaces an existing backup at the destination only after a complete
            // archive exists.
            File.Move(tempPath, destinationPath, overwrite: true);
        }
        finally
        {
            // After a successful move the temporary path no longer exists, so this deletes only
            // what a failed or cancelled export left behind.
            if (File.Exists(tempPath)) File.Delete(tempPath);
        }
    }

    /// <summary>
    /// The open company uses the context already held by the manager; any other company is opened
    /// through the factory and closed again afterwards.
    /// </summary>
    private async Task WithContextAsync(CompanyId companyId, Func<LorrenixDbContext, Task> action)
    {
        // Both checks must hold: if the manager reports the id but holds no context, the factory
        // is used instead.
        if (_manager.CurrentCompanyId == companyId && _manager.Current is { } current)
        {
            await action(current);
            return;
        }

        // A factory-made context is disposed here when the action finishes or throws. The
        // manager's own context is never disposed here.
        using var ctx = _contextFactory(companyId);
        await action(ctx);
    }

    /// <summary>
    /// If CompanyName is null and LastName is null, the interpolation gives "First " and Trim
    /// removes the space. If both names are null, the result is an empty string, not null. If
    /// SupplierInfo itself is absent, the result is null.
    /// </summary>
    private static string? DisplayName(CompanyDocument c) =>
        c.SupplierInfo is not { } si ? null : si.CompanyName ?? $"{si.FirstName} {si.LastName}".Trim();

    /// <summary>
    /// A fresh list is built per call, bound to the given context. Each name is also the JSON file
    /// name, so renaming one makes older backups' file go unnoticed: an absent file leaves that
    /// collection untouched.
    /// </summary>
    private static IEnumerable<IBackupSet> Sets(LorrenixDbContext ctx) =>
    [
        new BackupSet<Domain.Customers.CustomerId, CustomerDocument>("customers", ctx.Customers, d => d.Id),
        new BackupSet<Domain.Invoices.InvoiceId, InvoiceDocument>("invoices", ctx.Invoices, d => d.Id),
        new BackupSet<string, ModuleSettingsDocument>("modulesettings", ctx.ModuleSettings, d => d.Id),
        new BackupSet<Domain.Catalog.CategoryId, CategoryDocument>("categories", ctx.Categories, d => d.Id),
        new BackupSet<Domain.Catalog.ProductId, ProductDocument>("products", ctx.Products, d => d.Id),
        new BackupSet<Domain.PurchaseInvoices.PurchaseInvoiceId, PurchaseInvoiceDocument>("purchaseinvoices", ctx.PurchaseInvoices, d => d.Id),
        new BackupSet<Domain.Operators.OperatorId, OperatorDocument>("operators", ctx.Operators, d => d.Id),
        new BackupSet<string, OperatorsModuleSettingsDocument>("operatorsmodulesettings", ctx.OperatorsModuleSettings, d => d.Id),
        new BackupSet<Domain.Privacy.Audit.AuditEntryId, AuditEntryDocument>("auditentries", ctx.AuditEntries, d => d.Id),
        new BackupSet<Domain.Privacy.DataSubjectRequests.DataSubjectRequestId, DataSubjectRequestDocument>("datasubjectrequests", ctx.DataSubjectRequests, d => d.Id),
        new BackupSet<Domain.Privacy.TreatmentRecords.TreatmentRecordId, TreatmentRecordDocument>("treatmentrecords", ctx.TreatmentRecords, d => d.Id),
        new BackupSet<Domain.Privacy.Consents.ConsentDefinitionId, ConsentDefinitionDocument>("consentdefinitions", ctx.ConsentDefinitions, d => d.Id),
        new BackupSet<Domain.Privacy.Consents.ConsentRecordId, ConsentRecordDocument>("consentrecords", ctx.ConsentRecords, d => d.Id),
        new BackupSet<Guid, AppointmentDocument>("appointments", ctx.Appointments, d => d.Id),
        new BackupSet<Guid, AppointmentResourceDocument>("appointmentresources", ctx.AppointmentResources, d => d.Id),
        new BackupSet<string, AppointmentsModuleSettingsDocument>("appointmentsmodulesettings", ctx.AppointmentsModuleSettings, d => d.Id),
        new BackupSet<Domain.PatientFiles.PatientClinicalProfileId, PatientClinicalProfileDocument>("patientclinicalprofiles", ctx.PatientClinicalProfiles, d => d.Id),
        new BackupSet<Domain.PatientFiles.ClinicalEpisodeId, ClinicalEpisodeDocument>("clinicalepisodes", ctx.ClinicalEpisodes, d => d.Id),
        new BackupSet<string, BodyChartCustomViewDocument>("bodychartcustomviews", ctx.BodyChartCustomViews, d => d.Id),
        new BackupSet<string, PrivacySignatureRequestDocument>("privacysignaturerequests", ctx.PrivacySignatureRequests, d => d.Id),
        new BackupSet<Guid, RemoteClientDocument>("remoteclients", ctx.RemoteClients, d => d.Id),
        new BackupSet<string, RemoteAccessSettingsDocument>("remoteaccesssettings", ctx.RemoteAccessSettings, d => d.Id),
        new BackupSet<string, GoogleCalendarEventMappingDocument>("googlecalendareventmappings", ctx.GoogleCalendarEventMappings, d => d.Id),
        new BackupSet<string, GoogleCalendarSettingsDocument>("googlecalendarsettings", ctx.GoogleCalendarSettings, d => d.Id),
        new BackupSet<string, TesseraSanitariaSettingsDocument>("tesserasanitariasettings", ctx.TesseraSanitariaSettings, d => d.Id),
        new BackupSet<string, StsSubmissionDocument>("stssubmissions", ctx.StsSubmissions, d => d.Id),
        new BackupSet<string, AccountantSettingsDocument>("accountantsettings", ctx.AccountantSettings, d => d.Id),
    ];

    private static async Task WriteAsync<T>(ZipArchive zip, string name, T value, CancellationToken ct)
    {
        // The entry stream is disposed before returning; ZipArchive in Create mode allows only one
        // open entry at a time, so the next CreateEntry depends on it.
        await using var s = zip.CreateEntry(name, CompressionLevel.Optimal).Open();
        await JsonSerializer.SerializeAsync(s, value, Json, ct);
    }

    private static async Task<T?> ReadAsync<T>(ZipArchive zip, string name, CancellationToken ct)
    {
        var entry = zip.GetEntry(name);
        // A missing entry yields null for reference types; callers read that as "nothing to
        // restore" or as missing company data. An entry holding JSON null also yields null.
        if (entry is null) return default;
        await using var s = entry.Open();
        return await JsonSerializer.DeserializeAsync<T>(s, Json, ct);
    }

    private interface IBackupSet
    {
        Task ExportAsync(ZipArchive zip, string dir, CancellationToken ct);
        Task ImportAsync(ZipArchive zip, string dir, CancellationToken ct);
    }

    /// <summary>
    /// Binds a file name, a collection and an id selector so that export and import can treat every
    /// document type alike.
    /// </summary>
    private sealed class BackupSet<TId, T>(string name, IDocumentCollection<TId, T> collection, Func<T, TId> getId) : IBackupSet
        where T : class
    {
        public Task ExportAsync(ZipArchive zip, string dir, CancellationToken ct) =>
            WriteAsync(zip, dir + name + ".json", collection.AsQueryable().ToList(), ct);

        /// <summary>
        /// The collection is replaced: documents missing from the backup are removed, the others
        /// inserted or overwritten. A collection absent from the ZIP is left as it is.
        /// </summary>
        public async Task ImportAsync(ZipArchive zip, string dir, CancellationToken ct)
        {
            var docs = await ReadAsync<List<T>>(zip, dir + name + ".json", ct);
            if (docs is null) return;

            // Ids are compared with TId equality, so strongly typed ids must compare by value for
            // existing documents to match.
            var incoming = docs.Select(getId).ToHashSet();
            // The list is taken in full before any delete, so deletions do not change the sequence
            // being walked.
            foreach (var existing in collection.AsQueryable().ToList())
            {
                var id = getId(existing);
                if (!incoming.Contains(id))
                    await collection.DeleteAsync(id, ct);
            }

            foreach (var doc in docs)
            {
                // Example: existing ids {1, 2} and a backup with {2, 3} leave 1 deleted, 2 updated
                // and 3 inserted. An empty array deletes everything. If an id appears twice in the
                // backup, the first copy is inserted and the second updates it, so the later copy
                // is what remains.
                if (await collection.FindByIdAsync(getId(doc), ct) is null)
                    await collection.InsertAsync(doc, ct);
                else
                    await collection.UpdateAsync(doc, ct);
            }
        }
    }
}
