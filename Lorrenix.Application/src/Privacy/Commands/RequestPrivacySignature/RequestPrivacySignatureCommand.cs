/*
 * Starts a remote signature request for a customer and keeps a local record of it. The handler
 * parses the customer id, looks the customer up, asks the signature server client to initiate
 * signing with the contact details and optional PDF, then builds a tracking entity keyed by the
 * server's signature id and stores it. Each step returns its errors at the first failure, and the
 * result DTO is built from the stored entity.
 */
using ErrorOr;

using Lorrenix.Application.Privacy.ESignature;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Privacy.ESignature;

using Synaptrix;

namespace Lorrenix.Application.Privacy.Commands.RequestPrivacySignature;

/// <summary>
/// Commands per inviare una richiesta di firma cliente tramite eSignature server.
/// </summary>
public sealed record RequestPrivacySignatureCommand(
    string CustomerId,
    Guid CompanyId,
    string CustomerName,
    string? CustomerEmail,
    string? CustomerPhone,
    byte[]? PdfBytes = null)
    : IRequest<ErrorOr<PrivacySignatureRequestDto>>;

internal sealed class RequestPrivacySignatureCommandHandler
    : IRequestHandler<RequestPrivacySignatureCommand, ErrorOr<PrivacySignatureRequestDto>>
{
    private readonly IPrivacySignatureServerClient _serverClient;
    private readonly IPrivacySignatureRequestRepository _repository;
    private readonly ICustomerRepository _customers;

    public RequestPrivacySignatureCommandHandler(
        IPrivacySignatureServerClient serverClient,
        IPrivacySignatureRequestRepository repository,
        ICustomerRepository customers)
    {
        _serverClient = serverClient;
        _repository = repository;
        _customers = customers;
    }

    public async ValueTask<ErrorOr<PrivacySignatureRequestDto>> Handle(
        RequestPrivacySignatureCommand request, CancellationToken cancellationToken)
    {
        // Parse CustomerId from ULID string
        if (!Ulid.TryParse(request.CustomerId, out Ulid customerUlid))
        {
            return Error.Validation(
                "ESign.CustomerId",
                "CustomerId non valido (ULID atteso).");
        }

        // Verify customer exists
        ErrorOr<Customer?> customerResult = await _customers.GetByIdAsync(new CustomerId(customerUlid), cancellationToken);
        // Only an error result from the lookup stops the handler, and its errors are passed on
        // unchanged.
        if (customerResult.IsError)
        {
            return customerResult.Errors;
        }

        // Call eSignature server
        (bool success, string? errorMessage, string? signerUrl, Guid? signatureId) =
            await _serverClient.InitiateAsync(
                request.CompanyId,
                request.CustomerId,
                request.CustomerName,
                request.CustomerEmail,
                request.CustomerPhone,
                request.PdfBytes,
                cancellationToken);

        // A reply counts as failed unless it reports success and carries both a signer URL and a
        // signature id, because the entity below needs both; for example, success with a null id
        // still fails.
        if (!success || signerUrl is null || signatureId is null)
        {
            // This exact server message becomes a distinct no-credits failure so callers can tell
            // it apart; any other message is passed through as a server error, with a default text
            // when the message is null.
            if (errorMessage == "CREDITS_EXHAUSTED")
            {
                return Error.Failure(
                    "ESign.NoCredits",
                    "Crediti firma esauriti. Acquista un pacchetto crediti per continuare.");
            }

            return Error.Failure(
                "ESign.ServerError",
                errorMessage ?? "Errore nella creazione della richiesta di firma.");
        }

        // The join token is the signature id
        string joinToken = signatureId.Value.ToString();

        // Create local entity for tracking
        ErrorOr<PrivacySignatureRequest> entity = PrivacySignatureRequest.Create(
            new PrivacySignatureRequestId(signatureId.Value),
            new CustomerId(customerUlid),
            joinToken,
            signerUrl);

        // The remote request has already been initiated by now, so an error here returns before
        // anything is stored locally.
        if (entity.IsError)
        {
            return entity.Errors;
        }

        // Persist
        ErrorOr<PrivacySignatureRequest> stored = await _repository.AddAsync(entity.Value, cancellationToken);
        // Errors from persistence are returned as they are, and the DTO is built from the entity
        // the repository hands back.
        if (stored.IsError)
        {
            return stored.Errors;
        }

        PrivacySignatureRequest signatureRequest = stored.Value;
        // The customer name comes from the request because the entity does not hold it; the
        // status, timestamps and signed document path come from the stored entity.
        return new PrivacySignatureRequestDto(
            signatureRequest.Id.Value,
            signatureRequest.CustomerId.Value.ToString(),
            request.CustomerName,
            signatureRequest.SignerUrl,
            signatureRequest.Status.ToString(),
            signatureRequest.RequestedAt,
            signatureRequest.CompletedAt,
            signatureRequest.SignedDocumentPath);
    }
}
