/*
 * Sends an invoice to SDI through one of the registered IInvoiceSender channels and, when the
 * channel says the invoice counts as sent, stores the transmission data and SDI tracking on the
 * invoice. Handle checks the ULID, asks the mediator for the invoice XML, loads the invoice, and
 * then picks a sender key. The key comes from the request, else from the selected company's
 * default, else from the first registered sender whose key is not "Folder". Only the
 * "FatturaLorrenix" channel gets the company's cloud id. Any error from any step is returned
 * unchanged, and the invoice repository is written only when the outcome asks for the invoice to
 * be marked sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using ErrorOr;

using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

using Synaptrix;

namespace Lorrenix.Application.Invoices.Commands
{
  internal sealed class SendInvoiceCommandHandler : IRequestHandler<SendInvoiceCommand, ErrorOr<InvoiceSendOutcome>>
  {
    private readonly IInvoiceRepository _invoiceRepository;
    private readonly ICompanyRepository _companyRepository;
    private readonly ICompanyPreferenceRepository _preferences;
    private readonly IEnumerable<IInvoiceSender> _senders;
    private readonly ISender _sender;
    private readonly IStsSubmissionQueue _stsQueue;

    public SendInvoiceCommandHandler(
      IInvoiceRepository invoiceRepository,
      ICompanyRepository companyRepository,
      ICompanyPreferenceRepository preferences,
      IEnumerable<IInvoiceSender> senders,
      ISender sender,
      IStsSubmissionQueue stsQueue)
    {
      _invoiceRepository = invoiceRepository;
      _companyRepository = companyRepository;
      _preferences = preferences;
      _senders = senders;
      _sender = sender;
      _stsQueue = stsQueue;
    }

    public async ValueTask<ErrorOr<InvoiceSendOutcome>> Handle(SendInvoiceCommand request, CancellationToken cancellationToken)
    {
      // The id is checked first, so a malformed id returns a validation error before any XML
      // generation request runs.
      if (!Ulid.TryParse(request.InvoiceId, out var ulid))
      {
        return Error.Validation("Invoice.Id", "L'identificatore fattura non è un ULID valido.");
      }

      // XML generation runs as a separate mediator request and receives the raw string id; any
      // errors it returns stop the send.
      var xmlResult = await _sender.Send(new GenerateInvoiceXmlCommand(request.InvoiceId), cancellationToken);
      if (xmlResult.IsError)
      {
        return xmlResult.Errors;
      }
      var xmlContent = xmlResult.Value;

      var invoiceResult = await _invoiceRepository.GetByIdAsync(new InvoiceId(ulid), cancellationToken);
      if (invoiceResult.IsError)
      {
        return invoiceResult.Errors;
      }
      var invoice = invoiceResult.Value;

      // Kept nullable and reused, so the company is looked up at most once across the default-key
      // branch and the cloud-id branch below.
      Company? selectedCompany = null;
      string senderKey;
      if (!string.IsNullOrWhiteSpace(request.SenderKey))
      {
        senderKey = request.SenderKey!;
      }
      else
      {
        selectedCompany = await ResolveSelectedCompanyAsync(cancellationToken);

        var preferred = selectedCompany?.DefaultSenderKey;
        if (preferred is null)
        {
          // Picks the first sender, in enumeration order, whose key is not "Folder". If "Folder"
          // is the only registered sender, preferred stays null.
          preferred = _senders.FirstOrDefault(s => s.SenderKey != "Folder")?.SenderKey;
        }
        // An empty key is used when there is no company default and no eligible sender, so the
        // single check below covers both cases.
        senderKey = preferred ?? string.Empty;
      }

      if (string.IsNullOrWhiteSpace(senderKey))
      {
        return Error.Failure(
          code: "InvoiceSender.NoneConfigured",
          description: "Nessun mittente SDI configurato. Configurare un canale di invio (es. Fattura Lorrenix) dalle impostazioni dell'azienda.");
      }

      // Ordinal, case-sensitive match. A key from the request or a company default that no
      // registered sender uses ends here.
      var sender = _senders.FirstOrDefault(s => s.SenderKey == senderKey);
      if (sender is null)
      {
        return Error.NotFound(
          code: "InvoiceSender.NotFound",
          description: $"Nessun mittente registrato con chiave '{senderKey}'. Verificare la configurazione.");
      }

      string? cloudId = null;
      // Every other channel is sent a null cloud id. For this channel it can still be null if no
      // company resolves.
      if (senderKey == "FatturaLorrenix")
      {
        selectedCompany ??= await ResolveSelectedCompanyAsync(cancellationToken);
        cloudId = selectedCompany?.CloudId;
      }

      var sendResult = await sender.SendAsync(
        invoiceId: invoice.Id.ToString(),
        invoiceNumber: invoice.Number,
        xmlContent: xmlContent,
        companyCloudId: cloudId,
        cancellationToken: cancellationToken);
      if (sendResult.IsError)
      {
        return sendResult.Errors;
      }

      var outcome = sendResult.Value;
      // When ShouldMarkSent is false, the outcome is returned as it is and the invoice is neither
      // changed nor saved.
      if (outcome.ShouldMarkSent)
      {
        // These values come from the customer snapshot stored on the invoice (set by
        // SetInvoicePartiesCommand), not from the customer catalog.
        var format = ResolveFormat(invoice.Customer);
        var destinationCode = ResolveDestinationCode(invoice.Customer);
        var pecDestination = ResolvePecDestination(invoice.Customer, destinationCode);

        // This check runs after the channel has already accepted the send. The error returns
        // without touching or saving the invoice.
        if (string.IsNullOrWhiteSpace(outcome.ProgressiveId))
        {
          return Error.Failure(
            code: "Invoice.MissingProgressiveId",
            description: "Il provider di invio non ha restituito un progressivo SDI valido. Impossibile marcare la fattura come inviata.");
        }

        var transmissionResult = TransmissionData.Create(outcome.ProgressiveId, format, destinationCode, pecDestination, senderKey);
        if (transmissionResult.IsError)
        {
          return transmissionResult.Errors;
        }

        // MarkSent runs before RecordSdiUpdate, so the tracking data is recorded on an invoice
        // already holding transmission data.
        var markSent = invoice.MarkSent(transmissionResult.Value);
        if (markSent.IsError)
        {
          return markSent.Errors;
        }

        var tracking = SdiTracking.Create(outcome.SdiStato, outcome.SdiMessage, outcome.SdiFileName, outcome.SdiUpdatedAt);
        var firstStage = invoice.RecordSdiUpdate(tracking, outcome.SignedXml);
        if (firstStage.IsError)
        {
          return firstStage.Errors;
        }

        // A terminal state is applied only when the SDI state text is not blank. STS enqueueing is
        // tried only when Apply reports that the state changed.
        if (outcome.IsTerminal && !string.IsNullOrWhiteSpace(outcome.SdiStato))
        {
          var applied = SdiStateApplier.Apply(invoice, outcome.SdiStato);
          if (applied.IsError)
          {
            return applied.Errors;
          }
          if (applied.Value.Changed)
          {
            if (await _stsQueue.EnqueueIfEligibleAsync(invoice, cancellationToken))
            {
              // The flag is set only when the queue accepts the invoice. It is set before
              // UpdateAsync, so it is saved together with the other changes.
              invoice.MarkStsEnqueued();
            }
          }
        }

        // All changes from this branch (transmission data, tracking, applied state, STS flag) are
        // saved in this one call.
        var updateResult = await _invoiceRepository.UpdateAsync(invoice, cancellationToken);
        if (updateResult.IsError)
        {
          return updateResult.Errors;
        }
      }

      return outcome;
    }

    /// <summary>
    /// Only the length of the trimmed SDI code matters. For example, a 6-character code gives
    /// FPA12, while a 7-character code, or a missing one, gives FPR12.
    /// </summary>
    private static TransmissionFormat ResolveFormat(PartySnapshot? customer)
    {
      var sdiCode = (customer?.SdiCode ?? string.Empty).Trim();
      var isB2G = sdiCode.Length == 6;
      return isB2G ? TransmissionFormat.FPA12 : TransmissionFormat.FPR12;
    }

    private static string ResolveDestinationCode(PartySnapshot? customer)
    {
      // The code is trimmed and upper-cased. For example, " abc1234 " becomes "ABC1234", and a
      // null or blank code becomes "0000000".
      var sdiCode = customer?.SdiCode?.Trim().ToUpperInvariant();
      return string.IsNullOrWhiteSpace(sdiCode) ? "0000000" : sdiCode;
    }

    private static string? ResolvePecDestination(PartySnapshot? customer, string destinationCode)
    {
      // A PEC is returned only with the "0000000" destination. A customer with a real SDI code
      // gets null here even if a PecAddress is set.
      if (destinationCode != "0000000")
      {
        return null;
      }
      var pec = customer?.PecAddress?.Trim();
      return string.IsNullOrWhiteSpace(pec) ? null : pec;
    }

    /// <summary>
    /// Prefers the company stored as the selected preference. If there is none, or its lookup
    /// fails, it falls back to GetAsync. Errors are swallowed and give null.
    /// </summary>
    private async Task<Company?> ResolveSelectedCompanyAsync(CancellationToken ct)
    {
      var selectedId = await _preferences.GetSelectedCompanyIdAsync(ct);
      if (selectedId is not null)
      {
        var selected = await _companyRepository.GetByIdAsync(selectedId, ct);
        if (!selected.IsError)
        {
          return selected.Value;
        }
      }

      var fallback = await _companyRepository.GetAsync(ct);
      return fallback.IsError ? null : fallback.Value;
    }
  }
}
