/*
 * Carries no data; it asks that an admin operator exist.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.EnsureAdminCreated;

public sealed record EnsureAdminCreatedCommand : IRequest<ErrorOr<Success>>;
