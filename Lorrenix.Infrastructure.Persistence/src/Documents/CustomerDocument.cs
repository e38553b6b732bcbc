/*
 * Stored shape of a customer: optional person name and birth data, company and tax identifiers,
 * supplier and pseudonymized flags, lists of addresses and contacts, and an optional float vector.
 * The nested types only hold values. EntityTextBuilder reads the name, company name, tax codes,
 * place of birth, addresses, contacts and supplier flag to build the text behind Embedding.
 */
using Lorrenix.Domain.Customers;

namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Stored form of a customer. Type and the nested types are kept as enum names.
/// </summary>
public class CustomerDocument
{
    public CustomerId Id { get; set; } = null!;
    /// <summary>
    /// Type is a nullable string, so reading it back into the enum is done by the mapper and an
    /// unknown name is not caught here.
    /// </summary>
    public string? Type { get; set; }
    public DateTime CreatedAt { get; set; }
    public PersonNameDocument? PersonName { get; set; }
    public BirthInfoDocument? BirthInfo { get; set; }
    public string? CompanyName { get; set; }
    public string? FiscalCode { get; set; }
    public string? VatNumber { get; set; }
    public bool IsSupplier { get; set; }
    public bool IsPseudonymized { get; set; }
    public string? SdiCode { get; set; }
    public string? PecAddress { get; set; }
    public List<AddressDocument> Addresses { get; set; } = new();
    public List<ContactDocument> Contacts { get; set; } = new();
    /// <summary>
    /// Nullable, so a customer can be saved before its vector exists.
    /// </summary>
    public float[]? Embedding { get; set; }
}

public class PersonNameDocument
{
    public string FirstName { get; set; } = string.Empty;
    public string LastName { get; set; } = string.Empty;
}

/// <summary>
/// DateOfBirth is stored as "yyyy-MM-dd".
/// </summary>
public class BirthInfoDocument
{
    /// <summary>
    /// All four birth fields default to empty strings, never null on a new instance.
    /// </summary>
    public string DateOfBirth { get; set; } = string.Empty;
    public string PlaceOfBirth { get; set; } = string.Empty;
    public string BelfioreCode { get; set; } = string.Empty;
    public string Gender { get; set; } = string.Empty;
}

public class AddressDocument
{
    /// <summary>
    /// Every field defaults to an empty string; EntityTextBuilder joins them into one line such as
    /// "Via Roma 5, 00100 Roma (RM)".
    /// </summary>
    public string Type { get; set; } = string.Empty;
    public string Street { get; set; } = string.Empty;
    public string StreetNumber { get; set; } = string.Empty;
    public string City { get; set; } = string.Empty;
    public string Province { get; set; } = string.Empty;
    public string PostalCode { get; set; } = string.Empty;
    public string Country { get; set; } = string.Empty;
}

public class ContactDocument
{
    /// <summary>
    /// When Type is null, EntityTextBuilder labels the value "Contatto" instead.
    /// </summary>
    public string? Type { get; set; }
    public string? Value { get; set; }
    public bool IsPrimary { get; set; }
}
