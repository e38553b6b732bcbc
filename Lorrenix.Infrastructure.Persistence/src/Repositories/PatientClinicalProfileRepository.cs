/*
 * Stores patient clinical profiles in the current company's database context and converts them to
 * and from documents with PatientClinicalProfileDocumentMapper. Lookup, update and delete report a
 * missing record as a PatientClinicalProfile.NotFound error. Update and delete read the record
 * before writing it. The query methods filter on document fields, so domain ids and enums are
 * first turned into the stored forms. The customer id becomes its text and the profile becomes an
 * int. Every result is loaded and then mapped in memory.
 */
using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Operators;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;
using BLite.Core;
using BLite.Core.Query;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class PatientClinicalProfileRepository(
    ICompanyContextManager manager) : IPatientClinicalProfileRepository
{
    /// <summary>
    /// Read on every access, so each operation follows the company selected at that moment. With no
    /// company selected, calls throw InvalidOperationException instead of returning an error.
    /// </summary>
    private Context.LorrenixDbContext Ctx => manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public async Task<ErrorOr<PatientClinicalProfile>> GetByIdAsync(
        PatientClinicalProfileId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.PatientClinicalProfiles.FindByIdAsync(id, cancellationToken);

        // The message interpolates the id itself rather than id.Value, so its text depends on the
        // id type's string form.
        return doc is null
            ? Error.NotFound(
                "PatientClinicalProfile.NotFound",
                $"Cartella '{id}' non trovata.")
            : PatientClinicalProfileDocumentMapper.ToDomain(doc);
    }

    public async Task<ErrorOr<IReadOnlyList<PatientClinicalProfile>>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        // Returns profiles for all customers in the current company. An empty store gives an empty
        // list.
        var docs = await Ctx.PatientClinicalProfiles.AsQueryable().ToListAsync(cancellationToken);

        return ErrorOrFactory.From<IReadOnlyList<PatientClinicalProfile>>(docs
            .Select(PatientClinicalProfileDocumentMapper.ToDomain)
            .ToList());
    }

    public async Task<bool> ExistsAsync(
        PatientClinicalProfileId id, CancellationToken cancellationToken = default)
    {
        // Going through GetByIdAsync means the document is also mapped. Any error result counts as
        // "does not exist", not just NotFound.
        var result = await GetByIdAsync(id, cancellationToken);

        return !result.IsError;
    }

    public async Task<ErrorOr<PatientClinicalProfile>> AddAsync(
        PatientClinicalProfile entity, CancellationToken cancellationToken = default)
    {
        var doc = PatientClinicalProfileDocumentMapper.ToDocument(entity);
        // Inserted without checking for an existing id. The method then returns the entity it was
        // given.
        await Ctx.PatientClinicalProfiles.InsertAsync(doc, cancellationToken);

        return entity;
    }

    public async Task<ErrorOr<Updated>> UpdateAsync(
        PatientClinicalProfile entity, CancellationToken cancellationToken = default)
    {
        // Guard lookup only. The found document is replaced by one freshly built from the entity.
        var existing = await Ctx.PatientClinicalProfiles.FindByIdAsync(entity.Id, cancellationToken);
        if (existing is null)
            return Error.NotFound(
                "PatientClinicalProfile.NotFound",
                $"Cartella '{entity.Id}' non trovata.");

        var doc = PatientClinicalProfileDocumentMapper.ToDocument(entity);
        await Ctx.PatientClinicalProfiles.UpdateAsync(doc, cancellationToken);

        return Result.Updated;
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(
        PatientClinicalProfileId id, CancellationToken cancellationToken = default)
    {
        // Checks first so that a missing id returns NotFound instead of reaching DeleteAsync.
        var existing = await Ctx.PatientClinicalProfiles.FindByIdAsync(id, cancellationToken);
        if (existing is null)
            return Error.NotFound(
                "PatientClinicalProfile.NotFound",
                $"Cartella '{id}' non trovata.");

        await Ctx.PatientClinicalProfiles.DeleteAsync(id, cancellationToken);

        return Result.Deleted;
    }

    public async Task<ErrorOr<PatientClinicalProfile>> GetByCustomerAndProfileAsync(
        CustomerId customerId,
        ProfessionalProfile profile,
        CancellationToken cancellationToken = default)
    {
        // Query diretta sul campo Profile cached nel document.
        var customerIdStr = customerId.Value.ToString();
        // The document keeps the profile as an integer, so the enum is cast to its underlying
        // value. For example, a member whose value is 2 matches documents with Profile == 2.
        var profileInt = (int)profile;

        // Both conditions must hold: same customer text and same profile number. Every match is
        // loaded before one is picked.
        var docs = await Ctx.PatientClinicalProfiles.AsQueryable()
            .Where(x => x.PatientCustomerId == customerIdStr && x.Profile == profileInt)
            .ToListAsync(cancellationToken);

        // If several documents match the pair, the first in store order is used. No ordering is
        // applied, so this code does not decide which one that is.
        var doc = docs.FirstOrDefault();

        return doc is null
            ? Error.NotFound(
                "PatientClinicalProfile.NotFound",
                $"Nessuna cartella aperta per il paziente {customerId} e il profilo {profile}.")
            : PatientClinicalProfileDocumentMapper.ToDomain(doc);
    }

    /// <summary>
    /// Query cross-cliente filtrata per OwnerOperatorId.
    /// </summary>
    public async Task<ErrorOr<IReadOnlyList<PatientClinicalProfile>>> ListForOperatorAsync(
        OperatorId operatorId, CancellationToken cancellationToken = default)
    {
        // The owner operator id is compared with the raw Value of the domain id. No text
        // conversion is done, unlike the customer filters.
        var opGuid = operatorId.Value;
        var docs = await Ctx.PatientClinicalProfiles.AsQueryable()
            .Where(x => x.OwnerOperatorId == opGuid)
            .ToListAsync(cancellationToken);

        return ErrorOrFactory.From<IReadOnlyList<PatientClinicalProfile>>(docs
            .Select(PatientClinicalProfileDocumentMapper.ToDomain)
            .ToList());
    }

    /// <summary>
    /// Query per singolo cliente, filtrata sul PatientCustomerId.
    /// </summary>
    public async Task<ErrorOr<IReadOnlyList<PatientClinicalProfile>>> ListForCustomerAsync(
        CustomerId customerId, CancellationToken cancellationToken = default)
    {
        // The comparison is exact string equality, so a document matches only when it holds the
        // same textual form of the customer id.
        var customerIdStr = customerId.Value.ToString();
        var docs = await Ctx.PatientClinicalProfiles.AsQueryable()
            .Where(x => x.PatientCustomerId == customerIdStr)
            .ToListAsync(cancellationToken);

        return ErrorOrFactory.From<IReadOnlyList<PatientClinicalProfile>>(docs
            .Select(PatientClinicalProfileDocumentMapper.ToDomain)
            .ToList());
    }
}
