/*
 * Converts OperatorsModuleSettingsDocument to and from BSON as a two-field document holding the id
 * and an optional inactivity timeout in seconds. SerializeFields writes the timeout as a 64-bit
 * integer when it has a value and as BSON null otherwise. Deserialize reads elements by name until
 * the document's end and builds a new instance.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Strongly-typed mapper for OperatorsModuleSettingsDocument. A missing timeout is written as null.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_OperatorsModuleSettingsDocumentMapper : StringMapperBase<OperatorsModuleSettingsDocument>
{
    public override string CollectionName => "operatorsmodulesettingsdocuments";

    public void SerializeFields(OperatorsModuleSettingsDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", entity.Id);
        // A timeout of 300 is stored as Int64 300; an unset timeout is stored as null rather than
        // left out.
        if (entity.InactivityTimeoutSeconds.HasValue)
            writer.WriteInt64("inactivitytimeoutseconds", entity.InactivityTimeoutSeconds.Value);
        else
            writer.WriteNull("inactivitytimeoutseconds");
    }

    public override int Serialize(OperatorsModuleSettingsDocument entity, BsonSpanWriter writer)
    {
        var sizeMarker = writer.BeginDocumentWithOffsets(2);
        SerializeFields(entity, ref writer);
        writer.EndDocument(sizeMarker);
        return writer.Position;
    }

    public OperatorsModuleSettingsDocument Deserialize(ref BsonSpanReader reader)
    {
        string _id = default!;
        long? inactivitytimeoutseconds = default;
        var _bsonSize = reader.ReadDocumentSize();
        // The size read covers its own four bytes, already consumed, so this is the offset just
        // past the document.
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "_id": if (_bsonType == BsonType.Null) { _id = null!; break; } _id = reader.ReadString(); break;
                // A null element and a missing element both give a null timeout; other types go
                // through the coercing read with the element's type.
                case "inactivitytimeoutseconds": if (_bsonType == BsonType.Null) { inactivitytimeoutseconds = null; break; } inactivitytimeoutseconds = reader.ReadInt64Coerced(_bsonType); break;
                default:
                    // Unrecognised elements are skipped by type to keep the reader aligned.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        return new OperatorsModuleSettingsDocument { Id = _id!, InactivityTimeoutSeconds = inactivitytimeoutseconds };
    }

    public override OperatorsModuleSettingsDocument Deserialize(BsonSpanReader reader) => Deserialize(ref reader);

    public override string? GetId(OperatorsModuleSettingsDocument entity) => entity.Id;

    public override void SetId(OperatorsModuleSettingsDocument entity, string id) => entity.Id = id;

    public static string CollectionNameStatic => "operatorsmodulesettingsdocuments";

    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } =
        System.Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
}
