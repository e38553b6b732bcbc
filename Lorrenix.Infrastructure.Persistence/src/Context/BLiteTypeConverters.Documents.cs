/*
 * Maps InvoiceId to a string for BLite storage and back.
 */
using BLite.Core.Metadata;
using Lorrenix.Domain.Invoices;

namespace Lorrenix.Infrastructure.Persistence.Context;

internal sealed class InvoiceIdConverter : ValueConverter<InvoiceId, string>
{
    public override string ConvertToProvider(InvoiceId model) => model.Value.ToString();
    /// <summary>
    /// Reading back relies on Parse accepting the text that Value.ToString() wrote.
    /// </summary>
    public override InvoiceId ConvertFromProvider(string provider) => InvoiceId.Parse(provider);
}
