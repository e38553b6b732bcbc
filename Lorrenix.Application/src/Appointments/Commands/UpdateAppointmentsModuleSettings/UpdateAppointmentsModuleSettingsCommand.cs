/*
 * Validates and saves the appointments module settings. The handler rejects a blank or
 * whitespace-only label and a non-positive default duration with validation errors. It then builds
 * a settings DTO with the trimmed label and the other values unchanged, and hands it to the
 * settings store.
 */
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.Commands.UpdateAppointmentsModuleSettings;

public sealed record UpdateAppointmentsModuleSettingsCommand(
    string AppointmentLabel,
    int DefaultDurationMinutes,
    PlannerGroupingMode DefaultPlannerGroupingMode) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateAppointmentsModuleSettingsCommandHandler
    : IRequestHandler<UpdateAppointmentsModuleSettingsCommand, ErrorOr<Updated>>
{
    private readonly IAppointmentsModuleSettingsStore _store;

    public UpdateAppointmentsModuleSettingsCommandHandler(IAppointmentsModuleSettingsStore store)
    {
        _store = store;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdateAppointmentsModuleSettingsCommand request,
        CancellationToken cancellationToken)
    {
        if (string.IsNullOrWhiteSpace(request.AppointmentLabel))
            return Error.Validation(
                "AppointmentsSettings.LabelRequired",
                "L'etichetta degli appuntamenti è obbligatoria.");

        // Zero and negative values both fail here. No upper bound is checked, so any positive
        // minute count is accepted.
        if (request.DefaultDurationMinutes <= 0)
            return Error.Validation(
                "AppointmentsSettings.InvalidDuration",
                "La durata predefinita deve essere maggiore di zero.");

        // Only the label is trimmed, so "  Visita " is stored as "Visita".
        var settings = new AppointmentsModuleSettingsDto(
            request.AppointmentLabel.Trim(),
            request.DefaultDurationMinutes,
            request.DefaultPlannerGroupingMode);

        await _store.SaveAsync(settings, cancellationToken);
        return Result.Updated;
    }
}
