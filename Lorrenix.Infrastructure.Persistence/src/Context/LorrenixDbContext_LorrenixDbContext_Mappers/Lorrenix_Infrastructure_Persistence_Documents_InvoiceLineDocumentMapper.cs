/*
 * Maps one invoice line to and from a flat BLite BSON document. The line number is stored as
 * Int32, and quantity, unit price, VAT rate and the optional discount as Decimal128. Description,
 * unit of measure and VAT nature are stored as strings. SerializeFields and Serialize emit the
 * same eight elements in the same order, the latter inside its own document, so a change to one
 * needs the same change to the other. Deserialize collects elements into nullable locals keyed by
 * their lower-case names and only then builds the object, so the stored elements may arrive in any
 * order.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_InvoiceLineDocumentMapper
{
    /// <summary>
    /// No field of an invoice line is flagged as personal data.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.InvoiceLineDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        writer.WriteInt32("linenumber", entity.LineNumber);
        if (entity.Description != null) { writer.WriteString("description", entity.Description); }
        else { writer.WriteNull("description"); }
        writer.WriteDecimal128("quantity", entity.Quantity);
        if (entity.UnitOfMeasure != null) { writer.WriteString("unitofmeasure", entity.UnitOfMeasure); }
        else { writer.WriteNull("unitofmeasure"); }
        writer.WriteDecimal128("unitprice", entity.UnitPrice);
        writer.WriteDecimal128("vatrate", entity.VatRate);
        if (entity.VatNature != null) { writer.WriteString("vatnature", entity.VatNature); }
        else { writer.WriteNull("vatnature"); }
        // DiscountPercent is the only nullable number here. A missing discount is stored as an
        // explicit BSON null rather than a zero, so the two stay distinct on reading.
        if (entity.DiscountPercent.HasValue) { writer.WriteDecimal128("discountpercent", entity.DiscountPercent.Value); }
        else { writer.WriteNull("discountpercent"); }
    }

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.InvoiceLineDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteInt32("linenumber", entity.LineNumber);
        if (entity.Description != null) { writer.WriteString("description", entity.Description); }
        else { writer.WriteNull("description"); }
        writer.WriteDecimal128("quantity", entity.Quantity);
        if (entity.UnitOfMeasure != null) { writer.WriteString("unitofmeasure", entity.UnitOfMeasure); }
        else { writer.WriteNull("unitofmeasure"); }
        writer.WriteDecimal128("unitprice", entity.UnitPrice);
        writer.WriteDecimal128("vatrate", entity.VatRate);
        if (entity.VatNature != null) { writer.WriteString("vatnature", entity.VatNature); }
        else { writer.WriteNull("vatnature"); }
        if (entity.DiscountPercent.HasValue) { writer.WriteDecimal128("discountpercent", entity.DiscountPercent.Value); }
        else { writer.WriteNull("discountpercent"); }
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.InvoiceLineDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        int? _lineNumber = default;
        string? _description = null;
        decimal? _quantity = default;
        string? _unitOfMeasure = null;
        decimal? _unitPrice = default;
        decimal? _vatRate = default;
        string? _vatNature = null;
        decimal? _discountPercent = default;
        var size = reader.ReadDocumentSize();
        // end marks the first byte past this document, because the size prefix includes its own
        // four bytes.
        var end = reader.Position + size - 4;
        while (reader.Position < end)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var elemName = reader.ReadElementHeader();
            switch (elemName)
            {
                case "linenumber":
                    // Unlike the Decimal128 reads, this call receives the element's BSON type,
                    // leaving the reader to decide how to turn the stored value into an Int32.
                    _lineNumber = reader.ReadInt32Coerced(bsonType);
                    break;
                case "description":
                    _description = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "quantity":
                    // Quantity, unit price and VAT rate are read with no null check, since
                    // Serialize always writes them as numbers.
                    _quantity = reader.ReadDecimal128();
                    break;
                case "unitofmeasure":
                    _unitOfMeasure = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "unitprice":
                    _unitPrice = reader.ReadDecimal128();
                    break;
                case "vatrate":
                    _vatRate = reader.ReadDecimal128();
                    break;
                case "vatnature":
                    _vatNature = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "discountpercent":
                    // Checking for BSON null first keeps a stored "no discount" as null instead of
                    // reading a decimal from it.
                    _discountPercent = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadDecimal128();
                    break;
                default:
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.InvoiceLineDocument();
        result.LineNumber = _lineNumber ?? default!;
        result.Description = _description;
        result.Quantity = _quantity ?? default!;
        result.UnitOfMeasure = _unitOfMeasure;
        result.UnitPrice = _unitPrice ?? default!;
        result.VatRate = _vatRate ?? default!;
        result.VatNature = _vatNature;
        result.DiscountPercent = _discountPercent;
        return result;
    }

}
