using ErrorOr;
using Lorrenix.Domain.Customers;
using Lorrenix.Domain.Customers.ValueObjects;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class CustomerDocumentMapper
{
    /// <summary>
    /// Converte un aggregate Customer di dominio nel documento persistibile.
    /// <paramref name="existingCreatedAt"/> evita di riscrivere CreatedAt all'aggiornamento.
    /// </summary>
    internal static CustomerDocument ToDocument(Customer customer, DateTime? existingCreatedAt = null)
    {
        var doc = new CustomerDocument
        {
            Id = customer.Id,
            Type = customer.Type.ToString(),
            CreatedAt = existingCreatedAt ?? DateTime.UtcNow
        };

        var person = customer.PersonName;
        doc.PersonName = person is null
            ? null
            : new PersonNameDocument
            {
                FirstName = person.FirstName,
                LastName = person.LastName
            };

        var birth = customer.BirthInfo;
        doc.BirthInfo = birth is null
            ? null
            : new BirthInfoDocument
            {
                DateOfBirth = birth.DateOfBirth.ToString("yyyy-MM-dd"),
                PlaceOfBirth = birth.PlaceOfBirth,
                BelfioreCode = birth.BelfioreCode,
                Gender = birth.Gender.ToString()
            };

        doc.CompanyName = customer.CompanyName?.Name;
        doc.FiscalCode = customer.BillingInfo?.FiscalCode?.Value;
        doc.VatNumber = customer.BillingInfo?.VatNumber?.Value;
        doc.IsSupplier = customer.IsSupplier;
        doc.IsPseudonymized = customer.IsPseudonymized;
        doc.SdiCode = customer.BillingInfo?.SdiCode;
        doc.PecAddress = customer.BillingInfo?.PecAddress;

        doc.Addresses = customer.Addresses.Select(a => new AddressDocument
        {
            Type = a.Type.ToString(),
            Street = a.Street,
            StreetNumber = a.StreetNumber,
            City = a.City,
            Province = a.Province,
            PostalCode = a.PostalCode,
            Country = a.Country
        }).ToList();

        doc.Contacts = customer.Contacts.Select(c => new ContactDocument
        {
            Type = c.Type.ToString(),
            Value = c.Value,
            IsPrimary = c.IsPrimary
        }).ToList();

        return doc;
    }

    /// <summary>
    /// Converte un documento persistito in aggregate Customer di dominio.
    /// Restituisce un <see cref="ErrorOr{T}"/> dei value object se lo storage contiene dati
    /// non validi, invece di lanciare o produrre dati corrotti in silenzio.
    /// </summary>
    internal static ErrorOr<Customer> ToDomain(CustomerDocument doc)
    {
        // An unrecognised type becomes a Failure error instead of an exception, so bad stored data
        // is reported to the caller.
        if (!Enum.TryParse<CustomerType>(doc.Type, out var customerType))
        {
            return Error.Failure(
                "Customer.InvalidType",
                $"Tipo cliente non riconosciuto: {doc.Type}");
        }

        PersonName? personName = null;
        // Each optional part is validated only when present; a null field leaves the value object
        // null. Because every failure returns at once, later parts are not checked.
        if (doc.PersonName is { } pn)
        {
            var nameResult = PersonName.Create(pn.FirstName, pn.LastName);
            if (nameResult.IsError) return nameResult.Errors;
            personName = nameResult.Value;
        }

        CompanyName? companyName = null;
        if (doc.CompanyName is { } cmp)
        {
            var cmpResult = CompanyName.Create(cmp);
            if (cmpResult.IsError) return cmpResult.Errors;
            companyName = cmpResult.Value;
        }

        FiscalCode? fiscalCode = null;
        if (doc.FiscalCode is { } cf)
        {
            var cfResult = FiscalCode.Create(cf);
            if (cfResult.IsError) return cfResult.Errors;
            fiscalCode = cfResult.Value;
        }

        VatNumber? vatNumber = null;
        if (doc.VatNumber is { } piva)
        {
            // La P.IVA viene memorizzata come stringa unica (concatenazione dei due campi):
            // al rehydrate estrae i primi 2 caratteri come prefisso, il resto come
            // partita.
            if (piva.Length < 3)
            {
                return Error.Failure(
                    "Customer.InvalidVatNumber",
                    $"Partita IVA non valida nello storage: {piva}");
            }

            var vatResult = VatNumber.Create(piva[..2], piva[2..]);
            if (vatResult.IsError) return vatResult.Errors;
            vatNumber = vatResult.Value;
        }

        BirthInfo? birthInfo = null;
        // Birth data whose DateOfBirth is null or empty counts as absent, so any place, Belfiore
        // code or gender stored with it is dropped.
        if (doc.BirthInfo is { } bi && !string.IsNullOrEmpty(bi.DateOfBirth))
        {
            if (!DateOnly.TryParseExact(bi.DateOfBirth, "yyyy-MM-dd", out var dob))
            {
                return Error.Failure(
                    "Customer.InvalidBirthDate",
                    $"Data di nascita non valida nello storage: {bi.DateOfBirth}");
            }

            // Gender is checked only after the date parses, so a record with both fields bad
            // reports the date error.
            if (!Enum.TryParse<Gender>(bi.Gender, out var gender))
            {
                return Error.Failure(
                    "Customer.InvalidGender",
                    $"Sesso non valido nello storage: {bi.Gender}");
            }

            var biResult = BirthInfo.Create(dob, bi.PlaceOfBirth, bi.BelfioreCode, gender);
            if (biResult.IsError) return biResult.Errors;
            birthInfo = biResult.Value;
        }

        BillingInfo? billingInfo = null;
        // Dati fiscali — fiscalCode / vatNumber / sdiCode / pecAddress. Esiste se almeno uno è valorizzato.
        var hasBilling = fiscalCode is not null
                         || vatNumber is not null
                         || doc.SdiCode is not null
                         || doc.PecAddress is not null;
        if (hasBilling)
        {
            var billingResult = BillingInfo.Create(
                fiscalCode,
                vatNumber,
                doc.SdiCode,
                doc.PecAddress);
            if (billingResult.IsError) return billingResult.Errors;
            billingInfo = billingResult.Value;
        }

        var addresses = new List<Address>();
        // The first address with an unknown type or rejected fields aborts the whole mapping; no
        // partial address list is kept.
        foreach (var a in doc.Addresses)
        {
            if (!Enum.TryParse<AddressType>(a.Type, out var addressType))
            {
                return Error.Failure(
                    "Customer.InvalidAddressType",
                    $"Tipo indirizzo non riconosciuto: {a.Type}");
            }

            var addressResult = Address.Create(
                addressType,
                a.Street,
                a.StreetNumber,
                a.City,
                a.Province,
                a.PostalCode,
                a.Country);
            if (addressResult.IsError) return addressResult.Errors;
            addresses.Add(addressResult.Value);
        }

        var contacts = new List<Contact>();
        // Contacts follow the same rule: the first bad entry returns its errors and the customer
        // is not rebuilt.
        foreach (var c in doc.Contacts)
        {
            if (!Enum.TryParse<ContactType>(c.Type, out var contactType))
            {
                return Error.Failure(
                    "Customer.InvalidContactType",
                    $"Tipo contatto non riconosciuto: {c.Type}");
            }

            var contactResult = Contact.Create(contactType, c.Value, c.IsPrimary);
            if (contactResult.IsError) return contactResult.Errors;
            contacts.Add(contactResult.Value);
        }

        return Customer.Reconstitute(
            id: doc.Id,
            type: customerType,
            personName: personName,
            companyName: companyName,
            birthInfo: birthInfo,
            billingInfo: billingInfo,
            addresses: addresses,
            contacts: contacts,
            isSupplier: doc.IsSupplier,
            isPseudonymized: doc.IsPseudonymized);
    }
}
