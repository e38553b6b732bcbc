/*
 * Request that carries the admin PIN and returns Success or errors.
 */
using Synaptrix;
using ErrorOr;

namespace Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;

public sealed record ActivateOperatorsModuleCommand(string AdminPin)
    : IRequest<ErrorOr<Success>>;
