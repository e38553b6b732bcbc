/*
 * Records a privacy document signed on paper as a completed signature request for a customer. The
 * handler checks three things in this order and returns the first failure: that the customer id
 * parses as a ULID, that the customer exists and that the scanned file exists on disk. It then
 * builds a scanned request and marks it complete with the file path before adding it, so it is
 * stored already completed. The DTO is built from the saved entity plus the customer's display
 * name.
 */
using ErrorOr;
using Lorrenix.Domain.Privacy.ESignature;
using Synaptrix;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

// ReSharper disable once CheckNamespace
namespace Lorrenix.Application.Privacy.Commands.UploadScannedPrivacyDocument;

internal sealed class UploadScannedPrivacyDocumentCommandHandler(
	Lorrenix.Domain.Privacy.ESignature.IPrivacySignatureRequestRepository repository,
	Domain.Customers.ICustomerRepository customers)
	: IRequestHandler<UploadScannedPrivacyDocumentCommand, ErrorOr<Application.Privacy.ESignature.PrivacySignatureRequestDto>>
{
	public async ValueTask<ErrorOr<Application.Privacy.ESignature.PrivacySignatureRequestDto>> Handle(
		UploadScannedPrivacyDocumentCommand request, CancellationToken cancellationToken)
	{
		if (!Ulid.TryParse(request.CustomerId, out var customerUlid))
		{
			return Error.Validation("ESign.CustomerId", "CustomerId non valido (ULID atteso).");
		}

		var customerResult = await customers.GetByIdAsync(new Domain.Customers.CustomerId(customerUlid), cancellationToken);
		if (customerResult.IsError)
		{
			return customerResult.Errors;
		}

		if (!File.Exists(request.ScannedFilePath))
		{
			return Error.Validation("ESign.FilePath", "Il file scansionato non esiste.");
		}

		var requestId = new PrivacySignatureRequestId(Guid.NewGuid());
		// The signer URL field gets "scanned:" plus the new id in "N" format, 32 hex digits
		// without hyphens, and a default note is used when none is given.
		var req = PrivacySignatureRequest.CreateScanned(requestId, new Domain.Customers.CustomerId(customerUlid), $"scanned:{requestId.Value:N}", request.Notes ?? "Documento firmato manualmente (scansione)");
		if (req.IsError)
		{
			return req.Errors;
		}

		var complete = req.Value.Complete(request.ScannedFilePath);
		if (complete.IsError)
		{
			return complete.Errors;
		}

		var created = await repository.AddAsync(req.Value, cancellationToken);
		if (created.IsError)
		{
			return created.Errors;
		}

		var createdValue = created.Value;
		return new Application.Privacy.ESignature.PrivacySignatureRequestDto(createdValue.Id.Value, createdValue.CustomerId.Value.ToString(), customerResult.Value.DisplayName, createdValue.SignerUrl, createdValue.Status.ToString(), createdValue.RequestedAt, createdValue.CompletedAt, createdValue.SignedDocumentPath);
	}
}
