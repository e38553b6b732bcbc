/*
 * Converts BodyChartCustomViewDocument to and from BSON. Serialize frames a three-field document
 * (id, name, image file name) around SerializeFields, and Deserialize reads elements by name up to
 * the document's end and builds a new instance. A null name or file name is stored as an explicit
 * BSON null and read back as null.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Strongly-typed mapper for BodyChartCustomViewDocument.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_BodyChartCustomViewDocumentMapper : StringMapperBase<BodyChartCustomViewDocument>
{
    public override string CollectionName => "bodychartcustomviewdocuments";

    public void SerializeFields(BodyChartCustomViewDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", entity.Id);
        if (entity.Name != null)
            writer.WriteString("name", entity.Name);
        else
            writer.WriteNull("name");
        if (entity.ImageFileName != null)
            writer.WriteString("imagefilename", entity.ImageFileName);
        else
            writer.WriteNull("imagefilename");
    }

    public override int Serialize(BodyChartCustomViewDocument entity, BsonSpanWriter writer)
    {
        // Three matches the fields written by SerializeFields.
        var sizeMarker = writer.BeginDocumentWithOffsets(3);
        SerializeFields(entity, ref writer);
        writer.EndDocument(sizeMarker);
        return writer.Position;
    }

    public BodyChartCustomViewDocument Deserialize(ref BsonSpanReader reader)
    {
        string _id = default!;
        string? name = default;
        string? imagefilename = default;
        var _bsonSize = reader.ReadDocumentSize();
        // The stored length includes the four size bytes already read, so subtracting four gives
        // the offset one past the trailing zero byte.
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            // The terminating zero type also ends the loop, in case it is reached before _end.
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "_id": if (_bsonType == BsonType.Null) { _id = null!; break; } _id = reader.ReadString(); break;
                case "name": if (_bsonType == BsonType.Null) { name = null; break; } name = reader.ReadString(); break;
                case "imagefilename": if (_bsonType == BsonType.Null) { imagefilename = null; break; } imagefilename = reader.ReadString(); break;
                default:
                    // Elements with other names are skipped by type so the fields after them still
                    // read correctly.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        // Missing elements leave null in the string properties rather than the document's
        // empty-string initialisers, because every property is assigned here.
        return new BodyChartCustomViewDocument { Id = _id!, Name = name!, ImageFileName = imagefilename! };
    }

    public override BodyChartCustomViewDocument Deserialize(BsonSpanReader reader) => Deserialize(ref reader);

    public override string? GetId(BodyChartCustomViewDocument entity) => entity.Id;

    public override void SetId(BodyChartCustomViewDocument entity, string id) => entity.Id = id;

    public static string CollectionNameStatic => "bodychartcustomviewdocuments";

    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } =
        System.Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
}
