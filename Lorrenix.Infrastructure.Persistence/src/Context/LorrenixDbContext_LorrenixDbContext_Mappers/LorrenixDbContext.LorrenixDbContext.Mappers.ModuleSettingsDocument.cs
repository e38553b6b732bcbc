/*
 * Converts ModuleSettingsDocument to and from BSON, storing the enabled module names as a BSON
 * array under "enabledmodules". SerializeFields writes the id and then the array, which Serialize
 * frames as a two-field document. Deserialize reads elements by name until the document's end,
 * collecting array items into a fresh list that it places on the new instance.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Strongly-typed mapper for ModuleSettingsDocument. The enabled modules are an array of names.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ModuleSettingsDocumentMapper : StringMapperBase<ModuleSettingsDocument>
{
    public override string CollectionName => "modulesettingsdocuments";

    public void SerializeFields(ModuleSettingsDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", entity.Id);
        var arr = writer.BeginArray("enabledmodules");
        var i = 0;
        foreach (var name in entity.EnabledModules)
        {
            // BSON arrays are documents keyed by index, so the names get keys "0", "1", "2" and so
            // on in enumeration order.
            writer.WriteString(i.ToString(), name);
            i++;
        }
        writer.EndArray(arr);
    }

    public override int Serialize(ModuleSettingsDocument entity, BsonSpanWriter writer)
    {
        // Two: the id and the array, which counts as one field.
        var sizeMarker = writer.BeginDocumentWithOffsets(2);
        SerializeFields(entity, ref writer);
        writer.EndDocument(sizeMarker);
        return writer.Position;
    }

    public ModuleSettingsDocument Deserialize(ref BsonSpanReader reader)
    {
        string _id = default!;
        // Starts empty, so a missing or null array gives an empty list, never null.
        var enabledmodules = new List<string>();
        var _bsonSize = reader.ReadDocumentSize();
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "_id": if (_bsonType == BsonType.Null) { _id = null!; break; } _id = reader.ReadString(); break;
                case "enabledmodules":
                {
                    if (_bsonType == BsonType.Null) break;
                    var _arrSize = reader.ReadDocumentSize();
                    // The array has its own size prefix; as with the outer document, subtracting
                    // the four bytes already read gives its end.
                    var _arrEnd = reader.Position + _arrSize - 4;
                    while (reader.Position < _arrEnd)
                    {
                        var _itemType = reader.ReadBsonType();
                        if (_itemType == BsonType.EndOfDocument) break;
                        // Index keys are discarded; list order follows the stored element order.
                        reader.SkipArrayKey();
                        // Null items are dropped, so a stored ["a", null, "b"] reads back as ["a",
                        // "b"].
                        if (_itemType == BsonType.Null) continue;
                        enabledmodules.Add(reader.ReadString());
                    }
                    break;
                }
                default:
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        return new ModuleSettingsDocument { Id = _id!, EnabledModules = enabledmodules };
    }

    public override ModuleSettingsDocument Deserialize(BsonSpanReader reader) => Deserialize(ref reader);

    public override string? GetId(ModuleSettingsDocument entity) => entity.Id;

    public override void SetId(ModuleSettingsDocument entity, string id) => entity.Id = id;

    public static string CollectionNameStatic => "modulesettingsdocuments";

    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } =
        System.Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
}
