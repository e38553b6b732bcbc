/*
 * Applies new privacy notice text, URL and optional policy version date to the consent definition
 * that the repository fetches or creates, then saves it. If the entity rejects the values, their
 * errors return at once and nothing is written. Otherwise the repository's update result is
 * returned as is.
 */
using ErrorOr;
using Lorrenix.Domain.Privacy.Consents;
using Synaptrix;
using System;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Lorrenix.Application.Privacy.Commands.UpdatePrivacyNotice;

public sealed record UpdatePrivacyNoticeCommand(
	string Text,
	string Url,
	DateOnly? PolicyVersionDate) : IRequest<ErrorOr<Updated>>;

internal sealed class UpdatePrivacyNoticeCommandHandler(IConsentDefinitionRepository repository)
	: IRequestHandler<UpdatePrivacyNoticeCommand, ErrorOr<Updated>>
{
	public async ValueTask<ErrorOr<Updated>> Handle(
		UpdatePrivacyNoticeCommand request,
		CancellationToken cancellationToken)
	{
		var definition = await repository.GetOrCreateAsync(cancellationToken);

		var update = definition.UpdatePrivacyNotice(request.Text, request.Url, request.PolicyVersionDate);
		if (update.IsError)
		{
			return update.Errors;
		}

		return await repository.UpdateAsync(definition, cancellationToken);
	}
}
