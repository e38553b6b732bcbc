/*
 * Carries the id of the operator to archive; the result is success or errors.
 */
using System;
using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.ArchiveOperator;

public sealed record ArchiveOperatorCommand(Guid OperatorId) : IRequest<ErrorOr<Success>>;
