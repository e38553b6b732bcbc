/*
 * Converts an invoice identifier to and from BLite BSON, storing its single Ulid inside a nested
 * sub-document under the key "value". Serialize opens its own document around that sub-document
 * and returns the writer position, while SerializeFields writes only the "value" element into a
 * document the caller has already opened. Both hand the Ulid's contents to System_UlidMapper.
 * Deserialize walks the elements until the declared size is used up, passes "value" back to
 * System_UlidMapper and rebuilds the identifier through its constructor.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    public class Lorrenix_Domain_Invoices_InvoiceIdMapper
    {
        [global::System.Runtime.CompilerServices.UnsafeAccessor(global::System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
        private static extern void __UnsafeSetter_Value(global::Lorrenix.Domain.Invoices.InvoiceId obj, global::System.Ulid value);

        /// <summary>
        /// Nothing in this type is listed as personal data, and no field supplies a personal-data
        /// timestamp.
        /// </summary>
        public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();

        public static string? PersonalDataTimestampField { get; } = null;
        public void SerializeFields(global::Lorrenix.Domain.Invoices.InvoiceId entity, ref global::BLite.Bson.BsonSpanWriter writer)
        {
            var __nestedPos_value = entity.Value;
            // BeginDocument returns the value that EndDocument takes to close this sub-document,
            // so each begin must be matched before the enclosing document is closed.
            var __nestedStart_value = writer.BeginDocument("value");
            var __nestedSer_value = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.System_UlidMapper();
            __nestedSer_value.SerializeFields(entity.Value, ref writer);
            writer.EndDocument(__nestedStart_value);
        }

        public int Serialize(global::Lorrenix.Domain.Invoices.InvoiceId entity, global::BLite.Bson.BsonSpanWriter writer)
        {
            var sizePos = writer.BeginDocument();
            var __nestedPos_value = entity.Value;
            var __nestedStart_value = writer.BeginDocument("value");
            var __nestedSer_value = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.System_UlidMapper();
            __nestedSer_value.SerializeFields(entity.Value, ref writer);
            writer.EndDocument(__nestedStart_value);
            writer.EndDocument(sizePos);
            return writer.Position;
        }

        public global::Lorrenix.Domain.Invoices.InvoiceId Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
        {
            global::System.Ulid? _value = default;
            var size = reader.ReadDocumentSize();
            // The BSON length prefix counts its own four bytes. For a 30-byte document whose
            // prefix ends at position 4, end is 4 + 30 - 4 = 30, just past the document's last
            // byte.
            var end = reader.Position + size - 4;
            while (reader.Position < end)
            {
                var bsonType = reader.ReadBsonType();
                if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
                var elemName = reader.ReadElementHeader();
                switch (elemName)
                {
                    case "value":
                        // A stored BSON null is not passed to the nested mapper; it leaves
                        // default(Ulid) as the value.
                        if (bsonType == global::BLite.Bson.BsonType.Null) { _value = default!; }
                        else
                        {
                            var __nested_value = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.System_UlidMapper();
                            _value = __nested_value.Deserialize(ref reader);
                        }

                        break;
                    default:
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            // If no "value" element was read, _value is still null and the identifier is built
            // from default(Ulid). If the element appears twice, the last one read wins.
            var result = new global::Lorrenix.Domain.Invoices.InvoiceId(_value ?? default!);
            return result;
        }

    }

}
