/*
 * Creates an appointment and returns its Guid. The handler first refuses the request with
 * Forbidden when the Appointments module is off. It then builds the subject and, if no end time
 * was given, derives one from the duration resolver. Next it builds the domain Appointment and
 * stores it through the repository. Only then does it send an upsert notice for external sync.
 * Errors from the subject and appointment factories are returned unchanged. In those cases nothing
 * is stored and no notice is sent.
 */
using ErrorOr;
using Synaptrix;
using Lorrenix.Domain.Appointments;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;

namespace Lorrenix.Application.Appointments.Commands.CreateAppointment;

internal sealed class CreateAppointmentCommandHandler
    : IRequestHandler<CreateAppointmentCommand, ErrorOr<Guid>>
{
    private readonly IAppointmentRepository _repository;
    private readonly IAppointmentDurationResolver _durationResolver;
    private readonly IModuleRegistry _modules;
    private readonly IAppointmentExternalSyncNotifier _externalSync;

    public CreateAppointmentCommandHandler(
        IAppointmentRepository repository,
        IAppointmentDurationResolver durationResolver,
        IModuleRegistry modules,
        IAppointmentExternalSyncNotifier externalSync)
    {
        _repository = repository;
        _durationResolver = durationResolver;
        _modules = modules;
        _externalSync = externalSync;
    }

    public async ValueTask<ErrorOr<Guid>> Handle(
        CreateAppointmentCommand request,
        CancellationToken cancellationToken)
    {
        // The module check runs before any validation, so a disabled module yields Forbidden even
        // for invalid input.
        if (!_modules.IsEnabled(LorrenixModule.Appointments))
            return Error.Forbidden("Appointments.ModuleDisabled", "Modulo Appuntamenti non attivo.");
        var subjectResult = AppointmentSubject.Create(
            request.SubjectDisplayName,
            request.SubjectPhone,
            request.SubjectEmail,
            request.SubjectLinkedCustomerId);

        if (subjectResult.IsError) return subjectResult.Errors;

        // Determina End: usa quello fornito o calcola dalla durata del prodotto/risorse
        var end = request.End;
        if (end is null)
        {
            // Only the product id and resource ids decide the duration here. A null result means
            // neither gave a usable length.
            var durationMinutes = await _durationResolver.ResolveAsync(
                request.ProductId,
                request.ResourceIds.AsReadOnly(),
                cancellationToken);

            if (durationMinutes is null)
                return Error.Validation(
                    "Appointment.UnresolvableDuration",
                    "La durata non può essere risolta automaticamente: specificare l'orario di fine.");

            // Example: Start 10:00+01:00 with a resolved 45 minutes gives End 10:45+01:00, keeping
            // the start's offset.
            end = request.Start.AddMinutes(durationMinutes.Value);
        }

        var appointmentResult = Appointment.Create(
            AppointmentId.New(),
            subjectResult.Value,
            request.Start,
            end.Value,
            request.Notes,
            request.BillingCustomerId,
            request.ProductId,
            request.ResourceIds,
            request.RescheduledFromAppointmentId);

        if (appointmentResult.IsError) return appointmentResult.Errors;

        // The entity is added before the sync notice, so if AddAsync throws, no upsert notice goes
        // out.
        await _repository.AddAsync(appointmentResult.Value, cancellationToken);
        _externalSync.NotifyUpserted(appointmentResult.Value.Id.Value);

        return appointmentResult.Value.Id.Value;
    }
}
