using Lorrenix.Application.RemoteAccess.DTOs;
using Lorrenix.Domain.RemoteAccess;

namespace Lorrenix.Application.RemoteAccess;

/// <summary>
/// Mapping manuale tra entità dominio e DTO per il modulo RemoteAccess.
/// Tenuto fuori dal domain per rispettare il divieto di auto-mapper nei layer esterni.
/// </summary>
internal static class RemoteAccessMapper
{
	/// <summary>
	/// The Id is unwrapped to its Guid value. Revoked clients are mapped too and keep their
	/// IsRevoked flag.
	/// </summary>
	internal static RemoteClientDto ToDto(RemoteClient client) =>
		new(client.Id.Value, client.DeviceName, client.RegisteredAt, client.LastSeenAt, client.IsRevoked);
}
