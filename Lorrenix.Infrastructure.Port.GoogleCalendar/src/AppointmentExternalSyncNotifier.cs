using ErrorOr;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Appointments;
using Lorrenix.Application.Appointments.Commands.DeleteAppointmentFromGoogleCalendar;
using Lorrenix.Application.Appointments.Commands.SyncAppointmentToGoogleCalendar;
using Synaptrix;

namespace Lorrenix.Infrastructure.Port.GoogleCalendar;

/// <summary>
/// Pushes appointment changes to Google Calendar in the background, so the appointment handlers
/// return without waiting for the network. Notifications run one after another in the order
/// received; a failed push stays on its mapping as Pending for the retry host.
/// </summary>
internal sealed class AppointmentExternalSyncNotifier : IAppointmentExternalSyncNotifier
{
    private readonly IServiceScopeFactory _scopeFactory;
    private readonly ILogger<AppointmentExternalSyncNotifier> _logger;
    private readonly object _gate = new();
    private Task _tail = Task.CompletedTask;

    public AppointmentExternalSyncNotifier(
        IServiceScopeFactory scopeFactory,
        ILogger<AppointmentExternalSyncNotifier> logger)
    {
        _scopeFactory = scopeFactory;
        _logger = logger;
    }

    public void NotifyUpserted(Guid appointmentId) =>
        Enqueue(new SyncAppointmentToGoogleCalendarCommand(appointmentId), appointmentId);

    public void NotifyDeleted(Guid appointmentId) =>
        Enqueue(new DeleteAppointmentFromGoogleCalendarCommand(appointmentId), appointmentId);

    private void Enqueue(IRequest<ErrorOr<Success>> command, Guid appointmentId)
    {
        lock (_gate)
        {
            _tail = _tail.ContinueWith(_ => SendAsync(command, appointmentId), TaskScheduler.Default).Unwrap();
        }
    }

    private async Task SendAsync(IRequest<ErrorOr<Success>> command, Guid appointmentId)
    {
        try
        {
            // A fresh scope per notification, as the polling host does for each tick.
            using var scope = _scopeFactory.CreateScope();
            var sender = scope.ServiceProvider.GetRequiredService<ISender>();
            var result = await sender.Send(command, CancellationToken.None);
            if (result.IsError)
                _logger.LogWarning("GCal: sincronizzazione appuntamento {Id} non riuscita: {Error}",
                    appointmentId, result.FirstError.Description);
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "GCal: errore sincronizzazione appuntamento {Id}.", appointmentId);
        }
    }
}
