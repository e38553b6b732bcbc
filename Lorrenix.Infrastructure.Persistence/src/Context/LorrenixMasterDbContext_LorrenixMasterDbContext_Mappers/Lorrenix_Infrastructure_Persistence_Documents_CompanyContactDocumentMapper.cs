/*
 * Maps CompanyContactDocument's three nullable strings, "type", "value" and "label", between the
 * object and BSON. The write path is the same in Serialize and SerializeFields: a null becomes a
 * BSON null element, so all three keys are always present. Reading fills locals from whatever
 * elements appear, in any order, and then copies them onto a new object.
 */
using System;
using System.Collections.Generic;
using BLite.Bson;
using BLite.Core.Metadata;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;

public class Lorrenix_Infrastructure_Persistence_Documents_CompanyContactDocumentMapper
{
    /// <summary>
    /// The mapper declares no personal-data fields and, below, no personal-data timestamp field.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;

    /// <summary>
    /// For use inside a document the caller frames. Writing these elements twice into one document
    /// would produce duplicate keys.
    /// </summary>
    public void SerializeFields(CompanyContactDocument entity, ref BsonSpanWriter writer)
    {
        if (entity.Type is not null) writer.WriteString("type", entity.Type);
        else writer.WriteNull("type");

        if (entity.Value is not null) writer.WriteString("value", entity.Value);
        else writer.WriteNull("value");

        if (entity.Label is not null) writer.WriteString("label", entity.Label);
        else writer.WriteNull("label");
    }

    public int Serialize(CompanyContactDocument entity, BsonSpanWriter writer)
    {
        // Paired with EndDocument below. Any field written between the two calls lands inside this
        // document.
        var sizePos = writer.BeginDocument();

        if (entity.Type is not null) writer.WriteString("type", entity.Type);
        else writer.WriteNull("type");

        if (entity.Value is not null) writer.WriteString("value", entity.Value);
        else writer.WriteNull("value");

        if (entity.Label is not null) writer.WriteString("label", entity.Label);
        else writer.WriteNull("label");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public CompanyContactDocument Deserialize(ref BsonSpanReader reader)
    {
        string? _type = null;
        string? _value = null;
        string? _label = null;
        var _bsonSize = reader.ReadDocumentSize();
        // The end offset leaves out the four size bytes already consumed, so the loop stops at the
        // document boundary even if the terminator is never seen.
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "type":
                    // An explicit null and an absent key both end as null, so the two cases look
                    // the same once read back.
                    if (_bsonType == BsonType.Null) { _type = null; break; }
                    _type = reader.ReadString();
                    break;
                case "value":
                    if (_bsonType == BsonType.Null) { _value = null; break; }
                    _value = reader.ReadString();
                    break;
                case "label":
                    if (_bsonType == BsonType.Null) { _label = null; break; }
                    _label = reader.ReadString();
                    break;
                default:
                    // Skipping any element not listed keeps documents that have extra keys
                    // readable.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        var result = new CompanyContactDocument
        {
        };

        // If "label" appears twice, the later element wins, because each read overwrites the
        // local.
        result.Type = _type is null ? null : _type;
        result.Value = _value is null ? null : _value;
        result.Label = _label;
        return result;
    }
}
