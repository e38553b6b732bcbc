/*
 * Resolves a nullable int duration for a product and a set of resources by handing both to
 * IAppointmentDurationResolver and returning its result unchanged.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Queries.ResolveAppointmentDuration;

public sealed record ResolveAppointmentDurationQuery(Guid? ProductId, List<Guid> ResourceIds)
    : IRequest<ErrorOr<int?>>;

internal sealed class ResolveAppointmentDurationQueryHandler : IRequestHandler<ResolveAppointmentDurationQuery, ErrorOr<int?>>
{
    private readonly IAppointmentDurationResolver _resolver;

    public ResolveAppointmentDurationQueryHandler(IAppointmentDurationResolver resolver) =>
        _resolver = resolver;

    /// <summary>
    /// AsReadOnly wraps the caller's list without copying it, so ResourceIds must not be null.
    /// </summary>
    public async ValueTask<ErrorOr<int?>> Handle(ResolveAppointmentDurationQuery query, CancellationToken cancellationToken) =>
        await _resolver.ResolveAsync(query.ProductId, query.ResourceIds.AsReadOnly(), cancellationToken);
}
