/*
 * Converts AppointmentsModuleSettingsDocument to and from BSON for the collection named by
 * CollectionName. Serialize opens a document, lets SerializeFields write the id, label, default
 * duration and grouping mode, then closes it. Deserialize walks the elements by name until the
 * document's end, so field order doesn't matter, and builds a new instance from what it found.
 * Null strings are written as explicit BSON nulls and come back as null.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Strongly-typed mapper for AppointmentsModuleSettingsDocument.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_AppointmentsModuleSettingsDocumentMapper : StringMapperBase<AppointmentsModuleSettingsDocument>
{
    public override string CollectionName => "appointmentsmodulesettingsdocuments";

    public void SerializeFields(AppointmentsModuleSettingsDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", entity.Id);
        if (entity.AppointmentLabel != null)
            writer.WriteString("appointmentlabel", entity.AppointmentLabel);
        else
            writer.WriteNull("appointmentlabel");
        writer.WriteInt32("defaultdurationminutes", entity.DefaultDurationMinutes);
        if (entity.DefaultPlannerGroupingMode != null)
            writer.WriteString("defaultplannergroupingmode", entity.DefaultPlannerGroupingMode);
        else
            writer.WriteNull("defaultplannergroupingmode");
    }

    public override int Serialize(AppointmentsModuleSettingsDocument entity, BsonSpanWriter writer)
    {
        // The count given equals the four top-level fields SerializeFields writes.
        var sizeMarker = writer.BeginDocumentWithOffsets(4);
        SerializeFields(entity, ref writer);
        writer.EndDocument(sizeMarker);
        return writer.Position;
    }

    public AppointmentsModuleSettingsDocument Deserialize(ref BsonSpanReader reader)
    {
        string _id = default!;
        string? appointmentlabel = default;
        int defaultdurationminutes = default;
        string? defaultplannergroupingmode = default;
        var _bsonSize = reader.ReadDocumentSize();
        // The stored size counts its own four bytes, which ReadDocumentSize has already consumed.
        // An empty document of size 5 read at offset 0 leaves the reader at 4 and gives an end of
        // 5, just past the terminating zero byte.
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "_id": if (_bsonType == BsonType.Null) { _id = null!; break; } _id = reader.ReadString(); break;
                case "appointmentlabel": if (_bsonType == BsonType.Null) { appointmentlabel = null; break; } appointmentlabel = reader.ReadString(); break;
                // Unlike the string fields there is no null check here; the element's type is
                // handed to the coercing read.
                case "defaultdurationminutes": defaultdurationminutes = reader.ReadInt32Coerced(_bsonType); break;
                case "defaultplannergroupingmode": if (_bsonType == BsonType.Null) { defaultplannergroupingmode = null; break; } defaultplannergroupingmode = reader.ReadString(); break;
                default:
                    // Unknown elements are skipped by type so the reader stays aligned for the
                    // fields after them.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        // A field absent from the stored data keeps its local default, so strings come back null
        // rather than empty and the duration comes back 0. A repeated name keeps its last value.
        return new AppointmentsModuleSettingsDocument
        {
            Id = _id!,
            AppointmentLabel = appointmentlabel!,
            DefaultDurationMinutes = defaultdurationminutes,
            DefaultPlannerGroupingMode = defaultplannergroupingmode!
        };
    }

    public override AppointmentsModuleSettingsDocument Deserialize(BsonSpanReader reader) => Deserialize(ref reader);

    public override string? GetId(AppointmentsModuleSettingsDocument entity) => entity.Id;

    public override void SetId(AppointmentsModuleSettingsDocument entity, string id) => entity.Id = id;

    public static string CollectionNameStatic => "appointmentsmodulesettingsdocuments";

    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } =
        System.Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
}
