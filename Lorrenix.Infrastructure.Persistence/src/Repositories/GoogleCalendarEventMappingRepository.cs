/*
 * Keeps the link between an appointment and its Google Calendar event in the selected company's
 * database. Each call resolves Ctx, which throws when no company is selected. Lookups and deletes
 * match on AppointmentId, while UpsertAsync chooses between insert and update by the document Id
 * the mapper produces. GetPendingAsync returns every mapping whose SyncStatus is not the literal
 * "Synced".
 */
using BLite.Core.Query;
using Lorrenix.Domain.Appointments;
using Lorrenix.Domain.Appointments.GoogleCalendar;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Mapping;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

/// <summary>
/// Implementazione BLite di <see cref="IGoogleCalendarEventMappingRepository"/>.
/// </summary>
internal sealed class GoogleCalendarEventMappingRepository : IGoogleCalendarEventMappingRepository
{
    private readonly ICompanyContextManager _manager;
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public GoogleCalendarEventMappingRepository(ICompanyContextManager manager) => _manager = manager;

    public async Task<GoogleCalendarEventMapping?> GetByAppointmentIdAsync(
        AppointmentId appointmentId, CancellationToken cancellationToken = default)
    {
        var documents = await Ctx.GoogleCalendarEventMappings.AsQueryable()
            .Where(x => x.AppointmentId == appointmentId.Value)
            .ToListAsync(cancellationToken);
        // If several documents share the appointment id, only the first one returned is mapped.
        // None gives null.
        var document = documents.FirstOrDefault();

        return document is null ? null : GoogleCalendarEventMappingDocumentMapper.ToDomain(document);
    }

    public async Task UpsertAsync(
        GoogleCalendarEventMapping mapping, CancellationToken cancellationToken = default)
    {
        var document = GoogleCalendarEventMappingDocumentMapper.ToDocument(mapping);
        // Whether the Id already exists decides insert versus update. This takes two separate
        // calls: a lookup, then a write.
        var existing = await Ctx.GoogleCalendarEventMappings
            .FindByIdAsync(document.Id, cancellationToken);

        if (existing is null)
        {
            await Ctx.GoogleCalendarEventMappings.InsertAsync(document, cancellationToken);
        }
        else
        {
            await Ctx.GoogleCalendarEventMappings.UpdateAsync(document, cancellationToken);
        }
    }

    public async Task DeleteByAppointmentIdAsync(
        AppointmentId appointmentId, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.GoogleCalendarEventMappings.AsQueryable()
            .Where(x => x.AppointmentId == appointmentId.Value)
            .ToListAsync(cancellationToken);

        // Every matching document is deleted one at a time, so duplicates for the same appointment
        // are all removed. No match means nothing happens.
        foreach (var document in existing)
        {
            await Ctx.GoogleCalendarEventMappings.DeleteAsync(document.Id, cancellationToken);
        }
    }

    public async Task<IReadOnlyList<GoogleCalendarEventMapping>> GetPendingAsync(
        CancellationToken cancellationToken = default)
    {
        // The comparison is on the plain string, so any other value, including an unrecognised or
        // null status, counts as pending.
        var documents = await Ctx.GoogleCalendarEventMappings.AsQueryable()
            .Where(x => x.SyncStatus != "Synced")
            .ToListAsync(cancellationToken);

        return documents.Select(GoogleCalendarEventMappingDocumentMapper.ToDomain).ToList();
    }

    public async Task<IReadOnlyList<GoogleCalendarEventMapping>> GetAllAsync(
        CancellationToken cancellationToken = default)
    {
        var documents = await Ctx.GoogleCalendarEventMappings.AsQueryable().ToListAsync(cancellationToken);
        return documents.Select(GoogleCalendarEventMappingDocumentMapper.ToDomain).ToList();
    }
}
