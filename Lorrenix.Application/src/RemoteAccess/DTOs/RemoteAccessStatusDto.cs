namespace Lorrenix.Application.RemoteAccess.DTOs;

/// <summary>Observed state of the remote access subsystem.</summary>
public sealed record RemoteAccessStatusDto(
    bool IsEnabled,
    Guid AppKey,
    bool IsRunning,
    bool LastNatMappingSucceeded,
    string? LastNatProtocol,
    string? LastKnownPublicIp,
    int? LastKnownExternalPort,
    int LocalPort);
