/*
 * Models a customer that is either a person or a company, fixed when the object is built. Every
 * change goes through methods that return ErrorOr results rather than throwing. CreatePerson and
 * CreateCompany are the validated entry points, while Reconstitute rebuilds stored state with no
 * checks. Updates that only fit one customer type return a Conflict error for the other type.
 * Pseudonymize replaces the name, wipes birth, billing, address and contact data, and sets a flag
 * so that a second call fails.
 */
using ErrorOr;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers;

public sealed class Customer : Entity<CustomerId>
{
    /// <summary>
    /// Only the Add and Remove methods, Pseudonymize and Reconstitute change these lists; callers
    /// see them through read-only wrappers.
    /// </summary>
    private readonly List<Address> _addresses = [];
    private readonly List<Contact> _contacts = [];

    /// <summary>
    /// Private, so instances come only from the factories or Reconstitute; Type is set here and
    /// cannot change afterwards.
    /// </summary>
    private Customer(CustomerId id, CustomerType type)
        : base(id)
    {
        Type = type;
    }

    public CustomerType Type { get; }
    public PersonName? PersonName { get; private set; }
    public CompanyName? CompanyName { get; private set; }
    public BirthInfo? BirthInfo { get; private set; }
    public BillingInfo? BillingInfo { get; private set; }
    public bool IsSupplier { get; private set; }
    public bool IsPseudonymized { get; private set; }

    /// <summary>
    /// AsReadOnly wraps the live list, so a reference taken earlier also shows later adds, removals
    /// and the clearing done by Pseudonymize.
    /// </summary>
    public IReadOnlyList<Address> Addresses => _addresses.AsReadOnly();
    public IReadOnlyList<Contact> Contacts => _contacts.AsReadOnly();

    /// <summary>Nome visualizzabile: fullname se persona fisica, ragione sociale se azienda.</summary>
    public string? DisplayName => Type switch
    {
        CustomerType.Person => PersonName?.FullName,
        CustomerType.Company => CompanyName?.Name,
        _ => null
    };

    /// <summary>
    /// Only the name is required; birth and billing data may be null and are stored as given.
    /// </summary>
    public static ErrorOr<Customer> CreatePerson(
        CustomerId id,
        PersonName name,
        BirthInfo? birthInfo = null,
        BillingInfo? billingInfo = null)
    {
        if (name is null)
            return Error.Validation("Customer.PersonName", "Il nome della persona non può essere nullo.");

        return new Customer(id, CustomerType.Person)
        {
            PersonName = name,
            BirthInfo = birthInfo,
            BillingInfo = billingInfo
        };
    }

    public static ErrorOr<Customer> CreateCompany(
        CustomerId id,
        CompanyName name,
        BillingInfo? billingInfo = null)
    {
        if (name is null)
            return Error.Validation("Customer.CompanyName", "La ragione sociale non può essere nulla.");

        return new Customer(id, CustomerType.Company)
        {
            CompanyName = name,
            BillingInfo = billingInfo
        };
    }

    public ErrorOr<Updated> UpdatePersonName(PersonName name)
    {
        // The type check runs before the null check, so a null name passed to a company customer
        // reports WrongType, not a validation error.
        if (Type != CustomerType.Person)
            return Error.Conflict("Customer.WrongType", "Il cliente non è una persona fisica.");
        if (name is null)
            return Error.Validation("Customer.PersonName", "Il nome non può essere nullo.");

        PersonName = name;
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateCompanyName(CompanyName name)
    {
        if (Type != CustomerType.Company)
            return Error.Conflict("Customer.WrongType", "Il cliente non è un'azienda.");
        if (name is null)
            return Error.Validation("Customer.CompanyName", "La ragione sociale non può essere nulla.");

        CompanyName = name;
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateBirthInfo(BirthInfo birthInfo)
    {
        if (Type != CustomerType.Person)
            return Error.Conflict("Customer.WrongType", "I dati di nascita sono applicabili solo alle persone fisiche.");

        BirthInfo = birthInfo;
        return Result.Updated;
    }

    public ErrorOr<Updated> UpdateBillingInfo(BillingInfo billingInfo)
    {
        if (billingInfo is null)
            return Error.Validation("Customer.BillingInfo", "I dati di fatturazione non possono essere nulli.");

        BillingInfo = billingInfo;
        return Result.Updated;
    }

    public ErrorOr<Updated> SetIsSupplier(bool value)
    {
        IsSupplier = value;
        return Result.Updated;
    }

    /// <summary>
    /// Pseudonymizza il cliente per adempiere al diritto all'oblio (GDPR, art. 17).
    /// Il nome viene sostituito; dati di nascita, dati di fatturazione,
    /// indirizzi e contatti vengono rimossi.
    /// </summary>
    public ErrorOr<Updated> Pseudonymize()
    {
        // The already-pseudonymized check runs first, so a repeated call fails with this Conflict
        // before the type is even checked.
        if (IsPseudonymized)
            return Error.Conflict("Customer.AlreadyPseudonymized", "Il cliente è già stato pseudonymizzato.");
        if (Type != CustomerType.Person)
            return Error.Conflict("Customer.WrongType", "Solo le persone fisiche possono essere pseudonymizzate.");

        // The placeholder name goes through PersonName.Create like any other name, and any error
        // is returned before any field has changed.
        var pseudonymized = PersonName.Create("INTERESSATO", "RIMOSSO");
        if (pseudonymized.IsError)
            return pseudonymized.Errors;

        PersonName = pseudonymized.Value;
        BirthInfo = null;
        BillingInfo = null;
        _addresses.Clear();
        _contacts.Clear();
        // Set last, so the flag becomes true only after every personal field has been cleared.
        IsPseudonymized = true;
        return Result.Updated;
    }

    public ErrorOr<Success> AddAddress(Address address)
    {
        if (address is null)
            return Error.Validation("Customer.Address", "L'indirizzo non può essere nullo.");

        // No duplicate check is made, so the same address can appear twice.
        _addresses.Add(address);
        return Result.Success;
    }

    public ErrorOr<Deleted> RemoveAddress(Address address)
    {
        if (address is null)
            return Error.Validation("Customer.Address", "L'indirizzo non può essere nullo.");

        // List.Remove drops only the first equal element and does nothing when none matches, yet
        // Deleted is returned in both cases.
        _addresses.Remove(address);
        return Result.Deleted;
    }

    public ErrorOr<Success> AddContact(Contact contact)
    {
        if (contact is null)
            return Error.Validation("Customer.Contact", "Il contatto non può essere nullo.");

        _contacts.Add(contact);
        return Result.Success;
    }

    public ErrorOr<Deleted> RemoveContact(Contact contact)
    {
        if (contact is null)
            return Error.Validation("Customer.Contact", "Il contatto non può essere nullo.");

        // As with RemoveAddress, Deleted is returned whether or not a contact was actually
        // removed.
        _contacts.Remove(contact);
        return Result.Deleted;
    }

    /// <summary>
    /// Ricostituisce un Customer dallo stato persistito, senza applicare
    /// le invarianti di business (usato dall'infrastruttura).
    /// </summary>
    public static Customer Reconstitute(
        CustomerId id,
        CustomerType type,
        PersonName? personName,
        CompanyName? companyName,
        BirthInfo? birthInfo,
        BillingInfo? billingInfo,
        IEnumerable<Address> addresses,
        IEnumerable<Contact> contacts,
        bool isSupplier = false,
        bool isPseudonymized = false)
    {
        // Takes every field as stored: for example, a company with a PersonName, or a
        // pseudonymized customer that still has addresses, is accepted.
        var customer = new Customer(id, type)
        {
            PersonName = personName,
            CompanyName = companyName,
            BirthInfo = birthInfo,
            BillingInfo = billingInfo,
            IsSupplier = isSupplier,
            IsPseudonymized = isPseudonymized
        };

        // AddRange copies the elements into the private lists, so later changes to the caller's
        // collections do not reach the customer.
        customer._addresses.AddRange(addresses);
        customer._contacts.AddRange(contacts);

        return customer;
    }
}
