/*
 * Carries the target operator's id, an optional current PIN and the new PIN.
 */
using System;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.ChangeOperatorPin;

public sealed record ChangeOperatorPinCommand(Guid OperatorId, string? CurrentPin, string NewPin)
    : IRequest<ErrorOr<Success>>;
