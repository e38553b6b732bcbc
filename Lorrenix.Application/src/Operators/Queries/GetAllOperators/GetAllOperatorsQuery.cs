using ErrorOr;
using Lorrenix.Application.Operators.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Operators.Queries.GetAllOperators;

/// <summary>Lista operatori con flag archiviati.</summary>
public sealed record GetAllOperatorsQuery : IRequest<ErrorOr<IReadOnlyList<OperatorListItemDto>>>;
