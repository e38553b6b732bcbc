/*
 * Sends invoice XML through IFatturaElettronicaApiClient and turns the returned FatturaDto into an
 * InvoiceSendOutcome. The class is registered as a keyed IInvoiceSender under Key. If the client
 * returns an error, it is logged and its errors are returned as they are. If the call succeeds but
 * the remote id is zero or negative, a Failure error is returned. Otherwise the DTO's SDI fields
 * are copied into the outcome.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using ErrorOr;

using Microsoft.Extensions.Logging;

using Lorrenix.Application.Invoices.Services;
using Lorrenix.Infrastructure.Port.FatturaElettronicaApi.Fatture;

using Synaptrix.Core.Attributes;

namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

/// <summary>
/// The attribute registers the class under Key, and SenderKey returns the same constant, so the
/// registration key and the reported key match.
/// </summary>
[SynaptrixKeyed(typeof(IInvoiceSender), Key)]
public sealed class FatturaElettronicaApiInvoiceSender : IInvoiceSender
{
    public const string Key = "FatturaElettronicaApi";

    private readonly IFatturaElettronicaApiClient _apiClient;
    private readonly ILogger<FatturaElettronicaApiInvoiceSender> _logger;

    public string SenderKey => Key;

    public FatturaElettronicaApiInvoiceSender(
        IFatturaElettronicaApiClient apiClient,
        ILogger<FatturaElettronicaApiInvoiceSender> logger)
    {
        _apiClient = apiClient;
        _logger = logger;
    }

    public async Task<ErrorOr<InvoiceSendOutcome>> SendAsync(
        string invoiceId,
        string invoiceNumber,
        string xmlContent,
        string? companyCloudId = null,
        CancellationToken cancellationToken = default)
    {
        ErrorOr<FatturaDto> sendResult = await _apiClient.CreaFatturaXmlAsync(xmlContent, cancellationToken);

        if (sendResult.IsError)
        {
            _logger.LogError(
                "Errore durante l'invio della fattura {InvoiceId} ({InvoiceNumber}) via FatturaElettronicaApi: {Error}",
                invoiceId, invoiceNumber, sendResult.FirstError.Description);

            return sendResult.Errors;
        }

        _logger.LogInformation(
            "Fattura {InvoiceId} ({InvoiceNumber}) inviata via FatturaElettronicaApi. Id remoto: {RemoteId}. SDI: {SdiId}/{SdiStato}",
            invoiceId, invoiceNumber, sendResult.Value.Id, sendResult.Value.SdiIdentificativo, sendResult.Value.SdiStato);

        // The success has already been logged at this point, but a remote id of zero or less still
        // ends the call with the InvalidResponse failure.
        if (sendResult.Value.Id <= 0)
        {
            return Error.Failure(
                "FatturaElettronicaApi.InvalidResponse",
                "Il provider ha risposto con un identificativo fattura non valido.");
        }

        FatturaDto dto = sendResult.Value;
        // SdiStato is optional, and when it is absent providerSdiStatus is null.
        string? providerSdiStatus = dto.SdiStato?.ToCode();
        // When the provider gives no SDI identifier, the remote numeric id is used as text: Id 42
        // with a blank SdiIdentificativo gives "42".
        string providerSdiIdentifier = string.IsNullOrWhiteSpace(dto.SdiIdentificativo)
            ? dto.Id.ToString()
            : dto.SdiIdentificativo!;

        bool isSdiAccepted = true;
        string sdiIdentifier = providerSdiIdentifier;
        string resultCode = "FPR12";
        string sdiPhase = "0000000";
        string description = Key;
        string sdiId = dto.SdiIdentificativo!;
        string sdiStatus = providerSdiStatus!;
        string sdiFileName = dto.SdiNomeFile!;
        string sdiMessage = dto.SdiMessaggio!;
        string sdiDate = dto.SdiDataAggiornamento!;
        // This is true only when a state is present and IsTerminalState accepts it, so a missing
        // state gives false.
        bool receiptConfirmed = dto.SdiStato is { } state && IsTerminalState(state);
        // SdiFatturaXml is preferred, and SdiFattura is used only when SdiFatturaXml is null.
        string xmlDelivered = dto.SdiFatturaXml ?? dto.SdiFattura!;

        return new InvoiceSendOutcome(
            isSdiAccepted,
            sdiIdentifier,
            resultCode,
            sdiPhase,
            null,
            description,
            sdiId,
            sdiStatus,
            sdiFileName,
            sdiMessage,
            sdiDate,
            receiptConfirmed,
            xmlDelivered);
    }

    /// <summary>
    /// These six states count as terminal, and any other SdiStato value returns false.
    /// </summary>
    private static bool IsTerminalState(SdiStato s) => s is
        SdiStato.NonConsegnato or
        SdiStato.Consegnato or
        SdiStato.Rifiutato or
        SdiStato.Accettato or
        SdiStato.DecorrenzaTermini or
        SdiStato.Errore;
}
