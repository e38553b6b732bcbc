/*
 * Two transmission formats: FPA12 is zero and FPR12 is one.
 */
namespace Lorrenix.Domain.Invoices.ValueObjects;

public enum TransmissionFormat
{
    FPA12,
    FPR12
}
