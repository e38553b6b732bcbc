/*
 * Carries the operator id and entered PIN; the result carries the DTO and the PIN-change flag.
 */
using System;
using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.LoginOperator;

public sealed record LoginOperatorCommand(Guid OperatorId, string Pin)
    : IRequest<ErrorOr<LoginResult>>;
