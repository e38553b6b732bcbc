/*
 * Sends ready STS submissions to the Tessera Sanitaria service in one batch and writes the outcome
 * back to the queue. A company with a VAT id must be configured first. Candidates come from the
 * requested ids or from every ReadyToSend entry. Each source invoice is loaded and mapped to one
 * expense DTO, then a single service call covers them all.
 */
using ErrorOr;
using Lorrenix.Application.TesseraSanitaria.DTOs;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.TesseraSanitaria;
using Synaptrix;

namespace Lorrenix.Application.TesseraSanitaria.Commands.SendStsSubmissions;

/// <summary>
/// Loads the selected/Idle submissions (or all Idle ones when no specific IDs are given),
/// reloads the source invoices from the DB, maps them to SpesaSanitariaDto and calls the
/// Tessera Sanitaria service. On success → Sent + protocollo; on failure → Failed + error.
/// </summary>
internal sealed class SendStsSubmissionsCommandHandler
    : IRequestHandler<SendStsSubmissionsCommand, ErrorOr<SendStsSubmissionsResult>>
{
    private readonly IStsSubmissionQueue _queue;
    private readonly IInvoiceRepository _invoices;
    private readonly ICompanyRepository _companies;
    private readonly ITesseraSanitariaService _sts;

    public SendStsSubmissionsCommandHandler(
        IStsSubmissionQueue queue,
        IInvoiceRepository invoices,
        ICompanyRepository companies,
        ITesseraSanitariaService sts)
    {
        _queue = queue;
        _invoices = invoices;
        _companies = companies;
        _sts = sts;
    }

    public async ValueTask<ErrorOr<SendStsSubmissionsResult>> Handle(
        SendStsSubmissionsCommand command,
        CancellationToken cancellationToken)
    {
        var companyResult = await _companies.GetAsync(cancellationToken);
        if (companyResult.IsError) return companyResult.Errors;
        if (companyResult.Value is null)
            return Error.NotFound("Company.NotFound", "Azienda non configurata.");

        var company = companyResult.Value;
        // SupplierInfo may be null, so either value can be null here.
        var companyVatId = company.SupplierInfo?.VatId;
        var codiceFiscale = company.SupplierInfo?.FiscalCode;

        // Only the VAT id is required. A missing fiscal code is allowed.
        if (string.IsNullOrWhiteSpace(companyVatId))
            return Error.Validation("Company.VatId",
                "Partita IVA dell'azienda non configurata. Necessaria per l'invio STS.");

        // The owner code falls back to the VAT id when no fiscal code is set.
        var proprietario = new ProprietarioDto { CfProprietario = codiceFiscale ?? companyVatId };

        // Determine which submissions to send
        IReadOnlyList<StsSubmissionDto> candidates;
        // For a non-empty id list, the whole queue is loaded and filtered in memory. Unknown ids,
        // and ids not in ReadyToSend, are dropped without an error. A null or empty list selects
        // every ReadyToSend entry.
        if (command.SubmissionIds is { Count: > 0 })
        {
            var all = await _queue.GetAllAsync(status: null, cancellationToken);
            candidates = all
                .Where(s => command.SubmissionIds.Contains(s.Id) && s.Status == StsSubmissionStatus.ReadyToSend)
                .ToList();
        }
        else
        {
            candidates = await _queue.GetAllAsync(status: StsSubmissionStatus.ReadyToSend, cancellationToken);
        }

        // This error is also returned when every requested id was filtered out.
        if (candidates.Count == 0)
            return Error.Validation("StsSubmission.Empty",
                "Nessuna voce pronta per l'invio. Conferma almeno una fattura prima di procedere.");

        // Load invoices and build DTOs
        var spese = new List<SpesaSanitariaDto>(candidates.Count);
        // Its keys record which submissions made it into the batch. Later steps use them to tell
        // sent submissions from unsent ones.
        var invoiceMap = new Dictionary<string, string>(); // submission.id -> NumDocumento

        foreach (var sub in candidates)
        {
            InvoiceId invoiceId;
            // A submission whose invoice id can't be parsed, or whose invoice fails to load, is
            // left out of the batch and keeps its queue status.
            try { invoiceId = InvoiceId.Parse(sub.InvoiceId); }
            catch { continue; }

            var invoiceResult = await _invoices.GetByIdAsync(invoiceId, cancellationToken);
            if (invoiceResult.IsError) continue;

            var dto = InvoiceToSpesaMapper.Map(invoiceResult.Value, companyVatId);
            spese.Add(dto);
            invoiceMap[sub.Id] = dto.IdSpesa.NumDocumento;
        }

        // Reached only when every candidate was left out in the loop above.
        if (spese.Count == 0)
            return Error.Failure("StsSubmission.NoInvoices",
                "Impossibile caricare le fatture selezionate.");

        // The file name follows the UTC time to the second, so two sends in the same second share
        // a name.
        var filename = $"sts_{DateTime.UtcNow:yyyyMMdd_HHmmss}.zip";
        var invioResult = await _sts.InviaSpeseSanitarieAsync(filename, proprietario, spese, cancellationToken);

        if (invioResult.IsError)
        {
            // On a service error, every candidate is marked Failed with the first error's
            // description, including those left out while loading. The errors are then returned
            // instead of a result.
            foreach (var sub in candidates)
            {
                await _queue.UpdateStatusAsync(sub.Id, StsSubmissionStatus.Failed,
                    failureReason: invioResult.FirstError.Description,
                    cancellationToken: cancellationToken);
            }
            return invioResult.Errors;
        }

        var protocollo = invioResult.Value.Protocollo;
        // Only submissions whose invoices were mapped are marked Sent, and all of them share the
        // one protocol number returned for the batch.
        var sentIds = new HashSet<string>(invoiceMap.Keys);
        foreach (var sub in candidates)
        {
            if (!sentIds.Contains(sub.Id)) continue;
            await _queue.UpdateStatusAsync(sub.Id, StsSubmissionStatus.Sent,
                protocolloSts: protocollo, cancellationToken: cancellationToken);
        }

        // Left-out candidates are counted as failed but keep their ReadyToSend status. For
        // example, 5 candidates with one unparsable invoice id and one load error give Sent 3,
        // Failed 2, plus those two ids.
        var notSentIds = candidates.Where(s => !sentIds.Contains(s.Id)).Select(s => s.Id).ToList();
        return new SendStsSubmissionsResult(sentIds.Count, notSentIds.Count, notSentIds);
    }
}
