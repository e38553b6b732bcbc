/*
 * Turns a domain Operator into either a compact DTO for the current operator or a list row that
 * also carries the PIN-change and archive flags.
 */
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Domain.Operators;

namespace Lorrenix.Application.Operators;

internal static class OperatorMapper
{
    public static OperatorDto ToDto(Operator op) => new(
        op.Id.Value,
        op.Name,
        op.IsAdmin);

    public static OperatorListItemDto ToListItem(Operator op) => new(
        op.Id.Value,
        op.Name,
        op.IsAdmin,
        op.MustChangePinOnNextLogin,
        op.IsArchived);
}
