/*
 * Converts three identifier types to and from strings for storage. Each converter writes the
 * identifier's Value through ToString and reads it back through that type's own Parse, so a stored
 * string must be in a form that Parse accepts.
 */
using BLite.Core.Metadata;
using Lorrenix.Domain.Catalog;
using Lorrenix.Domain.Companies;
using Lorrenix.Domain.PurchaseInvoices;
using Lorrenix.Domain.Privacy.TreatmentRecords;

namespace Lorrenix.Infrastructure.Persistence.Context;

internal sealed class ProductIdConverter : ValueConverter<ProductId, string>
{
    /// <summary>
    /// The round trip holds only while Parse accepts exactly what Value.ToString produces; any
    /// other text fails in ConvertFromProvider.
    /// </summary>
    public override string ConvertToProvider(ProductId model) => model.Value.ToString();
    public override ProductId ConvertFromProvider(string provider) => ProductId.Parse(provider);
}

internal sealed class PurchaseInvoiceIdConverter : ValueConverter<PurchaseInvoiceId, string>
{
    public override string ConvertToProvider(PurchaseInvoiceId model) => model.Value.ToString();
    public override PurchaseInvoiceId ConvertFromProvider(string provider) => PurchaseInvoiceId.Parse(provider);
}

internal sealed class TreatmentRecordIdConverter : ValueConverter<TreatmentRecordId, string>
{
    public override string ConvertToProvider(TreatmentRecordId model) => model.Value.ToString();
    public override TreatmentRecordId ConvertFromProvider(string provider) => TreatmentRecordId.Parse(provider);
}
