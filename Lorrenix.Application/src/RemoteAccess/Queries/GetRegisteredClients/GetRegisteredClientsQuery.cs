using ErrorOr;
using Lorrenix.Application.RemoteAccess.DTOs;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;

/// <summary>
/// Restituisce tutti i client remoti registrati (revocati inclusi).
/// L'UI filtra client-side per mostrare attivi/revocati.
/// </summary>
public sealed record GetRegisteredClientsQuery : IRequest<ErrorOr<IReadOnlyList<RemoteClientDto>>>;
