/*
 * Converts appointment records and appointment resource records to and from BSON for the BLite
 * storage layer, one mapper class per record type. Serialize frames a whole top-level document.
 * SerializeFields writes the same fields with no frame, so a parent can nest them, and the ref
 * Deserialize walks elements by key until the document's end. Lists of history entries and
 * availability slots go to separate item mappers. The parent writes each item's document frame
 * around the item mapper's SerializeFields, and reads each item through that mapper's ref
 * Deserialize on the shared reader. The keys written and the case labels read have to match
 * exactly, because unmatched keys are skipped and absent keys fall back to defaults.
 */
using System;
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using BLite.Core.Metadata;
using BLite.Core.Storage;
using System.Collections.Generic;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    /// <summary>
    /// Maps AppointmentDocument to the "appointmentdocuments" collection. The overrides are the
    /// GuidMapperBase entry points. SerializeFields and the ref Deserialize are public, so a parent
    /// mapper can use them the way this class uses the history entry mapper.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_AppointmentDocumentMapper : GuidMapperBase<Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument>
    {
        public override string CollectionName => "appointmentdocuments";

        /// <summary>
        /// Writes the 18 fields in a fixed order with no length prefix or terminator, so the caller
        /// must open a document first (as this class does with BeginArrayDocument for history
        /// items) and close it with EndDocument afterwards. The body repeats the field section of
        /// Serialize line for line, so a field change has to be made in both places to keep nested
        /// and top-level output alike.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument entity, ref BsonSpanWriter writer)
        {
            writer.WriteGuid("_id", entity.Id);
            // Null reference fields are written as an explicit BSON null under their key rather
            // than left out, so every document carries all 18 keys; Deserialize turns a null
            // element back into default.
            if (entity.SubjectDisplayName != null) writer.WriteString("subjectdisplayname", entity.SubjectDisplayName); else writer.WriteNull("subjectdisplayname");
            if (entity.SubjectPhone != null) writer.WriteString("subjectphone", entity.SubjectPhone); else writer.WriteNull("subjectphone");
            if (entity.SubjectEmail != null) writer.WriteString("subjectemail", entity.SubjectEmail); else writer.WriteNull("subjectemail");
            if (entity.SubjectLinkedCustomerId != null) writer.WriteString("subjectlinkedcustomerid", entity.SubjectLinkedCustomerId); else writer.WriteNull("subjectlinkedcustomerid");
            if (entity.BillingCustomerId.HasValue) writer.WriteGuid("billingcustomerid", entity.BillingCustomerId.Value); else writer.WriteNull("billingcustomerid");
            // Start and end are written as plain Int64 values, and the reader takes them back
            // through a coercing read that is given the stored element type.
            writer.WriteInt64("startticks", entity.StartTicks);
            writer.WriteInt64("endticks", entity.EndTicks);
            if (entity.Notes != null) writer.WriteString("notes", entity.Notes); else writer.WriteNull("notes");
            if (entity.ProductId.HasValue) writer.WriteGuid("productid", entity.ProductId.Value); else writer.WriteNull("productid");
            {
                // ResourceIds is enumerated with no null check, so it must be non-null; an empty
                // list still produces an empty "resourceids" array, not a null. Each Guid goes
                // under its index i as key, and BSON array keys run 0, 1, 2 in order.
                var arrSize = writer.BeginArray("resourceids");
                int i = 0;
                foreach (var item in entity.ResourceIds)
                {
                    writer.WriteArrayGuid(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            if (entity.Outcome != null) writer.WriteString("outcome", entity.Outcome); else writer.WriteNull("outcome");
            if (entity.RescheduledToAppointmentId.HasValue) writer.WriteGuid("rescheduledtoappointmentid", entity.RescheduledToAppointmentId.Value); else writer.WriteNull("rescheduledtoappointmentid");
            if (entity.RescheduledFromAppointmentId.HasValue) writer.WriteGuid("rescheduledfromappointmentid", entity.RescheduledFromAppointmentId.Value); else writer.WriteNull("rescheduledfromappointmentid");
            writer.WriteBoolean("consentcollected", entity.ConsentCollected);
            writer.WriteBoolean("isregularized", entity.IsRegularized);
            {
                // History entries become embedded documents. BeginArrayDocument(i) opens each one
                // under key i, the entry mapper writes only its fields, and EndDocument closes it
                // with the value BeginArrayDocument returned. A new entry mapper is created for
                // every item.
                var arrSize = writer.BeginArray("history");
                int i = 0;
                foreach (var item in entity.History)
                {
                    var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_AppointmentHistoryEntryDocumentMapper();
                    var itemDocStart = writer.BeginArrayDocument(i);
                    itemMapper.SerializeFields(item, ref writer);
                    writer.EndDocument(itemDocStart);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            // Embedding is the only collection with a null branch: null becomes a BSON null, while
            // a non-null array of any length, zero included, becomes an array whose elements are
            // written as doubles.
            if (entity.Embedding != null)
            {
                var arrSize = writer.BeginArray("embedding");
                int i = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            else
            {
                writer.WriteNull("embedding");
            }
        }

        /// <summary>
        /// Writes a complete top-level document. BeginDocumentWithOffsets opens it, the same 18
        /// fields as SerializeFields follow, and EndDocument(sizePos) closes it with the value
        /// returned at the start. The argument 18 equals the number of top-level fields written
        /// below.
        /// </summary>
        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument entity, BsonSpanWriter writer)
        {
            var sizePos = writer.BeginDocumentWithOffsets(18);
            writer.WriteGuid("_id", entity.Id);
            if (entity.SubjectDisplayName != null) writer.WriteString("subjectdisplayname", entity.SubjectDisplayName); else writer.WriteNull("subjectdisplayname");
            if (entity.SubjectPhone != null) writer.WriteString("subjectphone", entity.SubjectPhone); else writer.WriteNull("subjectphone");
            if (entity.SubjectEmail != null) writer.WriteString("subjectemail", entity.SubjectEmail); else writer.WriteNull("subjectemail");
            if (entity.SubjectLinkedCustomerId != null) writer.WriteString("subjectlinkedcustomerid", entity.SubjectLinkedCustomerId); else writer.WriteNull("subjectlinkedcustomerid");
            if (entity.BillingCustomerId.HasValue) writer.WriteGuid("billingcustomerid", entity.BillingCustomerId.Value); else writer.WriteNull("billingcustomerid");
            writer.WriteInt64("startticks", entity.StartTicks);
            writer.WriteInt64("endticks", entity.EndTicks);
            if (entity.Notes != null) writer.WriteString("notes", entity.Notes); else writer.WriteNull("notes");
            if (entity.ProductId.HasValue) writer.WriteGuid("productid", entity.ProductId.Value); else writer.WriteNull("productid");
            {
                var arrSize = writer.BeginArray("resourceids");
                int i = 0;
                foreach (var item in entity.ResourceIds)
                {
                    writer.WriteArrayGuid(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            if (entity.Outcome != null) writer.WriteString("outcome", entity.Outcome); else writer.WriteNull("outcome");
            if (entity.RescheduledToAppointmentId.HasValue) writer.WriteGuid("rescheduledtoappointmentid", entity.RescheduledToAppointmentId.Value); else writer.WriteNull("rescheduledtoappointmentid");
            if (entity.RescheduledFromAppointmentId.HasValue) writer.WriteGuid("rescheduledfromappointmentid", entity.RescheduledFromAppointmentId.Value); else writer.WriteNull("rescheduledfromappointmentid");
            writer.WriteBoolean("consentcollected", entity.ConsentCollected);
            writer.WriteBoolean("isregularized", entity.IsRegularized);
            {
                var arrSize = writer.BeginArray("history");
                int i = 0;
                foreach (var item in entity.History)
                {
                    var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_AppointmentHistoryEntryDocumentMapper();
                    var itemDocStart = writer.BeginArrayDocument(i);
                    itemMapper.SerializeFields(item, ref writer);
                    writer.EndDocument(itemDocStart);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            if (entity.Embedding != null)
            {
                var arrSize = writer.BeginArray("embedding");
                int i = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            else
            {
                writer.WriteNull("embedding");
            }
            writer.EndDocument(sizePos);
            // Returns the writer's position after the close, which equals the document's byte
            // length when the writer began at offset zero.
            return writer.Position;
        }

        /// <summary>
        /// Rebuilds an AppointmentDocument from elements in any order, matching each key against
        /// the lowercase names Serialize writes. Scalars start as nullable locals, so an absent key
        /// can be told apart from a stored value. When the entity is built, an absent key falls
        /// back to Guid.Empty for Id, 0 for the ticks and false for the flags.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument Deserialize(ref BsonSpanReader reader)
        {
            Guid? _id = default;
            string subjectdisplayname = default;
            string subjectphone = default;
            string subjectemail = default;
            string subjectlinkedcustomerid = default;
            Guid? billingcustomerid = default;
            long? startticks = default;
            long? endticks = default;
            string notes = default;
            Guid? productid = default;
            // The list locals are created once, before the loop. If a key such as "resourceids"
            // appears twice, items from both arrays end up in one list instead of the later array
            // replacing the earlier; scalar fields simply keep the last value read.
            List<Guid> resourceids = new List<Guid>();
            string outcome = default;
            Guid? rescheduledtoappointmentid = default;
            Guid? rescheduledfromappointmentid = default;
            bool? consentcollected = default;
            bool? isregularized = default;
            List<Lorrenix.Infrastructure.Persistence.Documents.AppointmentHistoryEntryDocument> history = new List<Lorrenix.Infrastructure.Persistence.Documents.AppointmentHistoryEntryDocument>();
            List<float> embedding = new List<float>();
            // The BSON length prefix counts its own four bytes, which ReadDocumentSize has already
            // consumed, hence the minus 4. For a 120-byte document starting at position 0, the
            // reader sits at 4 and endPos is 4 + 120 - 4 = 120, the byte just past the document.
            var size = reader.ReadDocumentSize();
            var endPos = reader.Position + size - 4;
            while (reader.Position < endPos)
            {
                // The loop stops at endPos or at the document's EndOfDocument terminator byte,
                // whichever comes first.
                var bsonType = reader.ReadBsonType();
                if (bsonType == BsonType.EndOfDocument) break;
                // The key is read after the type byte, following BSON's type, name, value element
                // layout; bsonType is kept for the null checks and coerced reads below.
                var name = reader.ReadElementHeader();
                switch (name)
                {
                    case "_id":
                        // _id is read as a Guid with no null check; if the key is absent,
                        // GetValueOrDefault below yields Guid.Empty.
                        _id = reader.ReadGuid();
                        break;
                    case "subjectdisplayname":
                        // When the stored element is a BSON null, the local is reset to default
                        // and no value bytes are read, since a BSON null element carries no
                        // payload.
                        if (bsonType != BsonType.Null) subjectdisplayname = reader.ReadString(); else subjectdisplayname = default;
                        break;
                    case "subjectphone":
                        if (bsonType != BsonType.Null) subjectphone = reader.ReadString(); else subjectphone = default;
                        break;
                    case "subjectemail":
                        if (bsonType != BsonType.Null) subjectemail = reader.ReadString(); else subjectemail = default;
                        break;
                    case "subjectlinkedcustomerid":
                        if (bsonType != BsonType.Null) subjectlinkedcustomerid = reader.ReadString(); else subjectlinkedcustomerid = default;
                        break;
                    case "billingcustomerid":
                        if (bsonType != BsonType.Null) billingcustomerid = reader.ReadGuid(); else billingcustomerid = default;
                        break;
                    case "startticks":
                        // The element type is passed to the Int64 read, unlike the Guid and string
                        // reads; an absent key leaves the local null and the entity gets 0.
                        startticks = reader.ReadInt64Coerced(bsonType);
                        break;
                    case "endticks":
                        endticks = reader.ReadInt64Coerced(bsonType);
                        break;
                    case "notes":
                        if (bsonType != BsonType.Null) notes = reader.ReadString(); else notes = default;
                        break;
                    case "productid":
                        if (bsonType != BsonType.Null) productid = reader.ReadGuid(); else productid = default;
                        break;
                    case "resourceids":
                        {
                            // A BSON array is itself a document, so the same size and end
                            // arithmetic as the outer loop applies. SkipArrayKey discards the "0",
                            // "1", ... keys because list order is simply read order.
                            var arrSize = reader.ReadDocumentSize();
                            var arrEndPos = reader.Position + arrSize - 4;
                            while (reader.Position < arrEndPos)
                            {
                                var arrType = reader.ReadBsonType();
                                if (arrType == BsonType.EndOfDocument) break;
                                reader.SkipArrayKey();
                                var item = reader.ReadGuid();
                                resourceids.Add(item);
                            }
                        }
                        break;
                    case "outcome":
                        if (bsonType != BsonType.Null) outcome = reader.ReadString(); else outcome = default;
                        break;
                    case "rescheduledtoappointmentid":
                        if (bsonType != BsonType.Null) rescheduledtoappointmentid = reader.ReadGuid(); else rescheduledtoappointmentid = default;
                        break;
                    case "rescheduledfromappointmentid":
                        if (bsonType != BsonType.Null) rescheduledfromappointmentid = reader.ReadGuid(); else rescheduledfromappointmentid = default;
                        break;
                    case "consentcollected":
                        // Booleans are read with no null check; an absent key leaves the local
                        // null, and GetValueOrDefault gives false.
                        consentcollected = reader.ReadBoolean();
                        break;
                    case "isregularized":
                        isregularized = reader.ReadBoolean();
                        break;
                    case "history":
                        {
                            var arrSize = reader.ReadDocumentSize();
                            var arrEndPos = reader.Position + arrSize - 4;
                            while (reader.Position < arrEndPos)
                            {
                                var arrType = reader.ReadBsonType();
                                if (arrType == BsonType.EndOfDocument) break;
                                reader.SkipArrayKey();
                                // Each entry is parsed by the entry mapper's ref overload, so this
                                // loop sees the reader already past the nested document. The ! on
                                // Add only silences the compiler and performs no check.
                                var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_AppointmentHistoryEntryDocumentMapper();
                                var item = itemMapper.Deserialize(ref reader);
                                history.Add(item!);
                            }
                        }
                        break;
                    case "embedding":
                        // A null embedding leaves the list untouched, so the entity receives an
                        // empty array, not null: a stored null reads back as a zero-length
                        // Embedding.
                        if (bsonType == BsonType.Null) break;
                        {
                            var arrSize = reader.ReadDocumentSize();
                            var arrEndPos = reader.Position + arrSize - 4;
                            while (reader.Position < arrEndPos)
                            {
                                var arrType = reader.ReadBsonType();
                                if (arrType == BsonType.EndOfDocument) break;
                                reader.SkipArrayKey();
                                // Each element is read as a double, with its element type passed
                                // along, and then narrowed to float. Precision beyond float is
                                // rounded away: 0.1 stored as a double comes back as the nearest
                                // float, about 0.100000001.
                                var item = (float)reader.ReadDoubleCoerced(arrType);
                                embedding.Add(item);
                            }
                        }
                        break;
                    default:
                        // Any key not listed above is skipped by its type, so extra fields in
                        // stored documents are ignored. A key that differs from what Serialize
                        // writes also lands here, and its value is dropped without error.
                        reader.SkipValue(bsonType);
                        break;
                }
            }
            // SubjectDisplayName takes the null-forgiving operator, so a missing or null
            // "subjectdisplayname" still assigns null. The other nullable fields pass their nulls
            // through, and the non-nullable ones collapse to defaults through GetValueOrDefault.
            var entity = new Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument
            {
                Id = _id.GetValueOrDefault(),
                SubjectDisplayName = subjectdisplayname!,
                SubjectPhone = subjectphone,
                SubjectEmail = subjectemail,
                SubjectLinkedCustomerId = subjectlinkedcustomerid,
                BillingCustomerId = billingcustomerid,
                StartTicks = startticks.GetValueOrDefault(),
                EndTicks = endticks.GetValueOrDefault(),
                Notes = notes,
                ProductId = productid,
                ResourceIds = resourceids,
                Outcome = outcome,
                RescheduledToAppointmentId = rescheduledtoappointmentid,
                RescheduledFromAppointmentId = rescheduledfromappointmentid,
                ConsentCollected = consentcollected.GetValueOrDefault(),
                IsRegularized = isregularized.GetValueOrDefault(),
                History = history,
                Embedding = embedding.ToArray()
            };
            return entity;
        }

        /// <summary>
        /// Base-class entry point that forwards to the ref overload, so top-level reads and reads
        /// by a parent mapper share one parsing path.
        /// </summary>
        public override Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument Deserialize(BsonSpanReader reader)
        {
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Exposes Id, the value written under "_id", as the key GuidMapperBase works with; SetId
        /// below assigns it.
        /// </summary>
        public override Guid GetId(Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument entity) => entity.Id;

        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.AppointmentDocument entity, Guid id) => entity.Id = id;

    /// <summary>
    /// Repeats the CollectionName string as a static property, so it can be read without an
    /// instance.
    /// </summary>
    public static string CollectionNameStatic => "appointmentdocuments";
        /// <summary>
        /// Declares no personal-data fields and no personal-data timestamp field for this type: the
        /// list is empty and the timestamp name is null.
        /// </summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
        public static string? PersonalDataTimestampField { get; } = null;
    }
}

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    /// <summary>
    /// Maps AppointmentResourceDocument to "appointmentresourcedocuments" with the same Serialize,
    /// SerializeFields and Deserialize pattern as the appointment mapper. It covers 8 fields, with
    /// availability slots nested through the availability slot mapper.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_AppointmentResourceDocumentMapper : GuidMapperBase<Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument>
    {
        public override string CollectionName => "appointmentresourcedocuments";

        /// <summary>
        /// Writes the 8 fields without a document frame for a caller that has already opened one;
        /// it repeats the field section of Serialize, so both have to change together.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument entity, ref BsonSpanWriter writer)
        {
            writer.WriteGuid("_id", entity.Id);
            if (entity.Name != null) writer.WriteString("name", entity.Name); else writer.WriteNull("name");
            if (entity.Type != null) writer.WriteString("type", entity.Type); else writer.WriteNull("type");
            // DefaultDurationMinutes is written as Int32 when set and as BSON null otherwise, so a
            // stored 0 and an unset value stay distinct after a round trip.
            if (entity.DefaultDurationMinutes.HasValue) writer.WriteInt32("defaultdurationminutes", entity.DefaultDurationMinutes.Value); else writer.WriteNull("defaultdurationminutes");
            writer.WriteBoolean("isarchived", entity.IsArchived);
            if (entity.LinkedOperatorId.HasValue) writer.WriteGuid("linkedoperatorid", entity.LinkedOperatorId.Value); else writer.WriteNull("linkedoperatorid");
            {
                // Availability is enumerated with no null check and must be non-null. Each slot is
                // framed here with BeginArrayDocument(i) and EndDocument around the slot mapper's
                // field writer, under its index as key.
                var arrSize = writer.BeginArray("availability");
                int i = 0;
                foreach (var item in entity.Availability)
                {
                    var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_ResourceAvailabilitySlotDocumentMapper();
                    var itemDocStart = writer.BeginArrayDocument(i);
                    itemMapper.SerializeFields(item, ref writer);
                    writer.EndDocument(itemDocStart);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            // Null becomes a BSON null; a non-null array, even an empty one, is written as an
            // array of doubles.
            if (entity.Embedding != null)
            {
                var arrSize = writer.BeginArray("embedding");
                int i = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            else
            {
                writer.WriteNull("embedding");
            }
        }

        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument entity, BsonSpanWriter writer)
        {
            // Opens a top-level document with 8, the number of top-level fields written below,
            // then writes the same fields as SerializeFields.
            var sizePos = writer.BeginDocumentWithOffsets(8);
            writer.WriteGuid("_id", entity.Id);
            if (entity.Name != null) writer.WriteString("name", entity.Name); else writer.WriteNull("name");
            if (entity.Type != null) writer.WriteString("type", entity.Type); else writer.WriteNull("type");
            if (entity.DefaultDurationMinutes.HasValue) writer.WriteInt32("defaultdurationminutes", entity.DefaultDurationMinutes.Value); else writer.WriteNull("defaultdurationminutes");
            writer.WriteBoolean("isarchived", entity.IsArchived);
            if (entity.LinkedOperatorId.HasValue) writer.WriteGuid("linkedoperatorid", entity.LinkedOperatorId.Value); else writer.WriteNull("linkedoperatorid");
            {
                var arrSize = writer.BeginArray("availability");
                int i = 0;
                foreach (var item in entity.Availability)
                {
                    var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_ResourceAvailabilitySlotDocumentMapper();
                    var itemDocStart = writer.BeginArrayDocument(i);
                    itemMapper.SerializeFields(item, ref writer);
                    writer.EndDocument(itemDocStart);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            if (entity.Embedding != null)
            {
                var arrSize = writer.BeginArray("embedding");
                int i = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(i, item);
                    i++;
                }
                writer.EndArray(arrSize);
            }
            else
            {
                writer.WriteNull("embedding");
            }
            writer.EndDocument(sizePos);
            // Returns the position after EndDocument, the byte length of the document when writing
            // started at zero.
            return writer.Position;
        }

        /// <summary>
        /// Reads elements in any order into nullable locals. If a key is absent, Id becomes
        /// Guid.Empty, IsArchived becomes false and the lists are empty, while name, type, duration
        /// and operator stay null.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument Deserialize(ref BsonSpanReader reader)
        {
            Guid? _id = default;
            string name = default;
            string type = default;
            int? defaultdurationminutes = default;
            bool? isarchived = default;
            Guid? linkedoperatorid = default;
            List<Lorrenix.Infrastructure.Persistence.Documents.ResourceAvailabilitySlotDocument> availability = new List<Lorrenix.Infrastructure.Persistence.Documents.ResourceAvailabilitySlotDocument>();
            List<float> embedding = new List<float>();
            var size = reader.ReadDocumentSize();
            // Same end arithmetic as the appointment reader: the length includes the four prefix
            // bytes already consumed.
            var endPos = reader.Position + size - 4;
            while (reader.Position < endPos)
            {
                var bsonType = reader.ReadBsonType();
                if (bsonType == BsonType.EndOfDocument) break;
                // The element key goes into name2 because name already holds the value of the
                // "name" field.
                var name2 = reader.ReadElementHeader();
                switch (name2)
                {
                    case "_id":
                        _id = reader.ReadGuid();
                        break;
                    case "name":
                        if (bsonType != BsonType.Null) name = reader.ReadString(); else name = default;
                        break;
                    case "type":
                        if (bsonType != BsonType.Null) type = reader.ReadString(); else type = default;
                        break;
                    case "defaultdurationminutes":
                        // The duration is read with the element type passed along; a stored BSON
                        // null resets it to null instead.
                        if (bsonType != BsonType.Null) defaultdurationminutes = reader.ReadInt32Coerced(bsonType); else defaultdurationminutes = default;
                        break;
                    case "isarchived":
                        // Read with no null check; an absent key gives false through
                        // GetValueOrDefault.
                        isarchived = reader.ReadBoolean();
                        break;
                    case "linkedoperatorid":
                        if (bsonType != BsonType.Null) linkedoperatorid = reader.ReadGuid(); else linkedoperatorid = default;
                        break;
                    case "availability":
                        {
                            var arrSize = reader.ReadDocumentSize();
                            var arrEndPos = reader.Position + arrSize - 4;
                            while (reader.Position < arrEndPos)
                            {
                                var arrType = reader.ReadBsonType();
                                if (arrType == BsonType.EndOfDocument) break;
                                reader.SkipArrayKey();
                                // Each slot is parsed by the slot mapper's ref overload on the
                                // shared reader, leaving the reader at the next array element.
                                var itemMapper = new Lorrenix_Infrastructure_Persistence_Documents_ResourceAvailabilitySlotDocumentMapper();
                                var item = itemMapper.Deserialize(ref reader);
                                availability.Add(item!);
                            }
                        }
                        break;
                    case "embedding":
                        // A null embedding leaves the list empty, so the entity gets a zero-length
                        // array rather than null.
                        if (bsonType == BsonType.Null) break;
                        {
                            var arrSize = reader.ReadDocumentSize();
                            var arrEndPos = reader.Position + arrSize - 4;
                            while (reader.Position < arrEndPos)
                            {
                                var arrType = reader.ReadBsonType();
                                if (arrType == BsonType.EndOfDocument) break;
                                reader.SkipArrayKey();
                                // Read as a double and narrowed to float, so precision beyond
                                // float is lost on every read.
                                var item = (float)reader.ReadDoubleCoerced(arrType);
                                embedding.Add(item);
                            }
                        }
                        break;
                    default:
                        // Unknown keys are skipped by type and their values discarded.
                        reader.SkipValue(bsonType);
                        break;
                }
            }
            // Builds the entity; the nullable fields pass their nulls straight through, and only
            // Id and IsArchived are collapsed to defaults.
            var entity = new Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument
            {
                Id = _id.GetValueOrDefault(),
                Name = name,
                Type = type,
                DefaultDurationMinutes = defaultdurationminutes,
                IsArchived = isarchived.GetValueOrDefault(),
                LinkedOperatorId = linkedoperatorid,
                Availability = availability,
                Embedding = embedding.ToArray()
            };
            return entity;
        }

        /// <summary>
        /// Base-class entry point that delegates to the ref overload above.
        /// </summary>
        public override Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument Deserialize(BsonSpanReader reader)
        {
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Id is the value stored under "_id"; SetId below assigns it.
        /// </summary>
        public override Guid GetId(Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument entity) => entity.Id;

        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.AppointmentResourceDocument entity, Guid id) => entity.Id = id;

    /// <summary>
    /// Same string as CollectionName, available without an instance.
    /// </summary>
    public static string CollectionNameStatic => "appointmentresourcedocuments";
        /// <summary>
        /// Declares no personal-data fields and a null timestamp field name for this type.
        /// </summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
        public static string? PersonalDataTimestampField { get; } = null;
    }
}
