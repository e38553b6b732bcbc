/*
 * Overwrites the editable fields of an existing treatment record and returns the mapped DTO. The
 * record is loaded by id, then validated and changed in memory by its own Update method. It is
 * saved only when that succeeds, so a rejected edit leaves storage untouched and the errors go
 * back to the caller.
 */
using ErrorOr;
using Lorrenix.Application.Privacy.DTOs;
using Lorrenix.Domain.Privacy;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Synaptrix;
using System;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Lorrenix.Application.Privacy.Commands.UpdateTreatmentRecord;

/// <summary>
/// Recipients, ThirdCountryTransfers and RetentionMonths may be null, and the handler forwards them
/// as given to the entity.
/// </summary>
public sealed record UpdateTreatmentRecordCommand(
	Guid Id,
	string Name,
	string Purpose,
	LegalBasis LegalBasis,
	string DataCategories,
	string DataSubjectCategories,
	string? Recipients,
	string? ThirdCountryTransfers,
	int? RetentionMonths,
	string SecurityMeasures) : IRequest<ErrorOr<TreatmentRecordDto>>;

internal sealed class UpdateTreatmentRecordCommandHandler(ITreatmentRecordRepository repository)
	: IRequestHandler<UpdateTreatmentRecordCommand, ErrorOr<TreatmentRecordDto>>
{
	public async ValueTask<ErrorOr<TreatmentRecordDto>> Handle(UpdateTreatmentRecordCommand request, CancellationToken cancellationToken)
	{
		var getResult = await repository.GetByIdAsync(new TreatmentRecordId(request.Id), cancellationToken);
		if (getResult.IsError)
		{
			return getResult.Errors;
		}

		var tr = getResult.Value;

		var updateResult = tr.Update(
			request.Name,
			request.Purpose,
			request.LegalBasis,
			request.DataCategories,
			request.DataSubjectCategories,
			request.Recipients,
			request.ThirdCountryTransfers,
			request.RetentionMonths,
			request.SecurityMeasures);

		if (updateResult.IsError)
		{
			return updateResult.Errors;
		}

		// A failure here comes after the in-memory change, so the loaded instance already holds
		// values that were not stored.
		var persistResult = await repository.UpdateAsync(tr, cancellationToken);
		if (persistResult.IsError)
		{
			return persistResult.Errors;
		}

		return PrivacyMappers.ToDto(tr);
	}
}
