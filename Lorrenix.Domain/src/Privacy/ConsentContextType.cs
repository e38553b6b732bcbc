/*
 * String constants for consent contexts; each value equals its member name.
 */
namespace Lorrenix.Domain.Privacy;

public static class ConsentContextType
{
    public const string Appointment = "Appointment";
    public const string CustomerRegistration = "CustomerRegistration";
    public const string PatientFile = "PatientFile";
    public const string Manual = "Manual";
}
