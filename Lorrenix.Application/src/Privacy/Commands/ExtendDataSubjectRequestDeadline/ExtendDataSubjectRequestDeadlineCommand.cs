using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.ExtendDataSubjectRequestDeadline;

/// <summary>
/// Concede una proroga alla scadenza di una richiesta dell'interessato.
/// </summary>
public sealed record ExtendDataSubjectRequestDeadlineCommand(Guid Id)
    : IRequest<ErrorOr<DataSubjectRequestDto>>;
