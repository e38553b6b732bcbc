/*
 * Request naming the appointment resource to detach from its operator.
 */
using ErrorOr;

using Synaptrix;

namespace Lorrenix.Application.Appointments.Commands.UnlinkResourceFromOperator;

public sealed record UnlinkResourceFromOperatorCommand(
    Guid ResourceId) : IRequest<ErrorOr<Updated>>;
