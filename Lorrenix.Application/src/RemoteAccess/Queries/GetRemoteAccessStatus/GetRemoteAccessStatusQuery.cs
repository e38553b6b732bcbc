using ErrorOr;
using Lorrenix.Application.RemoteAccess.DTOs;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus;

/// <summary>
/// Restituisce lo stato corrente dell'accesso remoto per il pannello UI.
/// </summary>
public sealed record GetRemoteAccessStatusQuery : IRequest<ErrorOr<RemoteAccessStatusDto>>;
