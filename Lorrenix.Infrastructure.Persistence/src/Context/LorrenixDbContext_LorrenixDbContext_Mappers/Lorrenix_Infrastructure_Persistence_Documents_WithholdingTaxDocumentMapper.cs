/*
 * Maps a withholding-tax entry to and from a flat BLite BSON document holding a type string, the
 * taxable amount and rate as Decimal128, and a payment reason string. SerializeFields writes the
 * four elements into a document the caller opened, while Serialize wraps the same four in its own
 * document and returns the writer position. Deserialize reads them by lower-case name, in any
 * order, into a new object. The two strings may be null and are stored as BSON nulls, while the
 * two decimals are always written.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_WithholdingTaxDocumentMapper
{
    /// <summary>
    /// No field is registered as personal data, and no personal-data timestamp field is named.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.WithholdingTaxDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        if (entity.Type != null) { writer.WriteString("type", entity.Type); }
        else { writer.WriteNull("type"); }
        writer.WriteDecimal128("taxableamount", entity.TaxableAmount);
        writer.WriteDecimal128("rate", entity.Rate);
        if (entity.PaymentReason != null) { writer.WriteString("paymentreason", entity.PaymentReason); }
        else { writer.WriteNull("paymentreason"); }
    }

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.WithholdingTaxDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Type != null) { writer.WriteString("type", entity.Type); }
        else { writer.WriteNull("type"); }
        writer.WriteDecimal128("taxableamount", entity.TaxableAmount);
        writer.WriteDecimal128("rate", entity.Rate);
        if (entity.PaymentReason != null) { writer.WriteString("paymentreason", entity.PaymentReason); }
        else { writer.WriteNull("paymentreason"); }
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.WithholdingTaxDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string? _type = null;
        decimal? _taxableAmount = default;
        decimal? _rate = default;
        string? _paymentReason = null;
        var size = reader.ReadDocumentSize();
        // end marks the first byte after this document, because its size prefix counts its own
        // four bytes.
        var end = reader.Position + size - 4;
        while (reader.Position < end)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var elemName = reader.ReadElementHeader();
            switch (elemName)
            {
                case "type":
                    _type = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "taxableamount":
                    // The decimals are read with no null check, matching Serialize, which never
                    // writes them as null.
                    _taxableAmount = reader.ReadDecimal128();
                    break;
                case "rate":
                    _rate = reader.ReadDecimal128();
                    break;
                case "paymentreason":
                    _paymentReason = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                default:
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.WithholdingTaxDocument();
        result.Type = _type;
        // A missing decimal falls back to zero. For example, a stored document holding only "type"
        // gives TaxableAmount 0 and Rate 0, with PaymentReason null.
        result.TaxableAmount = _taxableAmount ?? default!;
        result.Rate = _rate ?? default!;
        result.PaymentReason = _paymentReason;
        return result;
    }

}
