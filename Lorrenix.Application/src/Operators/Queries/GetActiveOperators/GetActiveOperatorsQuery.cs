using ErrorOr;
using Synaptrix;
using Lorrenix.Application.Operators.DTOs;

namespace Lorrenix.Application.Operators.Queries.GetActiveOperators;

/// <summary>
/// Query per la lista degli operatori attivi (non archiviati). Non richiede autenticazione.
/// </summary>
public sealed record GetActiveOperatorsQuery : IRequest<ErrorOr<IReadOnlyList<OperatorListItemDto>>>;
