/*
 * Company aggregate that holds the issuer's supplier details, display settings and three owned
 * lists: contacts, bank accounts and numbering counters kept per year and document type. The lists
 * are exposed read-only and change only through the add, remove and counter methods. These methods
 * rely on the value objects' equality to reject duplicates or to find the item to remove.
 * GetNextDocumentNumber and SetDocumentCounter share the counter list, so a manual setting decides
 * the next number issued for that year and type.
 */
using ErrorOr;
using Lorrenix.Domain.Companies.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Companies;

public sealed class Company : Entity<CompanyId>
{
    private readonly List<DocumentCounter> _documentCounters = [];
    private readonly List<BankAccount> _bankAccounts = [];
    private readonly List<CompanyContact> _contacts = [];

    private Company(CompanyId id) : base(id) { }

    /// <summary>
    /// Create does not set this, so it stays null until UpdateSupplierInfo is called on a newly
    /// created company.
    /// </summary>
    public SupplierInfo SupplierInfo { get; private set; } = null!;
    /// <summary>
    /// These two have public setters and no update method, so any caller can change them directly.
    /// </summary>
    public string? CloudId { get; set; }
    public DateTimeOffset? CloudUpdatedAt { get; set; }
    public string? LogoUri { get; private set; }
    public string? WebSite { get; private set; }
    /// <summary>
    /// Gets the default sender key. Null when not configured.
    /// </summary>
    public string? DefaultSenderKey { get; private set; }

    public IReadOnlyList<DocumentCounter> DocumentCounters => _documentCounters.AsReadOnly();
    public IReadOnlyList<BankAccount> BankAccounts => _bankAccounts.AsReadOnly();
    public IReadOnlyList<CompanyContact> Contacts => _contacts.AsReadOnly();

    public static Company Create(CompanyId id) => new(id);

    public ErrorOr<Updated> UpdateSupplierInfo(SupplierInfo info)
    {
        SupplierInfo = info;
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateLogo(string? logoUri)
    {
        LogoUri = logoUri?.Trim();
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateWebSite(string? webSite)
    {
        WebSite = webSite?.Trim();
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateDefaultSenderKey(string? senderKey)
    {
        // Whitespace-only input clears the key to null instead of storing an empty string.
        DefaultSenderKey = string.IsNullOrWhiteSpace(senderKey) ? null : senderKey.Trim();
        return Result.Updated;
    }

    public ErrorOr<Created> AddContact(CompanyContact contact)
    {
        // Contact equality uses type and value only, so adding the same type and value with a
        // different label returns this conflict.
        if (_contacts.Contains(contact))
            return Error.Conflict("Company.Contact", "Il contatto è già presente.");

        _contacts.Add(contact);
        return Result.Created;
    }

    public ErrorOr<Deleted> RemoveContact(CompanyContact contact)
    {
        if (!_contacts.Remove(contact))
            return Error.NotFound("Company.Contact", "Contatto non trovato.");

        return Result.Deleted;
    }

    public ErrorOr<Created> AddBankAccount(BankAccount account)
    {
        // Account equality uses only the cleaned IBAN, so the same IBAN with a different bank name
        // or BIC counts as a duplicate.
        if (_bankAccounts.Contains(account))
            return Error.Conflict("Company.BankAccount", "Il conto bancario con questo IBAN è già presente.");

        _bankAccounts.Add(account);
        return Result.Created;
    }

    public ErrorOr<Deleted> RemoveBankAccount(BankAccount account)
    {
        if (!_bankAccounts.Remove(account))
            return Error.NotFound("Company.BankAccount", "Conto bancario non trovato.");

        return Result.Deleted;
    }

    /// <summary>
    /// Restituisce il prossimo numero progressivo per il documento specificato (anno + tipo).
    /// </summary>
    public int GetNextDocumentNumber(int year, Lorrenix.Domain.Invoices.InvoiceType documentType)
    {
        // A missing counter is created at 0 and then incremented, so the first number for a new
        // year and type is 1. The counter stays in the list, so repeated calls return 1, 2, 3 and
        // so on.
        var counter = _documentCounters.FirstOrDefault(c => c.Year == year && c.DocumentType == documentType);
        if (counter is null)
        {
            counter = new DocumentCounter(year, documentType, 0);
            _documentCounters.Add(counter);
        }
        return counter.Increment();
    }

    /// <summary>
    /// Imposta uno specifico contatore per un anno e un tipo documento.
    /// </summary>
    public ErrorOr<Updated> SetDocumentCounter(int year, Lorrenix.Domain.Invoices.InvoiceType documentType, int lastNumber)
    {
        if (lastNumber < 0)
            return Error.Validation("Company.Counter", "Il numero progressivo non può essere negativo.");

        // DocumentCounter has no value equality, so the matching instance is removed by reference
        // and a fresh one is added. Setting 41 makes the next GetNextDocumentNumber for that year
        // and type return 42, and 0 restarts numbering at 1.
        var counter = _documentCounters.FirstOrDefault(c => c.Year == year && c.DocumentType == documentType);
        if (counter is not null)
            _documentCounters.Remove(counter);

        _documentCounters.Add(new DocumentCounter(year, documentType, lastNumber));
        return Result.Updated;
    }
}
