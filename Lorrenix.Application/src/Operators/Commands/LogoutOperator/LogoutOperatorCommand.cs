/*
 * Carries no data; it asks to end the current operator's session.
 */
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.LogoutOperator;

public sealed record LogoutOperatorCommand : IRequest<ErrorOr<Success>>;
