/*
 * Maps a contact record of type, value and primary flag to and from a flat BLite BSON document
 * with the lower-case keys "type", "value" and "isprimary". SerializeFields writes the three
 * elements into a document the caller has opened. Serialize wraps the same elements in a document
 * of its own and returns the writer position. Deserialize reads them back in any order before
 * filling a new object through its setters. Null strings are written as BSON nulls, so all three
 * keys are present in every stored document.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_ContactDocumentMapper
{
    /// <summary>
    /// Marks the Value property, stored under "value", as personal data for BLite's GDPR handling;
    /// Type and IsPrimary are not listed.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = [new global::BLite.Core.GDPR.PersonalDataField("Value", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "value")];

    public static string? PersonalDataTimestampField { get; } = null;
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.ContactDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        if (entity.Type != null) { writer.WriteString("type", entity.Type); }
        else { writer.WriteNull("type"); }
        if (entity.Value != null) { writer.WriteString("value", entity.Value); }
        else { writer.WriteNull("value"); }
        writer.WriteBoolean("isprimary", entity.IsPrimary);
    }

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.ContactDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Type != null) { writer.WriteString("type", entity.Type); }
        else { writer.WriteNull("type"); }
        if (entity.Value != null) { writer.WriteString("value", entity.Value); }
        else { writer.WriteNull("value"); }
        writer.WriteBoolean("isprimary", entity.IsPrimary);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.ContactDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string? _type = null;
        string? _value = null;
        bool? __isPrimary = default;
        var size = reader.ReadDocumentSize();
        var end = reader.Position + size - 4;
        while (reader.Position < end)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var elemName = reader.ReadElementHeader();
            switch (elemName)
            {
                case "type":
                    // The BSON type is checked for null before reading, so a stored null becomes a
                    // null string instead of being read as text.
                    _type = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "value":
                    _value = bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString();
                    break;
                case "isprimary":
                    __isPrimary = reader.ReadBoolean();
                    break;
                default:
                    // Keys that do not match exactly, including ones that differ only in case, are
                    // skipped so the loop stays aligned on the next element.
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.ContactDocument();
        result.Type = _type;
        result.Value = _value;
        // When "isprimary" is absent, the flag falls back to false.
        result.IsPrimary = __isPrimary ?? default!;
        return result;
    }

}
