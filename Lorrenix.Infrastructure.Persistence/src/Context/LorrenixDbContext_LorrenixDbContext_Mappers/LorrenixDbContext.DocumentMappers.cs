/*
 * Maps three persisted document types to and from BSON for their storage collections: clinical
 * profiles, clinical episodes and remote clients. Each mapper writes fields by fixed lowercase
 * keys and reads them back by matching those same keys, so a rename on one side must be made on
 * the other. SerializeFields writes only the fields and leaves opening and closing the enclosing
 * document to its caller; Serialize brackets the same writes in its own document. The profile
 * mapper stores its history list as an array of nested documents, handing each item to the
 * component update record mapper. The two mappers with typed ids route every id write, read and
 * index key through one converter field, so all three agree on the stored string form.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    /// <summary>
    /// Mapper for PatientClinicalProfileDocument -> patientclinicalprofiledocuments.
    /// AOT-safe direct serialization without reflection.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_PatientClinicalProfileDocumentMapper : global::BLite.Core.Collections.DocumentMapperBase<global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId, global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument>
    {
        /// <summary>
        /// One converter per mapper instance, shared by the _id write, the _id read and both index
        /// key methods. ConvertToProvider yields the string that is written and indexed, and
        /// ConvertFromProvider turns that string back into the id.
        /// </summary>
        private readonly global::Lorrenix.Infrastructure.Persistence.Context.PatientClinicalProfileIdConverter _idConverter = new global::Lorrenix.Infrastructure.Persistence.Context.PatientClinicalProfileIdConverter();

        /// <summary>
        /// Collection name for this document type.
        /// </summary>
        public override string CollectionName => "patientclinicalprofiledocuments";

        /// <summary>
        /// Serializes a document to BSON.
        /// </summary>
        public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
        {
            // No document header is written here, so a caller must open and close a document
            // around these fields, as this file does for each history item.
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            // A null string is written as an explicit BSON Null rather than left out, so the
            // "patientcustomerid" key is present in every document written; Deserialize maps that
            // Null back to null.
            if (entity.PatientCustomerId != null)
            {
                writer.WriteString("patientcustomerid", entity.PatientCustomerId);
            }
            else
            {
                writer.WriteNull("patientcustomerid");
            }
            // OwnerOperatorId, Profile, Status, OpenedAt and LastUpdatedAt are plain value types,
            // so they are written without a null check.
            writer.WriteGuid("owneroperatorid", entity.OwnerOperatorId);
            writer.WriteInt32("profile", entity.Profile);
            writer.WriteInt32("status", entity.Status);
            writer.WriteDateTime("openedat", entity.OpenedAt);
            // Nullable dates follow the same pattern as strings: the value when HasValue is true,
            // otherwise an explicit Null under the same key.
            if (entity.ClosedAt.HasValue)
            {
                writer.WriteDateTime("closedat", entity.ClosedAt.Value);
            }
            else
            {
                writer.WriteNull("closedat");
            }
            if (entity.ArchivedAt.HasValue)
            {
                writer.WriteDateTime("archivedat", entity.ArchivedAt.Value);
            }
            else
            {
                writer.WriteNull("archivedat");
            }
            writer.WriteDateTime("lastupdatedat", entity.LastUpdatedAt);
            if (entity.LastUpdatedBy.HasValue)
            {
                writer.WriteGuid("lastupdatedby", entity.LastUpdatedBy.Value);
            }
            else
            {
                writer.WriteNull("lastupdatedby");
            }
            if (entity.LastSnapshotJson != null)
            {
                writer.WriteString("lastsnapshotjson", entity.LastSnapshotJson);
            }
            else
            {
                writer.WriteNull("lastsnapshotjson");
            }
            if (entity.ComponentsJson != null)
            {
                writer.WriteString("componentsjson", entity.ComponentsJson);
            }
            else
            {
                writer.WriteNull("componentsjson");
            }
            // BeginArray returns the offset that EndArray needs to close the array, so the two
            // calls must stay paired around the loop.
            var history_arrayOffset = writer.BeginArray("history");
            var history_idx = 0;
            // An empty History list still produces an empty "history" array. Each item becomes one
            // nested document keyed by its index, so two records are written under the keys 0 and
            // 1.
            foreach (var item in entity.History)
            {
                // A fresh nested mapper is created for each item. Its SerializeFields writes only
                // the record's fields, which is why this loop opens and closes the item's document
                // itself.
                var history_itemSerializer = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ComponentUpdateRecordDocumentMapper();
                // The position returned here is what EndDocument uses to close the item, so each
                // item's Begin and End calls must not interleave with another item's.
                var history_itemSizePos = writer.BeginArrayDocument(history_idx);
                history_itemSerializer.SerializeFields(item, ref writer);
                writer.EndDocument(history_itemSizePos);
                history_idx++;
            }
            writer.EndArray(history_arrayOffset);
        }

        /// <summary>
        /// Serializes a document to BSON (alternative signature).
        /// </summary>
        public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument entity, global::BLite.Bson.BsonSpanWriter writer)
        {
            // Passes 13, the number of top-level fields written below, counting "history" as one.
            // The field writes that follow are the same sequence as in SerializeFields.
            var sizePos = writer.BeginDocumentWithOffsets(13);
            // The id goes through the same converter that Deserialize reverses, so the stored
            // "_id" is always a string.
            var _id_id = _idConverter.ConvertToProvider(entity.Id);
            writer.WriteString("_id", _id_id);
            if (entity.PatientCustomerId != null)
            {
                writer.WriteString("patientcustomerid", entity.PatientCustomerId);
            }
            else
            {
                writer.WriteNull("patientcustomerid");
            }

            writer.WriteGuid("owneroperatorid", entity.OwnerOperatorId);
            writer.WriteInt32("profile", entity.Profile);
            writer.WriteInt32("status", entity.Status);
            writer.WriteDateTime("openedat", entity.OpenedAt);
            if (entity.ClosedAt.HasValue)
            {
                writer.WriteDateTime("closedat", entity.ClosedAt.Value);
            }
            else
            {
                writer.WriteNull("closedat");
            }

            if (entity.ArchivedAt.HasValue)
            {
                writer.WriteDateTime("archivedat", entity.ArchivedAt.Value);
            }
            else
            {
                writer.WriteNull("archivedat");
            }

            writer.WriteDateTime("lastupdatedat", entity.LastUpdatedAt);
            if (entity.LastUpdatedBy.HasValue)
            {
                writer.WriteGuid("lastupdatedby", entity.LastUpdatedBy.Value);
            }
            else
            {
                writer.WriteNull("lastupdatedby");
            }

            if (entity.LastSnapshotJson != null)
            {
                writer.WriteString("lastsnapshotjson", entity.LastSnapshotJson);
            }
            else
            {
                writer.WriteNull("lastsnapshotjson");
            }

            if (entity.ComponentsJson != null)
            {
                writer.WriteString("componentsjson", entity.ComponentsJson);
            }
            else
            {
                writer.WriteNull("componentsjson");
            }

            // The history array is written exactly as in SerializeFields: one nested document per
            // record, keyed by a running index that starts at 0.
            var historyArrayOffset = writer.BeginArray("history");
            var historyIdx = 0;
            foreach (var item in entity.History)
            {
                var itemSerializer = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ComponentUpdateRecordDocumentMapper();
                var itemSizePos = writer.BeginArrayDocument(historyIdx);
                itemSerializer.SerializeFields(item, ref writer);
                writer.EndDocument(itemSizePos);
                historyIdx++;
            }
            writer.EndArray(historyArrayOffset);
            // Closes the top-level document opened with sizePos. This must come after the array is
            // closed, since the array lies inside it.
            writer.EndDocument(sizePos);
            // Returns the writer's position after the document is closed, which is the end offset
            // of what this call wrote.
            return writer.Position;
        }

        /// <summary>
        /// Deserializes a document from BSON.
        /// </summary>
        public global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
        {
            // Every local starts as null so that a field missing from the stored document can be
            // told apart from one that is present. The final object initializer turns the missing
            // value-type fields into their defaults.
            global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId? id = default;
            string? patientcustomerid = default;
            global::System.Guid? owneroperatorid = default;
            int? profile = default;
            int? status = default;
            global::System.DateTime? openedat = default;
            global::System.DateTime? closedat = default;
            global::System.DateTime? archivedat = default;
            global::System.DateTime? lastupdatedat = default;
            global::System.Guid? lastupdatedby = default;
            string? lastsnapshotjson = default;
            string? componentsjson = default;
            // History starts as an empty list, so a document without a "history" key still yields
            // an empty list rather than null.
            var history = new global::System.Collections.Generic.List<global::Lorrenix.Infrastructure.Persistence.Documents.ComponentUpdateRecordDocument>();
            // This reads the 4-byte length prefix. In BSON that prefix counts itself along with
            // the rest of the document.
            var _length = reader.ReadDocumentSize();
            // Because the prefix is already consumed, 4 is subtracted to find the end. For
            // example, a 20-byte document starting at offset 100 leaves the reader at 104, and
            // _end is 104 + 20 - 4 = 120.
            var _end = reader.Position + _length - 4;
            // Fields are matched by name inside the loop, so the order in which they are stored
            // does not matter.
            while (reader.Position < _end)
            {
                var bsonType = reader.ReadBsonType();
                // The 0x00 terminator, which is the last byte inside _end, ends the loop before
                // any element name is read.
                if (bsonType == global::BLite.Bson.BsonType.EndOfDocument)
                    break;
                // The element type byte is read first and the name second, so bsonType is already
                // known when each case decides how to read the value.
                var name = reader.ReadElementHeader();
                switch (name)
                {
                    case "_id":
                        // The string read here is turned back into the typed id by the inverse of
                        // the conversion that Serialize applied.
                        id = _idConverter.ConvertFromProvider(reader.ReadString());
                        break;
                    case "patientcustomerid":
                        // A stored Null is recognised from the type byte before any string read is
                        // attempted. Nothing further is consumed for it because a BSON Null
                        // carries no value bytes.
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            patientcustomerid = null;
                            break;
                        }
                        patientcustomerid = reader.ReadString();
                        break;
                    case "owneroperatorid":
                        // There is no Null branch here: the serializers write this field
                        // unconditionally as a Guid.
                        owneroperatorid = reader.ReadGuid();
                        break;
                    case "profile":
                        // The element's BSON type is passed in so that the read follows the type
                        // actually stored.
                        profile = reader.ReadInt32Coerced(bsonType);
                        break;
                    case "status":
                        status = reader.ReadInt32Coerced(bsonType);
                        break;
                    case "openedat":
                        openedat = reader.ReadDateTime();
                        break;
                    case "closedat":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            // For a nullable DateTime, default is null, so a stored Null leaves
                            // ClosedAt null in the result.
                            closedat = default;
                            break;
                        }
                        closedat = reader.ReadDateTime();
                        break;
                    case "archivedat":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            archivedat = default;
                            break;
                        }
                        archivedat = reader.ReadDateTime();
                        break;
                    case "lastupdatedat":
                        lastupdatedat = reader.ReadDateTime();
                        break;
                    case "lastupdatedby":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            lastupdatedby = default;
                            break;
                        }
                        lastupdatedby = reader.ReadGuid();
                        break;
                    case "lastsnapshotjson":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            lastsnapshotjson = null;
                            break;
                        }
                        lastsnapshotjson = reader.ReadString();
                        break;
                    case "componentsjson":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            componentsjson = null;
                            break;
                        }
                        componentsjson = reader.ReadString();
                        break;
                    // This case is braced so that its locals stay scoped to the array parsing.
                    case "history":
                    {
                        // A BSON array is laid out like a document, with the same length prefix,
                        // so its end is found with the same minus-4 arithmetic used for the outer
                        // document.
                        var arrayLength = reader.ReadDocumentSize();
                        var arrayEnd = reader.Position + arrayLength - 4;
                        while (reader.Position < arrayEnd)
                        {
                            var itemType = reader.ReadBsonType();
                            if (itemType == global::BLite.Bson.BsonType.EndOfDocument)
                                break;
                            // The index key is skipped without being checked. Items are appended
                            // in the order they are stored, not by the value of their key.
                            reader.SkipArrayKey();
                            var itemSerializer = new global::Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers.Lorrenix_Infrastructure_Persistence_Documents_ComponentUpdateRecordDocumentMapper();
                            // The nested mapper reads the item's own length prefix and, because
                            // the reader is passed by ref, leaves the shared reader positioned at
                            // the next array element.
                            var tempItem = itemSerializer.Deserialize(ref reader);
                            history.Add(tempItem);
                        }

                        break;
                    }
                    default:
                        // Names that match no case are skipped by their type, so extra fields in a
                        // stored document are ignored rather than failing the read.
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            // Missing value-type fields fall back to their defaults through ?? default: a missing
            // "openedat" becomes DateTime.MinValue, a missing "profile" becomes 0, and a missing
            // "owneroperatorid" becomes Guid.Empty. The string fields marked with ! stay null if
            // they were stored as Null or were absent.
            return new global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument
            {
                Id = id!,
                PatientCustomerId = patientcustomerid!,
                OwnerOperatorId = owneroperatorid ?? default,
                Profile = profile ?? default,
                Status = status ?? default,
                OpenedAt = openedat ?? default,
                ClosedAt = closedat,
                ArchivedAt = archivedat,
                LastUpdatedAt = lastupdatedat ?? default,
                LastUpdatedBy = lastupdatedby,
                LastSnapshotJson = lastsnapshotjson!,
                ComponentsJson = componentsjson!,
                History = history!
            };
        }

        /// <summary>
        /// Deserializes a document from BSON (alternative signature).
        /// </summary>
        public override global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument Deserialize(global::BLite.Bson.BsonSpanReader reader)
        {
            // Forwards to the ref overload, so both Deserialize signatures share one parsing path.
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Gets the ID from a document.
        /// </summary>
        public override global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId GetId(global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// Sets the ID on a document.
        /// </summary>
        public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.PatientClinicalProfileDocument entity, global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId id)
        {
            entity.Id = id;
        }

        /// <summary>
        /// Converts an ID to an IndexKey for B-Tree lookups.
        /// </summary>
        public override global::BLite.Core.Indexing.IndexKey ToIndexKey(global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId id)
        {
            // The key is built from the converter's string form, the same value stored as "_id".
            // FromIndexKey reads it back with As<string>, so both methods must keep using the
            // string representation.
            return global::BLite.Core.Indexing.IndexKey.Create(_idConverter.ConvertToProvider(id));
        }

        /// <summary>
        /// Converts an IndexKey back to the entity's ID type. Enables zero-allocation streaming aggregations.
        /// </summary>
        public override global::Lorrenix.Domain.PatientFiles.PatientClinicalProfileId FromIndexKey(global::BLite.Core.Indexing.IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());

        /// <summary>
        /// Static accessor for the collection name. Used by the source generator
        /// for metadata extraction without requiring an instance of the mapper.
        /// </summary>
        public static string CollectionNameStatic => "patientclinicalprofiledocuments";

        /// <summary>GDPR: fields marked with [DataMasking] — source: Lorrenix.Infrastructure.Persistence/Documents/PatientClinicalProfileDocument.cs</summary>
        public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new global::BLite.Core.GDPR.PersonalDataField[]
          {
              new global::BLite.Core.GDPR.PersonalDataField("OpenedAt", global::BLite.Core.GDPR.DataSensitivity.Personal, true, "openedat"),
              new global::BLite.Core.GDPR.PersonalDataField("LastUpdatedAt", global::BLite.Core.GDPR.DataSensitivity.Personal, true, "lastupdatedat"),
              new global::BLite.Core.GDPR.PersonalDataField("LastSnapshotJson", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "lastsnapshotjson"),
              new global::BLite.Core.GDPR.PersonalDataField("ComponentsJson", global::BLite.Core.GDPR.DataSensitivity.Sensitive, false, "componentsjson"),
          };

        /// <summary>
        /// Names the OpenedAt-style timestamp property for this type, here "LastUpdatedAt", which
        /// is also one of the entries in PersonalDataFields above.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = "LastUpdatedAt";
    }

    /// <summary>
    /// Mapper for ClinicalEpisodeDocument -> clinicalepisodedocuments.
    /// AOT-safe direct serialization without reflection.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_ClinicalEpisodeDocumentMapper : global::BLite.Core.Collections.DocumentMapperBase<global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId, global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument>
    {
        /// <summary>
        /// Plays the same role as the profile mapper's converter: the episode id's string form is
        /// used for the stored "_id" and for index keys alike.
        /// </summary>
        private readonly global::Lorrenix.Infrastructure.Persistence.Context.ClinicalEpisodeIdConverter _idConverter = new global::Lorrenix.Infrastructure.Persistence.Context.ClinicalEpisodeIdConverter();

        /// <summary>
        /// Collection name for this document type.
        /// </summary>
        public override string CollectionName => "clinicalepisodedocuments";

        /// <summary>
        /// Serializes a document to BSON.
        /// </summary>
        public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
        {
            // The fields are flat with no nested arrays, so SerializeFields and Serialize differ
            // only in the document bracket around them.
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            if (entity.PatientClinicalProfileId != null)
            {
                writer.WriteString("patientclinicalprofileid", entity.PatientClinicalProfileId);
            }
            else
            {
                writer.WriteNull("patientclinicalprofileid");
            }

            // Status and OpenedAt are non-nullable, so they are written unconditionally; the
            // remaining fields use the value-or-Null pattern.
            writer.WriteInt32("status", entity.Status);
            writer.WriteDateTime("openedat", entity.OpenedAt);
            if (entity.ClosedAt.HasValue)
            {
                writer.WriteDateTime("closedat", entity.ClosedAt.Value);
            }
            else
            {
                writer.WriteNull("closedat");
            }

            if (entity.OpenReason != null)
            {
                writer.WriteString("openreason", entity.OpenReason);
            }
            else
            {
                writer.WriteNull("openreason");
            }

            if (entity.CloseSummary != null)
            {
                writer.WriteString("closesummary", entity.CloseSummary);
            }
            else
            {
                writer.WriteNull("closesummary");
            }

            // OriginAppointmentId is a nullable Guid, so it is written as a Guid when set and as
            // Null otherwise.
            if (entity.OriginAppointmentId.HasValue)
            {
                writer.WriteGuid("originappointmentid", entity.OriginAppointmentId.Value);
            }
            else
            {
                writer.WriteNull("originappointmentid");
            }
        }

        /// <summary>
        /// Serializes a document to BSON (alternative signature).
        /// </summary>
        public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument entity, global::BLite.Bson.BsonSpanWriter writer)
        {
            // Passes 8, the number of top-level fields written below for an episode.
            var sizePos = writer.BeginDocumentWithOffsets(8);
            var _id_id = _idConverter.ConvertToProvider(entity.Id);
            writer.WriteString("_id", _id_id);
            if (entity.PatientClinicalProfileId != null)
            {
                writer.WriteString("patientclinicalprofileid", entity.PatientClinicalProfileId);
            }
            else
            {
                writer.WriteNull("patientclinicalprofileid");
            }

            writer.WriteInt32("status", entity.Status);
            writer.WriteDateTime("openedat", entity.OpenedAt);
            if (entity.ClosedAt.HasValue)
            {
                writer.WriteDateTime("closedat", entity.ClosedAt.Value);
            }
            else
            {
                writer.WriteNull("closedat");
            }

            if (entity.OpenReason != null)
            {
                writer.WriteString("openreason", entity.OpenReason);
            }
            else
            {
                writer.WriteNull("openreason");
            }

            if (entity.CloseSummary != null)
            {
                writer.WriteString("closesummary", entity.CloseSummary);
            }
            else
            {
                writer.WriteNull("closesummary");
            }

            if (entity.OriginAppointmentId.HasValue)
            {
                writer.WriteGuid("originappointmentid", entity.OriginAppointmentId.Value);
            }
            else
            {
                writer.WriteNull("originappointmentid");
            }

            // Closes the document opened with sizePos, after the last field has been written.
            writer.EndDocument(sizePos);
            // Returns the writer's position after the document is closed, the end offset of what
            // was written.
            return writer.Position;
        }

        /// <summary>
        /// Deserializes a document from BSON.
        /// </summary>
        public global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
        {
            // Nullable locals let a missing field be distinguished from a present one until the
            // final initializer applies its defaults.
            global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId? id = default;
            string? patientclinicalprofileid = default;
            int? status = default;
            global::System.DateTime? openedat = default;
            global::System.DateTime? closedat = default;
            string? openreason = default;
            string? closesummary = default;
            global::System.Guid? originappointmentid = default;
            var _length = reader.ReadDocumentSize();
            // Uses the same end arithmetic as the profile mapper: the reader sits 4 bytes past the
            // document start once the prefix is read.
            var _end = reader.Position + _length - 4;
            while (reader.Position < _end)
            {
                var bsonType = reader.ReadBsonType();
                if (bsonType == global::BLite.Bson.BsonType.EndOfDocument)
                    break;
                var name = reader.ReadElementHeader();
                switch (name)
                {
                    case "_id":
                        id = _idConverter.ConvertFromProvider(reader.ReadString());
                        break;
                    case "patientclinicalprofileid":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            patientclinicalprofileid = null;
                            break;
                        }
                        patientclinicalprofileid = reader.ReadString();
                        break;
                    case "status":
                        // Reads according to the stored BSON type, matching the profile mapper's
                        // handling of status.
                        status = reader.ReadInt32Coerced(bsonType);
                        break;
                    case "openedat":
                        openedat = reader.ReadDateTime();
                        break;
                    case "closedat":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            closedat = default;
                            break;
                        }
                        closedat = reader.ReadDateTime();
                        break;
                    case "openreason":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            openreason = null;
                            break;
                        }
                        openreason = reader.ReadString();
                        break;
                    case "closesummary":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            closesummary = null;
                            break;
                        }
                        closesummary = reader.ReadString();
                        break;
                    case "originappointmentid":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            originappointmentid = default;
                            break;
                        }
                        // Reached only for non-Null elements, so a stored Null leaves
                        // OriginAppointmentId null.
                        originappointmentid = reader.ReadGuid();
                        break;
                    default:
                        // Unknown keys are skipped, so documents carrying extra fields still load.
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            // A missing "status" becomes 0 and a missing "openedat" becomes DateTime.MinValue. A
            // missing "closedat" or "originappointmentid" stays null.
            return new global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument
            {
                Id = id!,
                PatientClinicalProfileId = patientclinicalprofileid!,
                Status = status ?? default,
                OpenedAt = openedat ?? default,
                ClosedAt = closedat,
                OpenReason = openreason!,
                CloseSummary = closesummary!,
                OriginAppointmentId = originappointmentid
            };
        }

        /// <summary>
        /// Deserializes a document from BSON (alternative signature).
        /// </summary>
        public override global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument Deserialize(global::BLite.Bson.BsonSpanReader reader)
        {
            // Delegates to the ref overload so both signatures parse the same way.
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Gets the ID from a document.
        /// </summary>
        public override global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId GetId(global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// Sets the ID on a document.
        /// </summary>
        public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.ClinicalEpisodeDocument entity, global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId id)
        {
            entity.Id = id;
        }

        /// <summary>
        /// Converts an ID to an IndexKey for B-Tree lookups.
        /// </summary>
        public override global::BLite.Core.Indexing.IndexKey ToIndexKey(global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId id)
        {
            // Index keys use the converter's string form, the same value written as "_id", and
            // FromIndexKey reverses it with As<string>.
            return global::BLite.Core.Indexing.IndexKey.Create(_idConverter.ConvertToProvider(id));
        }

        /// <summary>
        /// Converts an IndexKey back to the entity's ID type. Enables zero-allocation streaming aggregations.
        /// </summary>
        public override global::Lorrenix.Domain.PatientFiles.ClinicalEpisodeId FromIndexKey(global::BLite.Core.Indexing.IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());

        /// <summary>
        /// Static accessor for the collection name. Used by the source generator
        /// for metadata extraction without requiring an instance of the mapper.
        /// </summary>
        public static string CollectionNameStatic => "clinicalepisodedocuments";

        /// <summary>GDPR: fields marked with [DataMasking] — source: Lorrenix.Infrastructure.Persistence/Documents/ClinicalEpisodeDocument.cs</summary>
        public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new global::BLite.Core.GDPR.PersonalDataField[]
          {
              new global::BLite.Core.GDPR.PersonalDataField("OpenedAt", global::BLite.Core.GDPR.DataSensitivity.Personal, true, "openedat"),
              new global::BLite.Core.GDPR.PersonalDataField("OpenReason", global::BLite.Core.GDPR.DataSensitivity.Sensitive, false, "openreason"),
              new global::BLite.Core.GDPR.PersonalDataField("CloseSummary", global::BLite.Core.GDPR.DataSensitivity.Sensitive, false, "closesummary"),
          };

        /// <summary>
        /// OpenedAt is named as the timestamp field for this type; it is also listed in
        /// PersonalDataFields above.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = "OpenedAt";
    }

    /// <summary>
    /// Mapper for RemoteClientDocument -> remoteclientdocuments.
    /// AOT-safe direct serialization without reflection.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_RemoteClientDocumentMapper : global::BLite.Core.Collections.GuidMapperBase<global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument>
    {
        /// <summary>
        /// Collection name for this document type.
        /// </summary>
        public override string CollectionName => "remoteclientdocuments";

        /// <summary>
        /// Serializes a document to BSON.
        /// </summary>
        public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
        {
            // The id is a raw Guid, written directly with no converter, matching the Guid key type
            // of this mapper's base class.
            writer.WriteGuid("_id", entity.Id);
            if (entity.DeviceName != null)
            {
                writer.WriteString("devicename", entity.DeviceName);
            }
            else
            {
                writer.WriteNull("devicename");
            }

            // The hash and salt strings are stored exactly as given; this mapper does no hashing
            // of its own.
            if (entity.TokenHash != null)
            {
                writer.WriteString("tokenhash", entity.TokenHash);
            }
            else
            {
                writer.WriteNull("tokenhash");
            }

            if (entity.TokenSalt != null)
            {
                writer.WriteString("tokensalt", entity.TokenSalt);
            }
            else
            {
                writer.WriteNull("tokensalt");
            }

            // The times are stored as Int64 tick counts rather than as BSON dates.
            // RegisteredAtTicks is non-nullable and always written, while LastSeenAtTicks may be
            // Null.
            writer.WriteInt64("registeredatticks", entity.RegisteredAtTicks);
            if (entity.LastSeenAtTicks.HasValue)
            {
                writer.WriteInt64("lastseenatticks", entity.LastSeenAtTicks.Value);
            }
            else
            {
                writer.WriteNull("lastseenatticks");
            }

            // IsRevoked is a non-nullable bool and is always written.
            writer.WriteBoolean("isrevoked", entity.IsRevoked);
        }

        /// <summary>
        /// Serializes a document to BSON (alternative signature).
        /// </summary>
        public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument entity, global::BLite.Bson.BsonSpanWriter writer)
        {
            // Passes 7, the number of top-level fields written below for a remote client.
            var sizePos = writer.BeginDocumentWithOffsets(7);
            writer.WriteGuid("_id", entity.Id);
            if (entity.DeviceName != null)
            {
                writer.WriteString("devicename", entity.DeviceName);
            }
            else
            {
                writer.WriteNull("devicename");
            }

            if (entity.TokenHash != null)
            {
                writer.WriteString("tokenhash", entity.TokenHash);
            }
            else
            {
                writer.WriteNull("tokenhash");
            }

            if (entity.TokenSalt != null)
            {
                writer.WriteString("tokensalt", entity.TokenSalt);
            }
            else
            {
                writer.WriteNull("tokensalt");
            }

            writer.WriteInt64("registeredatticks", entity.RegisteredAtTicks);
            if (entity.LastSeenAtTicks.HasValue)
            {
                writer.WriteInt64("lastseenatticks", entity.LastSeenAtTicks.Value);
            }
            else
            {
                writer.WriteNull("lastseenatticks");
            }

            writer.WriteBoolean("isrevoked", entity.IsRevoked);
            // Closes the document opened with sizePos.
            writer.EndDocument(sizePos);
            // Returns the writer's position after the document is closed.
            return writer.Position;
        }

        /// <summary>
        /// Deserializes a document from BSON.
        /// </summary>
        public global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
        {
            // Nullable locals let the final initializer tell a missing field from a present one.
            global::System.Guid? id = default;
            string? devicename = default;
            string? tokenhash = default;
            string? tokensalt = default;
            long? registeredatticks = default;
            long? lastseenatticks = default;
            bool? isrevoked = default;
            var _length = reader.ReadDocumentSize();
            // The reader is 4 bytes past the document start once the length prefix has been read,
            // hence the subtraction.
            var _end = reader.Position + _length - 4;
            while (reader.Position < _end)
            {
                var bsonType = reader.ReadBsonType();
                if (bsonType == global::BLite.Bson.BsonType.EndOfDocument)
                    break;
                var name = reader.ReadElementHeader();
                switch (name)
                {
                    case "_id":
                        // The "_id" is read back as a raw Guid, the inverse of the direct
                        // WriteGuid in Serialize.
                        id = reader.ReadGuid();
                        break;
                    case "devicename":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            devicename = null;
                            break;
                        }
                        devicename = reader.ReadString();
                        break;
                    case "tokenhash":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            tokenhash = null;
                            break;
                        }
                        tokenhash = reader.ReadString();
                        break;
                    case "tokensalt":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            tokensalt = null;
                            break;
                        }
                        tokensalt = reader.ReadString();
                        break;
                    case "registeredatticks":
                        // Reads according to the stored BSON type rather than assuming Int64.
                        registeredatticks = reader.ReadInt64Coerced(bsonType);
                        break;
                    case "lastseenatticks":
                        if (bsonType == global::BLite.Bson.BsonType.Null)
                        {
                            lastseenatticks = default;
                            break;
                        }
                        // Reached only when the element is not Null, so a stored Null leaves
                        // LastSeenAtTicks null.
                        lastseenatticks = reader.ReadInt64Coerced(bsonType);
                        break;
                    case "isrevoked":
                        // IsRevoked is read without a Null check, matching the unconditional
                        // write.
                        isrevoked = reader.ReadBoolean();
                        break;
                    default:
                        // Unknown keys are skipped by their BSON type.
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            return new global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument
            {
                // A missing "_id" becomes Guid.Empty, a missing "registeredatticks" becomes 0, and
                // a missing "isrevoked" becomes false. The strings stay null when they are absent
                // or stored as Null.
                Id = id ?? default,
                DeviceName = devicename!,
                TokenHash = tokenhash!,
                TokenSalt = tokensalt!,
                RegisteredAtTicks = registeredatticks ?? default,
                LastSeenAtTicks = lastseenatticks,
                IsRevoked = isrevoked ?? default
            };
        }

        /// <summary>
        /// Deserializes a document from BSON (alternative signature).
        /// </summary>
        public override global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument Deserialize(global::BLite.Bson.BsonSpanReader reader)
        {
            // Forwards to the ref overload, which holds the only parsing logic.
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Gets the ID from a document.
        /// </summary>
        public override global::System.Guid GetId(global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// Sets the ID on a document.
        /// </summary>
        public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.RemoteClientDocument entity, global::System.Guid id)
        {
            entity.Id = id;
        }

        /// <summary>
        /// Static accessor for the collection name. Used by the source generator
        /// for metadata extraction without requiring an instance of the mapper.
        /// </summary>
        public static string CollectionNameStatic => "remoteclientdocuments";

        /// <summary>GDPR: fields marked with [DataMasking] — source: Lorrenix.Infrastructure.Persistence/Documents/RemoteClientDocument.cs</summary>
        public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();

        /// <summary>
        /// No property is named as a timestamp field for this type, and PersonalDataFields above is
        /// an empty array.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = null;
    }
}
