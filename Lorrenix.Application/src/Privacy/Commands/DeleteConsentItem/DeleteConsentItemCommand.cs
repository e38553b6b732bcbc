using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.DeleteConsentItem;

/// <summary>
/// Elimina definitivamente una voce di consenso dalla scheda di informativa vigente.
/// Le registrazioni (<see cref="Domain.Privacy.Consents.ConsentRecord"/>) che la
/// citavano mantengono la propria istantanea e non ne risentono.
/// </summary>
public sealed record DeleteConsentItemCommand(Guid ItemId) : IRequest<ErrorOr<Deleted>>;
