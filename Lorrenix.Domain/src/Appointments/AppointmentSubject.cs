/*
 * Immutable description of whom an appointment is for, built only through Create, which requires a
 * non-blank display name. Its four fields are yielded as the equality components for the
 * ValueObject base.
 */
namespace Lorrenix.Domain.Appointments;

using ErrorOr;
using Lorrenix.Domain.Primitives;

public sealed class AppointmentSubject : ValueObject
{
    private AppointmentSubject(string displayName, string? phone, string? email, string? linkedCustomerId)
    {
        DisplayName = displayName;
        Phone = phone;
        Email = email;
        LinkedCustomerId = linkedCustomerId;
    }

    public string DisplayName { get; }
    public string? Phone { get; }
    public string? Email { get; }
    public string? LinkedCustomerId { get; }

    public static ErrorOr<AppointmentSubject> Create(string displayName, string? phone = null, string? email = null, string? linkedCustomerId = null)
    {
        if (string.IsNullOrWhiteSpace(displayName))
            return Error.Validation("AppointmentSubject.DisplayName", "Il nome del soggetto è obbligatorio.");

        // Name, phone and email are trimmed, but linkedCustomerId is stored as given. A phone of "
        // " becomes an empty string rather than null.
        return new AppointmentSubject(displayName.Trim(), phone?.Trim(), email?.Trim(), linkedCustomerId);
    }

    protected override IEnumerable<object?> GetEqualityComponents()
    {
        // The order of these components is fixed, and all four count, so subjects differing only
        // in email are unequal.
        yield return DisplayName;
        yield return Phone;
        yield return Email;
        yield return LinkedCustomerId;
    }
}
