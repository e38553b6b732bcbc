/*
 * Maps a payment entry to and from a flat BLite BSON document. Method, IBAN, bank name, payment
 * details and cash register are stored as strings, the due and paid dates as DateOnly values, and
 * the amount as Decimal128. SerializeFields writes the eight elements into a document opened by
 * the caller, while Serialize writes the same elements inside a document it opens and closes and
 * returns the writer position. Deserialize reads them back by lower-case name into nullable locals
 * before filling a new object. Only Amount is required; the other seven may be null and are then
 * stored as BSON nulls.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_PaymentInfoDocumentMapper
{
    /// <summary>
    /// No payment field is registered as personal data, and no personal-data timestamp field is
    /// named.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.PaymentInfoDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        if (entity.Method != null) { writer.WriteString("method", entity.Method); }
        else { writer.WriteNull("method"); }
        // The two dates are nullable; HasValue decides between writing the DateOnly and writing a
        // BSON null under the same key.
        if (entity.DueDate.HasValue) { writer.WriteDateOnly("duedate", entity.DueDate.Value); }
        else { writer.WriteNull("duedate"); }
        // Amount is written unconditionally, so every stored payment has a numeric "amount"
        // element.
        writer.WriteDecimal128("amount", entity.Amount);
        if (entity.Iban != null) { writer.WriteString("iban", entity.Iban); }
        else { writer.WriteNull("iban"); }
        if (entity.BankName != null) { writer.WriteString("bankname", entity.BankName); }
        else { writer.WriteNull("bankname"); }
        if (entity.PaidDate.HasValue) { writer.WriteDateOnly("paiddate", entity.PaidDate.Value); }
        else { writer.WriteNull("paiddate"); }
        if (entity.PaymentDetails != null) { writer.WriteString("paymentdetails", entity.PaymentDetails); }
        else { writer.WriteNull("paymentdetails"); }
        if (entity.CashRegister != null) { writer.WriteString("cashregister", entity.CashRegister); }
        else { writer.WriteNull("cashregister"); }
    }

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.PaymentInfoDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Method != null) { writer.WriteString("method", entity.Method); }
        else { writer.WriteNull("method"); }
        if (entity.DueDate.HasValue) { writer.WriteDateOnly("duedate", entity.DueDate.Value); }
        else { writer.WriteNull("duedate"); }
        writer.WriteDecimal128("amount", entity.Amount);
        if (entity.Iban != null) { writer.WriteString("iban", entity.Iban); }
        else { writer.WriteNull("iban"); }
        if (entity.BankName != null) { writer.WriteString("bankname", entity.BankName); }
        else { writer.WriteNull("bankname"); }
        if (entity.PaidDate.HasValue) { writer.WriteDateOnly("paiddate", entity.PaidDate.Value); }
        else { writer.WriteNull("paiddate"); }
        if (entity.PaymentDetails != null) { writer.WriteString("paymentdetails", entity.PaymentDetails); }
        else { writer.WriteNull("paymentdetails"); }
        if (entity.CashRegister != null) { writer.WriteString("cashregister", entity.CashRegister); }
        else { writer.WriteNull("cashregister"); }
        writer.EndDocument(sizePos);
        // The result is the writer position after the closing EndDocument.
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.PaymentInfoDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string? _method = null;
        global::System.DateOnly? _dueDate = default;
        decimal? _amount = default;
        string? _iban = null;
        string? _bankName = null;
        global::System.DateOnly? _paidDate = default;
        string? _paymentDetails = null;
        string? _cashRegister = null;
        var size = reader.ReadDocumentSize();
        // end is the offset just past this document, as the size prefix includes its own four
        // bytes.
        var end = reader.Position + size - 4;
        while (reader.Position < end)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var elemName = reader.ReadElementHeader();
            switch (elemName)
            {
                case "method":
                    _method = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "duedate":
                    // Dates are checked for BSON null before ReadDateOnly, so an unset due date
                    // comes back as null instead of a date.
                    _dueDate = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadDateOnly();
                    break;
                case "amount":
                    // Amount is read without a null check because Serialize always stores it as a
                    // number.
                    _amount = reader.ReadDecimal128();
                    break;
                case "iban":
                    _iban = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "bankname":
                    _bankName = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "paiddate":
                    _paidDate = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadDateOnly();
                    break;
                case "paymentdetails":
                    _paymentDetails = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "cashregister":
                    _cashRegister = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                default:
                    // Unknown element names are skipped according to their BSON type, keeping the
                    // reader positioned on the next element.
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.PaymentInfoDocument();
        result.Method = _method;
        result.DueDate = _dueDate;
        // A document lacking "amount" yields an Amount of 0, whereas a missing date or string
        // stays null.
        result.Amount = _amount ?? default!;
        result.Iban = _iban;
        result.BankName = _bankName;
        result.PaidDate = _paidDate;
        result.PaymentDetails = _paymentDetails;
        result.CashRegister = _cashRegister;
        return result;
    }

}
