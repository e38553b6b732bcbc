using System.Net;

namespace Lorrenix.Application.RemoteAccess;

/// <summary>
/// Payload inviato dal client LAN verso l'host via TCP length-prefixed JSON.
/// </summary>
public sealed record LanPairingRequest(
	string DeviceName,
	string PairingCode,
	IPEndPoint SenderEndpoint);
