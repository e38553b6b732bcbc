/*
 * Holds birth date, place, Belfiore code and gender, validated once in Create. It does not derive
 * from ValueObject and defines no Equals of its own, so instances compare by reference.
 */
using ErrorOr;

namespace Lorrenix.Domain.Customers.ValueObjects;

public sealed class BirthInfo
{
    public DateOnly DateOfBirth { get; }
    public string PlaceOfBirth { get; }
    public string BelfioreCode { get; }
    public Gender Gender { get; }

    private BirthInfo(DateOnly dateOfBirth, string placeOfBirth, string belfioreCode, Gender gender)
    {
        DateOfBirth = dateOfBirth;
        PlaceOfBirth = placeOfBirth;
        BelfioreCode = belfioreCode;
        Gender = gender;
    }

    public static ErrorOr<BirthInfo> Create(
        DateOnly dateOfBirth,
        string placeOfBirth,
        string belfioreCode,
        Gender gender)
    {
        if (string.IsNullOrWhiteSpace(placeOfBirth))
            return Error.Validation("BirthInfo.PlaceOfBirth", "Il comune di nascita è obbligatorio.");

        // A null code becomes empty and then fails the length check; " h501 " normalizes to
        // "H501", which is one letter plus three digits and passes.
        var normalized = belfioreCode?.Trim().ToUpperInvariant() ?? string.Empty;
        if (normalized.Length != 4 || !char.IsLetter(normalized[0]) || !normalized[1..].All(char.IsDigit))
            return Error.Validation("BirthInfo.BelfioreCode", "Il codice Belfiore deve essere nel formato lettera + 3 cifre (es. H501).");

        // The date is compared with today's local date, so a birth date of today is accepted.
        if (dateOfBirth > DateOnly.FromDateTime(DateTime.Today))
            return Error.Validation("BirthInfo.DateOfBirth", "La data di nascita non può essere nel futuro.");

        return new BirthInfo(dateOfBirth, placeOfBirth.Trim(), normalized, gender);
    }
}
