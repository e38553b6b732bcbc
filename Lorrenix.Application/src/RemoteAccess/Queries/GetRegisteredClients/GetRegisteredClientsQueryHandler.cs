/*
 * Loads every registered remote client from the repository and maps each one to a RemoteClientDto,
 * revoked clients included, with no filtering or ordering applied here.
 */
using ErrorOr;
using Lorrenix.Application.RemoteAccess.DTOs;
using Lorrenix.Domain.RemoteAccess;
using Synaptrix;

namespace Lorrenix.Application.RemoteAccess.Queries.GetRegisteredClients;

internal sealed class GetRegisteredClientsQueryHandler :
	IRequestHandler<GetRegisteredClientsQuery, ErrorOr<IReadOnlyList<RemoteClientDto>>>
{
	private readonly IRemoteClientRepository _repository;

	public GetRegisteredClientsQueryHandler(IRemoteClientRepository repository)
		=> _repository = repository;

	public async ValueTask<ErrorOr<IReadOnlyList<RemoteClientDto>>> Handle(
		GetRegisteredClientsQuery query, CancellationToken cancellationToken)
	{
		var clients = await _repository.GetAllAsync(cancellationToken);
		// An empty repository gives an empty list, not an error; the List converts implicitly into
		// the successful ErrorOr value.
		return clients.Select(RemoteAccessMapper.ToDto).ToList();
	}
}
