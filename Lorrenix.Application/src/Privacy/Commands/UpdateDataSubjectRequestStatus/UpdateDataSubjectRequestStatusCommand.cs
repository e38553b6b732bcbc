/*
 * Changes the status of one stored data subject request and returns its refreshed DTO. The handler
 * loads the request by id and applies the status change through the entity, passing the acting
 * operator and optional notes. It then persists the request. At each step the errors of the first
 * failure are returned unchanged and the later steps are skipped.
 */
using ErrorOr;
using Lorrenix.Application.Operators;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.DataSubjectRequests;
using Synaptrix;
using System;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Lorrenix.Application.Privacy.Commands.UpdateDataSubjectRequestStatus;

public sealed record UpdateDataSubjectRequestStatusCommand(
	Guid Id,
	DataSubjectRequestStatus NewStatus,
	string? Notes = null) : IRequest<ErrorOr<DataSubjectRequestDto>>;

internal sealed class UpdateDataSubjectRequestStatusCommandHandler(
	IDataSubjectRequestRepository repository,
	ICurrentOperatorContext currentOperator)
	: IRequestHandler<UpdateDataSubjectRequestStatusCommand, ErrorOr<DataSubjectRequestDto>>
{
	public async ValueTask<ErrorOr<DataSubjectRequestDto>> Handle(
		UpdateDataSubjectRequestStatusCommand request,
		CancellationToken cancellationToken)
	{
		var getResult = await repository.GetByIdAsync(new DataSubjectRequestId(request.Id), cancellationToken);
		if (getResult.IsError)
		{
			return getResult.Errors;
		}

		var dsr = getResult.Value;

		// When no operator is current, Guid.Empty is recorded as the one who made the change.
		var changedBy = currentOperator.Current?.Id ?? Guid.Empty;

		var updateResult = dsr.UpdateStatus(request.NewStatus, changedBy, request.Notes);
		if (updateResult.IsError)
		{
			return updateResult.Errors;
		}

		var persistResult = await repository.UpdateAsync(dsr, cancellationToken);
		if (persistResult.IsError)
		{
			return persistResult.Errors;
		}

		// The mapper receives the current UTC calendar date as its reference day.
		return PrivacyMappers.ToDto(dsr, DateOnly.FromDateTime(DateTime.UtcNow));
	}
}
