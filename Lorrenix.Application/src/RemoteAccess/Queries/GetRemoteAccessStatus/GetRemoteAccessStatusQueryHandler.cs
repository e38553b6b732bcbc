/*
 * Builds the status shown in the remote access panel by combining the persisted settings with the
 * host's live running state; this handler has no error branch.
 */
using ErrorOr;
using Lorrenix.Application.RemoteAccess.DTOs;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Queries.GetRemoteAccessStatus;

internal sealed class GetRemoteAccessStatusQueryHandler :
	IRequestHandler<GetRemoteAccessStatusQuery, ErrorOr<RemoteAccessStatusDto>>
{
	private readonly IRemoteAccessSettingsStore _settings;
	private readonly IRemoteApiHost _host;

	public GetRemoteAccessStatusQueryHandler(IRemoteAccessSettingsStore settings, IRemoteApiHost host)
	{
		_settings = settings;
		_host = host;
	}

	public async ValueTask<ErrorOr<RemoteAccessStatusDto>> Handle(
		GetRemoteAccessStatusQuery query, CancellationToken cancellationToken)
	{
		// The settings come from the store, but IsRunning is read live from the host, so the two
		// can disagree, for example IsEnabled true while the host is not running.
		var settings = await _settings.GetOrCreateAsync(cancellationToken);
		return new RemoteAccessStatusDto(
			settings.IsEnabled,
			settings.AppKey,
			_host.IsRunning,
			settings.LastNatMappingSucceeded,
			settings.LastNatProtocol,
			settings.LastKnownPublicIp,
			settings.LastKnownExternalPort,
			settings.LocalPort);
	}
}
