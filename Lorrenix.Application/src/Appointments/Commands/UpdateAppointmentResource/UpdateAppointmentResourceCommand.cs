/*
 * Updates an appointment resource: the handler loads it by id and returns NotFound when absent. It
 * then converts the optional availability DTO slots into domain slots and applies name, default
 * duration and availability through the entity. Next it may change the operator link, then saves
 * through the repository. A domain error from the update or the link returns before the save, so
 * nothing is persisted in that case.
 */
using Synaptrix;
using ErrorOr;
using Lorrenix.Application.Appointments.DTOs;
using Lorrenix.Domain.Appointments;

namespace Lorrenix.Application.Appointments.Commands.UpdateAppointmentResource;

public sealed record UpdateAppointmentResourceCommand(
    Guid ResourceId,
    string Name,
    int? DefaultDurationMinutes = null,
    IReadOnlyList<ResourceAvailabilitySlotDto>? Availability = null,
    bool UpdateLinkedOperator = false,
    Guid? NewLinkedOperatorId = null) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdateAppointmentResourceCommandHandler
    : IRequestHandler<UpdateAppointmentResourceCommand, ErrorOr<Updated>>
{
    private readonly IAppointmentResourceRepository _repository;

    public UpdateAppointmentResourceCommandHandler(IAppointmentResourceRepository repository)
    {
        _repository = repository;
    }

    public async ValueTask<ErrorOr<Updated>> Handle(
        UpdateAppointmentResourceCommand request,
        CancellationToken cancellationToken)
    {
        var resourceId = new AppointmentResourceId(request.ResourceId);
        var resource = await _repository.FindByIdAsync(resourceId, cancellationToken);
        if (resource is null)
            return Error.NotFound("AppointmentResource.NotFound", "Risorsa non trovata.");

        // Null availability stays null. The Select is lazy, so parsing happens only when the
        // sequence is enumerated. A time not in exact "HH:mm" form, such as "9:30", throws
        // FormatException instead of producing an ErrorOr error.
        var availability = request.Availability?
            .Select(s => new ResourceAvailabilitySlot(
                s.Day,
                TimeOnly.ParseExact(s.From, "HH:mm"),
                TimeOnly.ParseExact(s.To, "HH:mm")));

        var updateResult = resource.Update(request.Name, request.DefaultDurationMinutes, availability);
        if (updateResult.IsError) return updateResult;

        // When the flag is false, the link is left as it is. When it is true, a value links to
        // that operator and null unlinks. This lets callers distinguish "unchanged" from "clear".
        if (request.UpdateLinkedOperator)
        {
            if (request.NewLinkedOperatorId.HasValue)
            {
                var linkResult = resource.LinkToOperator(request.NewLinkedOperatorId.Value);
                if (linkResult.IsError) return linkResult;
            }
            else
            {
                resource.UnlinkOperator();
            }
        }

        await _repository.UpdateAsync(resource, cancellationToken);
        return Result.Updated;
    }
}
