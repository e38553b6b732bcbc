using ErrorOr;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Commands.DisableRemoteAccess;

/// <summary>Disables remote access.</summary>
public sealed record DisableRemoteAccessCommand : IRequest<ErrorOr<Success>>;
