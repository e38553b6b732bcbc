/*
 * Holds the last number issued for one year and document type. Company creates and replaces these,
 * and Increment advances the count and returns the new value.
 */
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Domain.Companies.ValueObjects;

/// <summary>
/// Valore monotono crescente per tipo documento + anno.
/// </summary>
public sealed class DocumentCounter
{
    public int Year { get; }
    public InvoiceType DocumentType { get; }
    public int LastNumber { get; private set; }

    public DocumentCounter(int year, InvoiceType documentType, int lastNumber = 0)
    {
        Year = year;
        DocumentType = documentType;
        LastNumber = lastNumber;
    }

    internal int Increment()
    {
        LastNumber++;
        return LastNumber;
    }
}
