using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.Operators.Commands.RestoreOperator;

/// <summary>
/// Ripristina un operatore archiviato, rendendolo di nuovo selezionabile per l'accesso.
/// Solo l'amministratore può invocarlo.
/// </summary>
public sealed record RestoreOperatorCommand(Guid OperatorId) : IRequest<ErrorOr<Success>>;
