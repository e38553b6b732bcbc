/*
 * Creates an appointment resource and returns its Guid. The request is refused when the
 * Appointments module is disabled. Otherwise the handler makes a new id and builds the resource
 * from the request's name, type and optional default duration. It then stores the resource.
 */
using Lorrenix.Domain.Appointments;
using Lorrenix.Application.Modules;
using Lorrenix.Domain.Modules;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.CreateAppointmentResource;

internal sealed class CreateAppointmentResourceCommandHandler : IRequestHandler<CreateAppointmentResourceCommand, ErrorOr<Guid>>
{
    private readonly IAppointmentResourceRepository _repository;
    private readonly IModuleRegistry _modules;

    public CreateAppointmentResourceCommandHandler(IAppointmentResourceRepository repository, IModuleRegistry modules)
    {
        _repository = repository;
        _modules = modules;
    }

    public async ValueTask<ErrorOr<Guid>> Handle(CreateAppointmentResourceCommand request, CancellationToken cancellationToken)
    {
        if (!_modules.IsEnabled(LorrenixModule.Appointments))
            return Error.Forbidden("Appointments.ModuleDisabled", "Modulo Appuntamenti non attivo.");

        // The id is generated here rather than by the repository, so the handler can return it
        // without reading the stored resource back.
        var id = AppointmentResourceId.New();
        var resource = AppointmentResource.Create(id, request.Name, request.Type, request.DefaultDurationMinutes);
        await _repository.AddAsync(resource, cancellationToken);

        return id.Value;
    }
}
