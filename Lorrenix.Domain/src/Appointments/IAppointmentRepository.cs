using ErrorOr;
using Lorrenix.Domain;

namespace Lorrenix.Domain.Appointments;

public interface IAppointmentRepository
{
    /// <summary>
    /// The return type is not nullable, so callers cannot tell from the signature how a missing id
    /// is reported.
    /// </summary>
    Task<Appointment> FindByIdAsync(AppointmentId id, CancellationToken cancellationToken = default);

    /// <summary>
    /// Recupera tutti gli appuntamenti con <see cref="Appointment.Start"/> compresa tra
    /// <paramref name="weekStart"/> e <paramref name="weekEnd"/> (inclusivi sulla data).
    /// </summary>
    Task<List<Appointment>> GetForWeekAsync(
        DateOnly weekStart,
        DateOnly weekEnd,
        CancellationToken cancellationToken = default);

    /// <summary>Recupera gli appuntamenti associati a un cliente.</summary>
    Task<List<Appointment>> GetByCustomerAsync(
        string linkedCustomerId,
        CancellationToken cancellationToken = default);

    /// <summary>
    /// Recupera gli appuntamenti della risorsa <paramref name="resourceId"/>
    /// e <see cref="Appointment.Start"/> compresa tra <paramref name="from"/> e <paramref name="to"/>
    /// (inclusivi sulla data).
    /// </summary>
    Task<List<Appointment>> GetByResourceAsync(
        Guid resourceId,
        DateOnly from,
        DateOnly to,
        CancellationToken cancellationToken = default);

    Task AddAsync(Appointment appointment, CancellationToken cancellationToken = default);

    /// <summary>
    /// Persists changes to an appointment that has already been added.
    /// </summary>
    Task UpdateAsync(Appointment appointment, CancellationToken cancellationToken = default);

    /// <summary>
    /// Unlike the other calls here, deletion reports failure as an ErrorOr result rather than a
    /// bare task.
    /// </summary>
    Task<ErrorOr<Deleted>> DeleteAsync(AppointmentId id, CancellationToken cancellationToken = default);
}
