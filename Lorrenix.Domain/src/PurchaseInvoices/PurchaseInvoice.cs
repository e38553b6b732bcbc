using ErrorOr;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Invoices.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.PurchaseInvoices;

/// <summary>
/// Fattura ricevuta da un fornitore. Lines change only while it is a draft; it then moves
/// Draft → Registered → Paid.
/// </summary>
public sealed class PurchaseInvoice : Entity<PurchaseInvoiceId>
{
    /// <summary>
    /// Only AddLine and RemoveLine change this list after creation, and both require Draft.
    /// </summary>
    private readonly List<PurchaseInvoiceLine> _lines = [];

    private PurchaseInvoice(PurchaseInvoiceId id, CompanyId companyId) : base(id)
    {
        CompanyId = companyId;
    }

    public CompanyId CompanyId { get; }
    public PurchaseInvoiceStatus Status { get; private set; }
    public CustomerId? SupplierId { get; private set; }
    public string SupplierDocumentNumber { get; private set; } = string.Empty;
    public DateOnly IssueDate { get; private set; }
    public DateOnly? ReceiptDate { get; private set; }
    public string Currency { get; private set; } = "EUR";
    public PartySnapshot? Supplier { get; private set; }
    public string? OriginalXml { get; private set; }
    public string? ImportSource { get; private set; }

    public IReadOnlyList<PurchaseInvoiceLine> Lines => _lines.AsReadOnly();

    /// <summary>
    /// Sums are recomputed from the lines on every read. Zero(Currency) seeds them, so an invoice
    /// with no lines totals zero in its own currency.
    /// </summary>
    public Money TaxableAmount =>
        _lines.Aggregate(Money.Zero(Currency), (acc, l) => acc.Add(l.LineTotal));

    public Money VatAmount =>
        _lines.Aggregate(Money.Zero(Currency), (acc, l) => acc.Add(l.VatAmount));

    /// <summary>
    /// For example, a taxable amount of 150 with 33 of VAT gives a total of 183.
    /// </summary>
    public Money TotalAmount => TaxableAmount.Add(VatAmount);

    /// <summary>Rebuilds a stored invoice without running the status rules.</summary>
    public static PurchaseInvoice Reconstitute(
        PurchaseInvoiceId id,
        CompanyId companyId,
        PurchaseInvoiceStatus status,
        CustomerId? supplierId,
        string supplierDocumentNumber,
        DateOnly issueDate,
        DateOnly? receiptDate,
        string currency,
        PartySnapshot? supplier,
        string? originalXml,
        string? importSource,
        IEnumerable<PurchaseInvoiceLine> lines)
    {
        var invoice = new PurchaseInvoice(id, companyId)
        {
            Status = status,
            SupplierId = supplierId,
            SupplierDocumentNumber = supplierDocumentNumber,
            IssueDate = issueDate,
            ReceiptDate = receiptDate,
            Currency = currency,
            Supplier = supplier,
            OriginalXml = originalXml,
            ImportSource = importSource
        };
        // Stored lines are added directly, without the duplicate-number check done by AddLine.
        invoice._lines.AddRange(lines);
        return invoice;
    }

    /// <summary>Starts a draft entered by hand for a supplier of the company.</summary>
    public static ErrorOr<PurchaseInvoice> Create(
        CompanyId companyId,
        CustomerId? supplierId,
        string supplierDocumentNumber,
        DateOnly issueDate,
        string currency = "EUR")
    {
        if (string.IsNullOrWhiteSpace(supplierDocumentNumber))
            return Error.Validation("PurchaseInvoice.SupplierDocumentNumber", "Il numero del documento del fornitore è obbligatorio.");

        // supplierId may be null and currency is not checked. Only the document number is
        // validated.
        return new PurchaseInvoice(PurchaseInvoiceId.New(), companyId)
        {
            Status = PurchaseInvoiceStatus.Draft,
            SupplierId = supplierId,
            SupplierDocumentNumber = supplierDocumentNumber.Trim(),
            IssueDate = issueDate,
            Currency = currency
        };
    }

    /// <summary>Builds a draft from a received electronic invoice, keeping its XML and source.</summary>
    public static ErrorOr<PurchaseInvoice> Import(
        CompanyId companyId,
        PartySnapshot supplier,
        CustomerId? supplierId,
        string supplierDocumentNumber,
        DateOnly issueDate,
        DateOnly? receiptDate,
        string currency,
        string originalXml,
        string importSource,
        IEnumerable<PurchaseInvoiceLine> lines)
    {
        // Going through Create applies the same document-number rule and leaves the invoice in
        // Draft, which AddLine requires.
        var created = Create(companyId, supplierId, supplierDocumentNumber, issueDate, currency);
        if (created.IsError)
            return created.Errors;

        var invoice = created.Value;
        invoice.Supplier = supplier;
        invoice.ReceiptDate = receiptDate;
        invoice.OriginalXml = originalXml;
        invoice.ImportSource = importSource;
        // The first duplicate line number stops the whole import, and the partly filled invoice is
        // not returned.
        foreach (var line in lines)
        {
            var added = invoice.AddLine(line);
            if (added.IsError)
                return added.Errors;
        }
        return invoice;
    }

    public ErrorOr<Updated> AddLine(PurchaseInvoiceLine line)
    {
        if (Status != PurchaseInvoiceStatus.Draft)
            return NotDraftError();

        // Line numbers must be unique within an invoice, but gaps are allowed.
        if (_lines.Any(l => l.LineNumber == line.LineNumber))
            return Error.Conflict("PurchaseInvoice.DuplicateLine", $"Esiste già una riga con numero {line.LineNumber}.");

        _lines.Add(line);
        return Result.Updated;
    }

    public ErrorOr<Updated> RemoveLine(int lineNumber)
    {
        if (Status != PurchaseInvoiceStatus.Draft)
            return NotDraftError();

        // Lines are removed by number, not by position, and the remaining lines keep their
        // numbers.
        var line = _lines.FirstOrDefault(l => l.LineNumber == lineNumber);
        if (line is null)
            return Error.NotFound("PurchaseInvoice.LineNotFound", $"Riga numero {lineNumber} non trovata.");

        _lines.Remove(line);
        return Result.Updated;
    }

    public ErrorOr<Updated> Register()
    {
        if (Status != PurchaseInvoiceStatus.Draft)
            return Error.Conflict("PurchaseInvoice.InvalidStatus", "Solo una fattura in bozza può essere registrata.");

        // From here on the lines are frozen, because AddLine and RemoveLine require Draft.
        Status = PurchaseInvoiceStatus.Registered;
        return Result.Updated;
    }

    public ErrorOr<Updated> MarkAsPaid()
    {
        if (Status != PurchaseInvoiceStatus.Registered)
            return Error.Conflict("PurchaseInvoice.InvalidStatus", "Solo una fattura registrata può essere segnata come pagata.");

        Status = PurchaseInvoiceStatus.Paid;
        return Result.Updated;
    }

    /// <summary>Takes a paid invoice back to registered, still to be paid.</summary>
    public ErrorOr<Updated> MarkAsDue()
    {
        if (Status != PurchaseInvoiceStatus.Paid)
            return Error.Conflict("PurchaseInvoice.InvalidStatus", "Solo una fattura pagata può tornare da pagare.");

        // Going back to Registered does not reopen the lines for editing.
        Status = PurchaseInvoiceStatus.Registered;
        return Result.Updated;
    }

    /// <summary>Sets a draft aside without registering it.</summary>
    public ErrorOr<Updated> Discard()
    {
        if (Status != PurchaseInvoiceStatus.Draft)
            return Error.Conflict("PurchaseInvoice.InvalidStatus", "Solo una fattura in bozza può essere scartata.");

        // Discarded is terminal: every transition starts from Draft, Registered or Paid.
        Status = PurchaseInvoiceStatus.Discarded;
        return Result.Updated;
    }

    private static Error NotDraftError() =>
        Error.Conflict("PurchaseInvoice.NotDraft", "Le righe si modificano solo in bozza.");
}
