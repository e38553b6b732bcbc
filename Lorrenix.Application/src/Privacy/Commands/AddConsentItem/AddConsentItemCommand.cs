using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.AddConsentItem;

/// <summary>
/// Aggiunge una riga di informativa al consenso.
/// </summary>
public sealed record AddConsentItemCommand(
    ConsentTreatmentCategory Category,
    string Title,
    string Description,
    bool IsMandatory) : IRequest<ErrorOr<ConsentItemDto>>;
