using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.SetInactivityTimeout;

/// <summary>
/// Imposta il timeout di inattività del modulo. <c>null</c> lo disabilita.
/// Solo l'amministratore può invocarlo.
/// </summary>
public sealed record SetInactivityTimeoutCommand(TimeSpan? Timeout) : IRequest<ErrorOr<Success>>;
