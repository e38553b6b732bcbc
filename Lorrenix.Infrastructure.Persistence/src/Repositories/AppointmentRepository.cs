/*
 * Stores and reads appointments in the currently selected company's database, converting between
 * domain objects and documents with AppointmentDocumentMapper. Date-range queries turn calendar
 * days into UTC tick bounds and filter on the stored start time. Writes of appointments that start
 * in the future also queue an embedding job for the company that is current at that moment.
 */
using ErrorOr;
using Lorrenix.Application.Embedding;
using Lorrenix.Domain.Appointments;
using Lorrenix.Infrastructure.Persistence.Companies;
using Lorrenix.Infrastructure.Persistence.Context;
using Lorrenix.Infrastructure.Persistence.Mapping;
using static BLite.Core.Query.BLiteQueryableExtensions;

namespace Lorrenix.Infrastructure.Persistence.Repositories;

internal sealed class AppointmentRepository : IAppointmentRepository
{
    private readonly ICompanyContextManager _manager;
    private readonly IEmbeddingQueue        _queue;

    /// <summary>
    /// Resolved again on every access and not cached, so each call uses whichever company is
    /// current; with none selected it throws InvalidOperationException.
    /// </summary>
    private LorrenixDbContext Ctx => _manager.Current
        ?? throw new InvalidOperationException("Nessuna azienda selezionata.");

    public AppointmentRepository(ICompanyContextManager manager, IEmbeddingQueue queue)
    {
        _manager = manager;
        _queue   = queue;
    }

    public async Task<Appointment?> FindByIdAsync(AppointmentId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Appointments.FindByIdAsync(id.Value, cancellationToken);
        return doc is null ? null : AppointmentDocumentMapper.ToDomain(doc);
    }

    public async Task<List<Appointment>> GetForWeekAsync(DateOnly weekStart, DateOnly weekEnd, CancellationToken cancellationToken = default)
    {
        // Days are read as UTC midnight to the last tick of the day (TimeOnly.MaxValue), so both
        // ends are inclusive, e.g. Monday to Sunday covers seven full days.
        var startTicks = new DateTimeOffset(weekStart.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero).UtcTicks;
        var endTicks   = new DateTimeOffset(weekEnd.ToDateTime(TimeOnly.MaxValue), TimeSpan.Zero).UtcTicks;

        var docs = await Ctx.Appointments.AsQueryable()
            .Where(x => x.StartTicks >= startTicks && x.StartTicks <= endTicks)
            .ToListAsync(cancellationToken);
        return docs.Select(AppointmentDocumentMapper.ToDomain).ToList();
    }

    public async Task<List<Appointment>> GetByCustomerAsync(string linkedCustomerId, CancellationToken cancellationToken = default)
    {
        var docs = await Ctx.Appointments.AsQueryable()
            .Where(x => x.SubjectLinkedCustomerId == linkedCustomerId)
            .ToListAsync(cancellationToken);
        return docs.Select(AppointmentDocumentMapper.ToDomain).ToList();
    }

    public async Task<List<Appointment>> GetByResourceAsync(Guid resourceId, DateOnly from, DateOnly to, CancellationToken cancellationToken = default)
    {
        var fromTicks = new DateTimeOffset(from.ToDateTime(TimeOnly.MinValue), TimeSpan.Zero).UtcTicks;
        var toTicks = new DateTimeOffset(to.ToDateTime(TimeOnly.MaxValue), TimeSpan.Zero).UtcTicks;

        var docs = await Ctx.Appointments.AsQueryable()
            .Where(x => x.StartTicks >= fromTicks && x.StartTicks <= toTicks)
            .ToListAsync(cancellationToken);
        // Only the date filter runs in the query. The resource check runs in memory, so every
        // appointment in the range is loaded first.
        return docs.Where(x => x.ResourceIds.Contains(resourceId)).Select(AppointmentDocumentMapper.ToDomain).ToList();
    }

    public async Task AddAsync(Appointment appointment, CancellationToken cancellationToken = default)
    {
        var doc = AppointmentDocumentMapper.ToDocument(appointment);
        await Ctx.Appointments.InsertAsync(doc, cancellationToken);

        // Only appointments starting after the current UTC time are queued for embedding; past
        // ones are stored without a job.
        if (doc.StartTicks > DateTimeOffset.UtcNow.Ticks)
            EnqueueEmbedding(appointment.Id.Value.ToString());
    }

    public async Task UpdateAsync(Appointment appointment, CancellationToken cancellationToken = default)
    {
        var existing = await Ctx.Appointments.FindByIdAsync(appointment.Id.Value, cancellationToken);

        var doc = AppointmentDocumentMapper.ToDocument(appointment);
        if (existing is not null)
            doc.Embedding = existing.Embedding is { Length: 384 } ? existing.Embedding : new float[384];

        await Ctx.Appointments.UpdateAsync(doc, cancellationToken);

        if (doc.StartTicks > DateTimeOffset.UtcNow.Ticks)
            EnqueueEmbedding(appointment.Id.Value.ToString());
    }

    public async Task<ErrorOr<Deleted>> DeleteAsync(AppointmentId id, CancellationToken cancellationToken = default)
    {
        var doc = await Ctx.Appointments.FindByIdAsync(id.Value, cancellationToken);
        // The existence check makes a missing id come back as a NotFound error.
        if (doc is null)
            return Error.NotFound("Appointment.NotFound", "Appuntamento non trovato.");

        await Ctx.Appointments.DeleteAsync(id.Value, cancellationToken);
        return Result.Deleted;
    }

    private void EnqueueEmbedding(string entityId)
    {
        // When no company id is current, nothing is queued.
        if (_manager.CurrentCompanyId?.Value.ToString() is string companyGuid)
            _queue.Enqueue(new EmbeddingQueueItem(companyGuid, EmbeddableEntityType.Appointment, entityId));
    }
}
