/*
 * Groups the optional billing identifiers for a customer; the only check is on the length of the
 * SDI code, and the text fields are normalized.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.Customers.ValueObjects;

public sealed class BillingInfo : ValueObject
{
    public FiscalCode? FiscalCode { get; }
    public VatNumber? VatNumber { get; }
    public string? SdiCode { get; }
    public string? PecAddress { get; }

    private BillingInfo(
        FiscalCode? fiscalCode,
        VatNumber? vatNumber,
        string? sdiCode,
        string? pecAddress)
    {
        FiscalCode = fiscalCode;
        VatNumber = vatNumber;
        SdiCode = sdiCode;
        PecAddress = pecAddress;
    }

    public static ErrorOr<BillingInfo> Create(
        FiscalCode? fiscalCode = null,
        VatNumber? vatNumber = null,
        string? sdiCode = null,
        string? pecAddress = null)
    {
        // A null SDI code is allowed; otherwise its trimmed length must be exactly 7, so " abc1234
        // " passes and is stored as "ABC1234".
        if (sdiCode is not null && sdiCode.Trim().Length != 7)
            return Error.Validation("BillingInfo.SdiCode", "Il codice SDI deve essere di 7 caratteri.");

        return new BillingInfo(
            fiscalCode,
            vatNumber,
            sdiCode?.Trim().ToUpperInvariant(),
            pecAddress?.Trim().ToLowerInvariant());
    }

    protected override IEnumerable<object> GetEqualityComponents()
    {
        yield return FiscalCode!;
        yield return VatNumber!;
        yield return SdiCode!;
        yield return PecAddress!;
    }
}
