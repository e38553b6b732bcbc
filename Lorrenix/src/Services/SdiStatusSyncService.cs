using ErrorOr;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Invoices.Services;
using Lorrenix.Application.TesseraSanitaria;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Invoices.ValueObjects;

namespace Lorrenix.Services;

/// <summary>
/// Sincronizza periodicamente lo stato ricezione SDI delle fatture inviate tramite il
/// LicenseServerApp (FIC). Lo stato reale è la source of truth; non dipendiamo più dai
/// callback legacy di FiC.
///
/// Algoritmo per ogni tick:
/// 1. Carica le fatture locali in stato <see cref="InvoiceStatus.Sent"/> o
///    <see cref="InvoiceStatus.Delivered"/> con <c>TransmissionData</c> valorizzato.
/// 2. Interroga LicenseServerApp in batch; per ogni DTO, cerca la corrispondente fattura
///    locale e — se presente — applica lo stato via <see cref="SdiStateApplier"/>.
/// 3. Salva eventuali cambi.
/// </summary>
public sealed class SdiStatusSyncService
{
    private readonly LicenseServerClient _client;
    private readonly IInvoiceRepository _invoices;
    private readonly ICompanyRepository _companies;
    private readonly IStsSubmissionQueue _stsQueue;
    private readonly ILogger<SdiStatusSyncService> _logger;

    public SdiStatusSyncService(
        LicenseServerClient client,
        IInvoiceRepository invoices,
        ICompanyRepository companies,
        IStsSubmissionQueue stsQueue,
        ILogger<SdiStatusSyncService> logger)
    {
        _client = client;
        _invoices = invoices;
        _companies = companies;
        _stsQueue = stsQueue;
        _logger = logger;
    }

    /// <summary>
    /// Returns how many invoices changed SDI state and were saved. Metadata-only updates, unmatched
    /// or rejected statuses and failed saves are not counted. Any early exit returns 0.
    /// </summary>
    public async Task<int> SyncOnceAsync(CancellationToken ct = default)
    {
        var sent = await _invoices.GetByStatusAsync(InvoiceStatus.Sent, ct);
        var complete = await _invoices.GetByStatusAsync(InvoiceStatus.Delivered, ct);
        // Both lists must load. If either fails, the whole tick is skipped rather than syncing
        // against a partial set.
        if (sent.IsError || complete.IsError)
        {
            _logger.LogWarning(
                "Sync SDI: errore lettura fatture locali. Skip.");
            return 0;
        }

        // This filter is what lets MatchInvoice dereference TransmissionData without a null check.
        var inFlight = sent.Value.Concat(complete.Value)
            .Where(i => i.TransmissionData is not null)
            .ToList();
        if (inFlight.Count == 0) return 0;

        // Recupera CloudId dell'azienda corrente per filtrare il batch.
        var company = await _companies.GetAsync(ct);
        if (company.IsError || company.Value is null)
            return 0;

        var cloudId = company.Value.CloudId;
        // The TryParse check is what keeps Guid.Parse below from throwing.
        if (string.IsNullOrWhiteSpace(cloudId) || !Guid.TryParse(cloudId, out _))
        {
            _logger.LogDebug("Sync SDI: azienda senza CloudId, skip.");
            return 0;
        }

        var response = await _client.GetSentInvoicesStatusAsync(Guid.Parse(cloudId), ct);
        if (response is null || response.Invoices.Count == 0)
            return 0;

        var updated = 0;
        foreach (var dto in response.Invoices)
        {
            // Cancellation is checked per status, so invoices saved before it stay saved.
            ct.ThrowIfCancellationRequested();

            var invoice = MatchInvoice(inFlight, dto);
            if (invoice is null)
            {
                _logger.LogDebug(
                    "Sync SDI: nessuna fattura locale corrispondente a externalId={ExternalId} sdiId={SdiId}",
                    dto.ExternalId, dto.SdiIdentificativo);
                continue;
            }

            // A rejected transition skips tracking, queueing and save for this invoice only. The
            // loop goes on with the next status.
            var apply = SdiStateApplier.Apply(invoice, dto.SdiStato);
            if (apply.IsError)
            {
                _logger.LogWarning(
                    "Sync SDI: transizione rifiutata per invoice {InvoiceId} (stato SDI={SdiStato}, locale={Status}): {Error}",
                    invoice.Id.Value, dto.SdiStato, invoice.Status, apply.FirstError.Description);
                continue;
            }

            // Aggiorna i campi tecnici SDI (anche se lo stato non cambia).
            var tracking = SdiTracking.Create(
                lastStato: dto.SdiStato,
                lastMessage: dto.SdiMessaggio,
                sdiFileName: dto.SdiNomeFile,
                lastUpdatedAt: dto.SdiDataAggiornamento,
                null);
            var trackingResult = invoice.RecordSdiUpdate(tracking, dto.Xml);
            // On failure nothing from this status is persisted, including a state change already
            // applied in memory.
            if (trackingResult.IsError)
            {
                _logger.LogWarning(
                    "Sync SDI: impossibile registrare tracking per invoice {InvoiceId}: {Error}",
                    invoice.Id.Value, trackingResult.FirstError.Description);
                continue;
            }

            // Se il mutamento porta la fattura a "pronta per STS", accoda eventuali
            // submission XML-RPC configurate. Idempotente lato coda: le submission
            // già presenti per (company, invoice) non vengono duplicate.
            if (apply.Value.Changed
                && await _stsQueue.EnqueueIfEligibleAsync(invoice, ct))
            {
                // Reached only when the state changed and the queue accepted the invoice.
                invoice.MarkStsEnqueued();
            }

            var saveResult = await _invoices.UpdateAsync(invoice, ct);
            if (saveResult.IsError)
            {
                _logger.LogError(
                    "Sync SDI: errore salvataggio invoice {InvoiceId}: {Error}",
                    invoice.Id.Value, saveResult.FirstError.Description);
                continue;
            }

            // Verbose solo quando lo stato SDI effettivamente cambia.
            if (apply.Value.Changed)
            {
                _logger.LogInformation(
                    "Sync SDI: fattura {InvoiceId} aggiornata → {Status} (SDI={SdiStato})",
                    invoice.Id.Value, invoice.Status, dto.SdiStato);
                // Counted only after the save succeeded.
                updated++;
            }
            else
            {
                _logger.LogDebug(
                    "Sync SDI: fattura {InvoiceId} — solo metadati aggiornati (stato={SdiStato}, file={File}).",
                    invoice.Id.Value, dto.SdiStato, dto.SdiNomeFile);
            }
        }

        return updated;
    }

    // Prima si cerca per identificativo SDI; in fallback si confronta l'externalId
    // con il progressivo inviato.
    private static Invoice? MatchInvoice(List<Invoice> inFlight, SentInvoiceStatusDto dto)
    {
        if (!string.IsNullOrWhiteSpace(dto.SdiIdentificativo))
        {
            // Matching here ignores case, and the first local invoice with that ProgressiveId wins
            // if several share it.
            var byProgressive = inFlight.FirstOrDefault(i =>
                string.Equals(i.TransmissionData!.ProgressiveId, dto.SdiIdentificativo, StringComparison.OrdinalIgnoreCase));
            if (byProgressive is not null)
                return byProgressive;
        }

        // The fallback compares case-sensitively against the decimal text of ExternalId, e.g. 1234
        // becomes "1234".
        var externalIdStr = dto.ExternalId.ToString();
        return inFlight.FirstOrDefault(i =>
            string.Equals(i.TransmissionData!.ProgressiveId, externalIdStr, StringComparison.Ordinal));
    }
}
