/*
 * Models an electronic invoice as an aggregate whose status gates which changes are allowed.
 * Create starts an invoice in Draft, and the edit methods work only while it is Draft or
 * ReadyToSend. MarkReadyToSend checks completeness, then MarkSent, MarkDelivered, Accept, Reject
 * and Cancel move it through later states, with RecordSdiUpdate allowed only after sending. Totals
 * are computed on demand from the line list. The per-rate VAT summary is cached and reset whenever
 * a line is added or removed. Reconstitute rebuilds stored state directly and skips every check.
 */
using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Invoices;

/// <summary>
/// Every mutator returns an ErrorOr result rather than throwing, so callers must inspect IsError
/// before assuming a change was applied.
/// </summary>
public sealed class Invoice : Entity<InvoiceId>
{
    /// <summary>
    /// Starts empty and is overwritten by Create, which trims it, or by Reconstitute, which stores
    /// it as given; UpdateNumber is the only later way to change it.
    /// </summary>
    public string Number { get; private set; } = string.Empty;
    /// <summary>
    /// Also feeds Money.Zero in the totals, so every empty-line total is expressed in this
    /// currency.
    /// </summary>
    public string Currency { get; private set; } = "EUR";

    /// <summary>
    /// Private, so the only ways to obtain an instance are Create, which validates, and
    /// Reconstitute, which does not.
    /// </summary>
    private Invoice(
        InvoiceId id,
        InvoiceType type,
        CustomerId? customerId,
        CompanyId companyId) : base(id)
    {
        Type = type;
        CustomerId = customerId;
        CompanyId = companyId;
    }

    public InvoiceType Type { get; }
    public InvoiceStatus Status { get; private set; }
    public CustomerId? CustomerId { get; private set; }
    public CompanyId CompanyId { get; }
    public DateOnly IssueDate { get; private set; }
    public DateOnly? ReceiptDate { get; private set; }
    public string? Description { get; private set; }
    public PartySnapshot? Supplier { get; private set; }
    public PartySnapshot? Customer { get; private set; }
    public WithholdingTax? WithholdingTax { get; private set; }
    public Money? Stamp { get; private set; }
    public Rivalsa? Rivalsa { get; private set; }
    /// <summary>
    /// Create does not assign it, so it keeps its default until MarkSent or Reconstitute sets it.
    /// </summary>
    public TransmissionData TransmissionData { get; private set; }

    /// <summary>Set once the invoice is handed to the STS pipeline (idempotency guard).</summary>
    public bool EnqueuedSts { get; private set; }

    /// <summary>Latest SDI notification state.</summary>
    public SdiTracking? SdiTracking { get; private set; }

    /// <summary>
    /// Changed only through AddLine, RemoveLine and Reconstitute; Lines wraps it read-only so
    /// outside code cannot bypass the lock or the cache reset.
    /// </summary>
    private readonly List<InvoiceLine> _lines = new();
    public IReadOnlyList<InvoiceLine> Lines => _lines.AsReadOnly();

    /// <summary>
    /// Kept in insertion order, because RemovePayment addresses entries by their position.
    /// </summary>
    private readonly List<PaymentInfo> _payments = new();
    public IReadOnlyList<PaymentInfo> Payments => _payments.AsReadOnly();

    public string? XmlContent { get; private set; }

    /// <summary>
    /// Unlike the edit methods, this is not gated by IsEditLocked and overwrites the stored XML in
    /// any status.
    /// </summary>
    public void AttachXml(string xml) => XmlContent = xml;

    /// <summary>
    /// Allowed only once the invoice has left Draft and ReadyToSend, so notifications can be
    /// recorded for Sent, Delivered, Accepted, Rejected and Cancelled invoices alike.
    /// </summary>
    public ErrorOr<Success> RecordSdiUpdate(SdiTracking update, string? signedXml = null)
    {
        if (Status is InvoiceStatus.Draft or InvoiceStatus.ReadyToSend)
        {
            return Error.Conflict(
                "Invoice.NotYetSent",
                "Non è possibile registrare aggiornamenti SDI prima dell'invio.");
        }

        // The first update is stored as is; each later one is combined with the current state
        // through MergeWith rather than replacing it.
        SdiTracking = SdiTracking is null ? update : SdiTracking.MergeWith(update);

        // A null, empty or whitespace signedXml leaves the existing XmlContent untouched.
        if (!string.IsNullOrWhiteSpace(signedXml))
        {
            XmlContent = signedXml;
        }

        return Result.Success;
    }

    /// <summary>
    /// Starts null and is built on first read of VatSummaries; AddLine and RemoveLine set it back
    /// to null so the next read regroups the current lines.
    /// </summary>
    private List<VatSummary>? _vatSummaries;
    public IReadOnlyList<VatSummary> VatSummaries =>
        (_vatSummaries ??= BuildVatSummaries()).AsReadOnly();

    /// <summary>
    /// Sums LineTotal over all lines; with no lines it is zero in the invoice currency.
    /// </summary>
    public Money TaxableAmount =>
        _lines.Aggregate(Money.Zero(Currency), (acc, l) => acc.Add(l.LineTotal));

    public Money TotalVat =>
        _lines.Aggregate(Money.Zero(Currency), (acc, l) => acc.Add(l.VatAmount));

    /// <summary>
    /// L'imponibile su cui si calcola la ritenuta d'acconto: <see cref="TaxableAmount"/>
    /// più la rivalsa INPS quando questa è soggetta a ritenuta (art. 11 comma 3 TUIR).
    /// In caso contrario è identica a <see cref="TaxableAmount"/>.
    /// </summary>
    public Money WithholdingTaxBase
    {
        // Example: taxable 1000 with a Rivalsa amount of 40 that is subject to withholding gives a
        // base of 1040; if the Rivalsa is not subject, or is absent, the base stays 1000.
        get
        {
            var baseAmount = TaxableAmount;
            if (Rivalsa is { SubjectToWithholding: true })
            {
                baseAmount = baseAmount.Add(Rivalsa.Amount);
            }
            return baseAmount;
        }
    }

    /// <summary>
    /// Adds line VAT to the taxable amount, then adds both the Rivalsa amount and its VAT whether
    /// or not it is subject to withholding.
    /// </summary>
    public Money GrossTotal
    {
        get
        {
            var total = TaxableAmount.Add(TotalVat);
            // Example: taxable 1000, VAT 220, Rivalsa 40 with VAT 8.80 gives a gross of 1268.80.
            if (Rivalsa is not null)
            {
                total = total.Add(Rivalsa.Amount).Add(Rivalsa.VatAmount);
            }
            return total;
        }
    }

    /// <summary>
    /// Starts from GrossTotal, adds the stamp and subtracts the withholding amount.
    /// </summary>
    public Money NetPayable
    {
        get
        {
            var total = GrossTotal;
            // Example: gross 1268.80 plus a stamp of 2 minus withholding of 208 gives 1062.80
            // payable.
            if (Stamp is not null)
            {
                total = total.Add(Stamp);
            }
            if (WithholdingTax is not null)
            {
                total = total.Subtract(WithholdingTax.Amount);
            }
            return total;
        }
    }

    /// <summary>Reconstitutes an invoice from persistence, bypassing aggregate validation/status transitions.</summary>
    public static Invoice Reconstitute(
        InvoiceId id,
        InvoiceType type,
        InvoiceStatus status,
        CustomerId? customerId,
        CompanyId companyId,
        string number,
        DateOnly issueDate,
        DateOnly? receiptDate,
        string currency,
        string? description,
        PartySnapshot? supplier,
        PartySnapshot? customer,
        WithholdingTax? withholdingTax,
        Money? stamp,
        TransmissionData transmissionData,
        IEnumerable<InvoiceLine> lines,
        IEnumerable<PaymentInfo> payments,
        string? xmlContent = null,
        SdiTracking? sdiTracking = null,
        Rivalsa? rivalsa = null,
        bool enqueuedSts = false)
    {
        // The object initializer can set the private setters from inside the class; no state
        // transition or number check runs, so Status is whatever was stored.
        var invoice = new Invoice(id, type, customerId, companyId)
        {
            Status = status,
            Number = number,
            IssueDate = issueDate,
            ReceiptDate = receiptDate,
            Currency = currency,
            Description = description,
            Supplier = supplier,
            Customer = customer,
            WithholdingTax = withholdingTax,
            Stamp = stamp,
            Rivalsa = rivalsa,
            TransmissionData = transmissionData,
            XmlContent = xmlContent,
            SdiTracking = sdiTracking,
            EnqueuedSts = enqueuedSts,
        };

        // Lines are appended without the duplicate line-number check that AddLine applies. The VAT
        // cache is still null, so it is built from these lines on first read.
        invoice._lines.AddRange(lines);
        invoice._payments.AddRange(payments);

        return invoice;
    }

    /// <summary>
    /// The only validated way to start an invoice, and it always leaves it in Draft.
    /// </summary>
    public static ErrorOr<Invoice> Create(
        InvoiceId id,
        InvoiceType type,
        CustomerId? customerId,
        CompanyId companyId,
        string number,
        DateOnly issueDate,
        string currency = "EUR")
    {
        if (string.IsNullOrWhiteSpace(number))
        {
            return Error.Validation("Invoice.Number", "Il numero documento è obbligatorio.");
        }

        // Only the length is checked, not that the characters are letters; "eur" passes and is
        // stored as "EUR".
        if (string.IsNullOrWhiteSpace(currency) || currency.Length != 3)
        {
            return Error.Validation("Invoice.Currency", "La valuta deve essere un codice ISO 4217 di 3 lettere.");
        }

        // Number is trimmed only after the blank check, so " 12 " becomes "12".
        return new Invoice(id, type, customerId, companyId)
        {
            Number = number.Trim(),
            IssueDate = issueDate,
            Currency = currency.ToUpperInvariant(),
            Status = InvoiceStatus.Draft,
        };
    }

    public ErrorOr<Success> UpdateIssueDate(DateOnly date)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        IssueDate = date;
        return Result.Success;
    }

    /// <summary>
    /// Clears the inline customer snapshot along with changing the id, so MarkReadyToSend will fail
    /// until a snapshot is set again.
    /// </summary>
    public ErrorOr<Success> UpdateCustomer(CustomerId customerId)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        CustomerId = customerId;
        Customer = null;
        return Result.Success;
    }

    /// <summary>
    /// Collega la registry <see cref="CustomerId"/> alla fattura <b>senza</b> cancellare lo snapshot &mdash;
    /// caso tipico: il dettaglio cliente carica i dati dalla registry ma lo snapshot resta il legal
    /// record, e l'utente deve poter collegare/scollegare senza dover ri-cancellare i campi.
    /// </summary>
    public ErrorOr<Success> LinkCustomerId(CustomerId customerId)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        CustomerId = customerId;
        return Result.Success;
    }

    /// <summary>
    /// Mirror of UpdateCustomer: storing a snapshot drops the registry link, so an invoice ends up
    /// with either a link or a snapshot unless LinkCustomerId is called afterwards.
    /// </summary>
    public ErrorOr<Success> SetCustomerSnapshot(PartySnapshot customer)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        CustomerId = null;
        Customer = customer;
        return Result.Success;
    }

    /// <summary>
    /// Replaces both snapshots together and leaves CustomerId as it is.
    /// </summary>
    public ErrorOr<Success> SetParties(PartySnapshot supplier, PartySnapshot customer)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        Supplier = supplier;
        Customer = customer;
        return Result.Success;
    }

    /// <summary>
    /// GDPR erasure hook: replaces the buyer snapshot's identifying fields with pseudonymized values.
    /// Intentionally NOT blocked by <see cref="IsEditLocked"/> &mdash; this is a mandatory compliance action on an
    /// already-transmitted (locked) invoice.
    /// A no-op when there is no inline snapshot.
    /// </summary>
    public ErrorOr<Updated> PseudonymizeCustomerSnapshot()
    {
        if (Customer is null)
        {
            return Result.Updated; // nothing inline to erase
        }

        // If pseudonymization fails, its errors are passed back unchanged and the current snapshot
        // is kept.
        var pseudonymized = Customer.AsPseudonymized();
        if (pseudonymized.IsError)
        {
            return ErrorOr<Updated>.From(pseudonymized.Errors);
        }

        Customer = pseudonymized.Value;
        return Result.Updated;
    }

    public ErrorOr<Success> SetDescription(string? description)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // Null stays null; whitespace-only text becomes an empty string rather than null.
        Description = description?.Trim();
        return Result.Success;
    }

    public ErrorOr<Success> SetReceiptDate(DateOnly receiptDate)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        ReceiptDate = receiptDate;
        return Result.Success;
    }

    public ErrorOr<Success> AddLine(InvoiceLine line)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // Line numbers must be unique within the invoice; RemoveLine relies on this to find a line
        // by number.
        if (_lines.Any(l => l.LineNumber == line.LineNumber))
        {
            return Error.Conflict("Invoice.DuplicateLine", $"Esiste già una riga con numero {line.LineNumber}.");
        }

        _lines.Add(line);
        // Resets the VAT summary cache so it reflects the new line.
        _vatSummaries = null;
        return Result.Success;
    }

    public ErrorOr<Success> RemoveLine(int lineNumber)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // Looks the line up by its LineNumber, not by its position in the list.
        var line = _lines.FirstOrDefault(l => l.LineNumber == lineNumber);
        if (line is null)
        {
            return Error.NotFound("Invoice.LineNotFound", $"Riga numero {lineNumber} non trovata.");
        }

        _lines.Remove(line);
        _vatSummaries = null;
        return Result.Success;
    }

    public ErrorOr<Success> AddPayment(PaymentInfo payment)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // No duplicate check, so the same payment can be added twice.
        _payments.Add(payment);
        return Result.Success;
    }

    public ErrorOr<Success> RemovePayment(int index)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // The index is zero-based into the current order; for example, with two payments only 0
        // and 1 are accepted.
        if (index < 0 || index >= _payments.Count)
        {
            return Error.NotFound("Invoice.PaymentNotFound", $"Nessun pagamento all'indice {index}.");
        }

        _payments.RemoveAt(index);
        return Result.Success;
    }

    public ErrorOr<Success> ReplacePayments(IReadOnlyList<PaymentInfo> payments)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        // Clears first and then copies in the new entries, so passing an empty list removes every
        // payment.
        _payments.Clear();
        foreach (var payment in payments)
        {
            _payments.Add(payment);
        }

        return Result.Success;
    }

    public ErrorOr<Success> UpdateNumber(string number)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        if (string.IsNullOrWhiteSpace(number))
        {
            return Error.Validation("Invoice.Number", "Il numero documento è obbligatorio.");
        }

        Number = number.Trim();
        return Result.Success;
    }

    /// <summary>
    /// Overwrites any previous value; there is no matching method to clear it back to null.
    /// </summary>
    public ErrorOr<Success> SetWithholdingTax(WithholdingTax withholdingTax)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        WithholdingTax = withholdingTax;
        return Result.Success;
    }

    /// <summary>
    /// Added on top of GrossTotal in NetPayable.
    /// </summary>
    public ErrorOr<Success> SetStamp(Money stamp)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        Stamp = stamp;
        return Result.Success;
    }

    /// <summary>
    /// Affects GrossTotal and, when SubjectToWithholding is true, WithholdingTaxBase.
    /// </summary>
    public ErrorOr<Success> SetRivalsa(Rivalsa rivalsa)
    {
        if (IsEditLocked)
        {
            return EditLockedError();
        }

        Rivalsa = rivalsa;
        return Result.Success;
    }

    /// <summary>
    /// Re-confirming an invoice that is already ReadyToSend is allowed, so the completeness checks
    /// can be run again after edits.
    /// </summary>
    public ErrorOr<Success> MarkReadyToSend()
    {
        if (Status is not (InvoiceStatus.Draft or InvoiceStatus.ReadyToSend))
        {
            return Error.Conflict(
                "Invoice.CannotMarkReady",
                "Solo una bozza o una fattura già in attesa di invio può essere confermata.");
        }

        // The checks run in this order and return at the first failure: lines, then supplier, then
        // customer.
        if (_lines.Count == 0)
        {
            return Error.Validation("Invoice.NoLines", "La fattura deve contenere almeno una riga.");
        }

        if (Supplier is null)
        {
            return Error.Validation("Invoice.NoSupplier", "I dati del cedente/prestatore sono obbligatori.");
        }

        if (Customer is null)
        {
            return Error.Validation("Invoice.NoCustomer", "I dati del cessionario/committente sono obbligatori.");
        }

        Status = InvoiceStatus.ReadyToSend;
        return Result.Success;
    }

    /// <summary>
    /// The TransmissionData passed here replaces whatever was stored before.
    /// </summary>
    public ErrorOr<Success> MarkSent(TransmissionData transmissionData)
    {
        if (Status != InvoiceStatus.ReadyToSend)
        {
            return Error.Conflict(
                "Invoice.NotReadyToSend",
                "Solo una fattura pronta per l'invio può essere marcata come inviata.");
        }

        TransmissionData = transmissionData;
        Status = InvoiceStatus.Sent;
        return Result.Success;
    }

    /// <summary>
    /// Delivered is reachable only from Sent.
    /// </summary>
    public ErrorOr<Success> MarkDelivered()
    {
        if (Status != InvoiceStatus.Sent)
        {
            return Error.Conflict(
                "Invoice.NotSent",
                "Solo una fattura inviata può essere marcata come consegnata.");
        }

        Status = InvoiceStatus.Delivered;
        return Result.Success;
    }

    /// <summary>
    /// Accepted locks Cancel as well, so accepted invoices can no longer be cancelled.
    /// </summary>
    public ErrorOr<Success> Accept()
    {
        if (Status is not (InvoiceStatus.Sent or InvoiceStatus.Delivered))
        {
            return Error.Conflict(
                "Invoice.CannotAccept",
                "Solo una fattura inviata o consegnata può essere accettata.");
        }

        Status = InvoiceStatus.Accepted;
        return Result.Success;
    }

    /// <summary>
    /// Accepted from the same two states as Accept; the two outcomes are exclusive because each
    /// leaves Sent and Delivered behind.
    /// </summary>
    public ErrorOr<Success> Reject()
    {
        if (Status is not (InvoiceStatus.Sent or InvoiceStatus.Delivered))
        {
            return Error.Conflict(
                "Invoice.CannotReject",
                "Solo una fattura inviata o consegnata può essere rifiutata.");
        }

        Status = InvoiceStatus.Rejected;
        return Result.Success;
    }

    /// <summary>Marks the invoice as handed to the STS pipeline; subsequent calls are no-ops.</summary>
    public void MarkStsEnqueued() => EnqueuedSts = true;

    /// <summary>
    /// Refused only for Accepted; every other status, including Draft, Sent and Rejected, becomes
    /// Cancelled.
    /// </summary>
    public ErrorOr<Deleted> Cancel()
    {
        if (Status == InvoiceStatus.Accepted)
        {
            return Error.Conflict(
                "Invoice.Accepted",
                "Una fattura accettata non può essere annullata; emettere una nota di credito (TD04).");
        }

        Status = InvoiceStatus.Cancelled;
        return Result.Deleted;
    }

    /// <summary>
    /// Fatture ancora in stato di bozza (<see cref="InvoiceStatus.Draft"/>) e <see cref="InvoiceStatus.ReadyToSend"/>
    /// sono modificabili liberamente; dopo l'invio allo SDI (o annullamento/esito) l'aggregato diventa
    /// sola-consultazione &mdash; le correzioni passano da una nota di credito.
    /// </summary>
    private bool IsEditLocked => Status is not (InvoiceStatus.Draft or InvoiceStatus.ReadyToSend);

    /// <summary>
    /// A single shared error returned by every gated edit method, so callers see the same code
    /// whichever edit was blocked.
    /// </summary>
    private static Error EditLockedError() =>
        Error.Conflict("Invoice.EditLocked", "La fattura non può essere modificata dopo l'invio.");

    /// <summary>
    /// Groups lines by the pair of VAT rate and VatNature and builds one summary per distinct pair.
    /// For example, two lines at 22% with no nature and one exempt line give two summaries.
    /// </summary>
    private List<VatSummary> BuildVatSummaries() =>
        _lines.GroupBy(l => (l.VatRate, l.VatNature))
              .Select(g => VatSummary.From(g.Key.VatRate, g.Key.VatNature, g))
              .ToList();
}
