/*
 * Request pairing a resource id with an operator id, answered with Updated or errors by
 * LinkResourceToOperatorCommandHandler.
 */
using ErrorOr;
using Lorrenix.Domain.Appointments;
using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.LinkResourceToOperator;

public sealed record LinkResourceToOperatorCommand(Guid ResourceId, Guid OperatorId)
    : IRequest<ErrorOr<Updated>>;
