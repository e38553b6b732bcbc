/*
 * Carries the name and plain PIN for a new operator; the result is its DTO.
 */
using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.CreateOperator;

public sealed record CreateOperatorCommand(string Name, string Pin)
    : IRequest<ErrorOr<OperatorDto>>;
