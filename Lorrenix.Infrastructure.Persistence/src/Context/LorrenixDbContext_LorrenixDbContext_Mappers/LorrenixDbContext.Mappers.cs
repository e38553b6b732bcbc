/*
 * Converts three persistence document types to and from BSON for the BLite store, with one mapper
 * class per type: operators, audit entries and data subject requests. On write, each mapper emits
 * the document's properties as lowercase-keyed elements. Unset nullable properties become explicit
 * BSON nulls, so every document carries a fixed set of elements. On read, a mapper scans elements
 * up to the document's declared end, matches keys by name and skips any it does not know. In each
 * mapper the typed id goes through a string converter for both the `_id` element and index keys,
 * so stored ids and index lookups share one string form.
 */
using System;
using BLite.Bson;
using System.Collections.Generic;
using BLite.Core.Collections;
using BLite.Core.Indexing;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Maps OperatorDocument to BSON in the operatordocuments collection, keyed by OperatorId. Name,
/// PinHash and PinSalt are written as null when unset, and the three flags are written
/// unconditionally, so each serialized operator has all seven elements. CollectionName and
/// CollectionNameStatic return the same literal and need to stay equal. PersonalDataFields is
/// empty, so no operator field is tagged as personal data.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_OperatorDocumentMapper : DocumentMapperBase<Lorrenix.Domain.Operators.OperatorId, Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument>
{
    /// <summary>
    /// Shared by Serialize, SerializeFields, Deserialize, ToIndexKey and FromIndexKey, so `_id` and
    /// index keys use one string form. FromIndexKey only returns the original id if
    /// ConvertFromProvider undoes ConvertToProvider.
    /// </summary>
    private readonly OperatorIdConverter _idConverter = new();
    
    
    
    /// <inheritdoc />
    public override string CollectionName => "operatordocuments";

    /// <summary>
    /// Serializes all fields including _id
    /// </summary>
    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument entity, ref BsonSpanWriter writer)
    {
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // Name (Nullable)
        if (entity.Name == null)
            
            writer.WriteNull("name");
        else
        {
            
            // SerializeFields writes the same elements in the same order as Serialize but neither
            // opens nor closes a document. The caller has to begin the document before this call
            // and end it afterwards. Because the writer is passed by ref, the caller's writer
            // reflects the elements written here. A null Name is written as an explicit null
            // element rather than left out.
            writer.WriteString("name", entity.Name);
        }
        
        // IsAdmin
        
        writer.WriteBoolean("isadmin", entity.IsAdmin);
        
        // PinHash (Nullable)
        if (entity.PinHash == null)
            
            writer.WriteNull("pinhash");
        else
        {
            
            // PinHash is copied as the string held on the document; this mapper does no hashing or
            // encoding of its own.
            writer.WriteString("pinhash", entity.PinHash);
        }
        
        // PinSalt (Nullable)
        if (entity.PinSalt == null)
            
            writer.WriteNull("pinsalt");
        else
        {
            
            // PinSalt follows the same null-or-string rule as PinHash, so a document with neither
            // set stores two null elements.
            writer.WriteString("pinsalt", entity.PinSalt);
        }
        
        // MustChangePinOnNextLogin
        
        writer.WriteBoolean("mustchangepinonnextlogin", entity.MustChangePinOnNextLogin);
        
        // IsArchived
        
        writer.WriteBoolean("isarchived", entity.IsArchived);
    }

    /// <summary>
    /// Serializes full document with BeginDocument/EndDocument headers
    /// </summary>
    public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument entity, BsonSpanWriter writer)
    {
        // Opens the document and keeps the returned position for EndDocument. The 7 passed here
        // equals the seven elements written below, from `_id` through isarchived, so adding or
        // removing a field means changing this count with it.
        var sizePos = writer.BeginDocumentWithOffsets(7);
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // Name (Nullable)
        if (entity.Name == null)
            
            writer.WriteNull("name");
        else
        {
            
            // The keys written here must match the case labels in Deserialize exactly. A key that
            // no longer matches is skipped on read, and its property comes back as null or
            // default.
            writer.WriteString("name", entity.Name);
        }
        
        // IsAdmin
        
        writer.WriteBoolean("isadmin", entity.IsAdmin);
        
        // PinHash (Nullable)
        if (entity.PinHash == null)
            
            writer.WriteNull("pinhash");
        else
        {
            
            // Same null handling as in SerializeFields; the two methods duplicate the element
            // sequence, so a change to one needs the same change in the other.
            writer.WriteString("pinhash", entity.PinHash);
        }
        
        // PinSalt (Nullable)
        if (entity.PinSalt == null)
            
            writer.WriteNull("pinsalt");
        else
        {
            
            // pinsalt is written last among the nullable strings; element order does not affect
            // reading, since Deserialize matches by name.
            writer.WriteString("pinsalt", entity.PinSalt);
        }
        
        // MustChangePinOnNextLogin
        
        writer.WriteBoolean("mustchangepinonnextlogin", entity.MustChangePinOnNextLogin);
        
        // IsArchived
        
        writer.WriteBoolean("isarchived", entity.IsArchived);
        
        // Closes the document opened by BeginDocumentWithOffsets, using the position it returned,
        // once the last element has been written.
        writer.EndDocument(sizePos);
        // Returns the writer's position after the closed document. For a writer that began at
        // offset 0, this is the number of bytes written.
        return writer.Position;
    }

    /// <summary>
    /// Deserializes from BSON data
    /// </summary>
    public Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument Deserialize(ref BsonSpanReader reader)
    {
        // Each local starts at its type's default, so an element missing from stored data yields
        // null, false or the default OperatorId instead of an error. For example, a document
        // without isarchived reads back with IsArchived false.
        Lorrenix.Domain.Operators.OperatorId id = default;
        System.String name = default;
        System.Boolean isAdmin = default;
        System.String pinHash = default;
        System.String pinSalt = default;
        System.Boolean mustChangePinOnNextLogin = default;
        System.Boolean isArchived = default;
        // ReadDocumentSize reads the document's 4-byte length prefix; _startPos holds that total
        // byte length.
        var _startPos = reader.ReadDocumentSize();
        // The length includes its own 4 bytes, which the reader has already passed, hence the
        // subtraction. For a 20-byte document starting at offset 0, the reader sits at 4 after the
        // prefix, so the end is 4 + 20 - 4 = 20.
        var _endPos = reader.Position + _startPos - 4;
        
        // Elements are consumed in stored order, and each case sets its own local, so field order
        // in the data does not matter. The position check also ends the loop if no terminator is
        // met before the end offset.
        while (reader.Position < _endPos)
        {
            // Each element starts with a one-byte type, read before the name so the cases below
            // can tell null elements from real values.
            var _bsonType = reader.ReadBsonType();
            // The terminator type marks the end of the document's elements and is the normal way
            // out of the loop.
            if (_bsonType == BsonType.EndOfDocument) break;
            
            // Reads the element name that follows the type byte. The value itself is left for the
            // matching case to read or skip.
            var elementName = reader.ReadElementHeader();
            // Matching is exact and case-sensitive against the lowercase keys that Serialize and
            // SerializeFields write.
            switch (elementName)
            {
                case "_id":
                    // `_id` is read as a string with no null check and turned back into an
                    // OperatorId by the same converter used on write.
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                
                case "name":
                    // A BSON null element has no value bytes, so nothing is read on that branch.
                    // Calling ReadString instead would consume the start of the next element.
                    if (_bsonType == BsonType.Null)
                        name = default;
                    else
                        name = reader.ReadString();
                    // Leaving the case here returns to the loop, where the next type byte is read.
                    break;
                
                case "isadmin":
                    // Booleans are read without checking the element type, which relies on the
                    // writer having stored them as BSON booleans.
                    isAdmin = reader.ReadBoolean();
                    break;
                
                case "pinhash":
                    // Same null rule as name: PinHash stays null when the stored element is null.
                    if (_bsonType == BsonType.Null)
                        pinHash = default;
                    else
                        pinHash = reader.ReadString();
                    break;
                
                case "pinsalt":
                    // Same null rule again, so a stored pinsalt null reads back as a null PinSalt.
                    if (_bsonType == BsonType.Null)
                        pinSalt = default;
                    else
                        pinSalt = reader.ReadString();
                    break;
                
                case "mustchangepinonnextlogin":
                    // Like isadmin, this flag has no null branch and depends on being written as a
                    // boolean.
                    mustChangePinOnNextLogin = reader.ReadBoolean();
                    break;
                
                case "isarchived":
                    // isarchived also falls back to false when absent, since its local starts at
                    // default.
                    isArchived = reader.ReadBoolean();
                    break;
                
                default:
                    // Any element not listed is skipped according to its type, so the scan lands
                    // on the next element. Extra fields in stored data are ignored instead of
                    // breaking the read.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        
        // The document is built only after the scan ends. If a key appears twice in the stored
        // data, the later value wins because each case overwrites its local.
        return new Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument { 
            Id = id,
            Name = name,
            IsAdmin = isAdmin,
            PinHash = pinHash,
            PinSalt = pinSalt,
            MustChangePinOnNextLogin = mustChangePinOnNextLogin,
            IsArchived = isArchived
        };
    }

    /// <summary>
    /// Deserializes full document from BSON
    /// </summary>
    public override Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);

    /// <summary>
    /// Gets the ID from an entity
    /// </summary>
    public override Lorrenix.Domain.Operators.OperatorId GetId(Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument entity) => entity.Id;

    /// <summary>
    /// Sets the ID on an entity
    /// </summary>
    public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.OperatorDocument entity, Lorrenix.Domain.Operators.OperatorId id) => entity.Id = id;

    /// <summary>
    /// Converts entity ID to IndexKey (v4)
    /// </summary>
    public override IndexKey ToIndexKey(Lorrenix.Domain.Operators.OperatorId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));

    /// <summary>
    /// Converts IndexKey back to entity ID (v4)
    /// </summary>
    public override Lorrenix.Domain.Operators.OperatorId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());


    /// <summary>
    /// Gets the collection name for OperatorDocument
    /// </summary>
    public static string CollectionNameStatic => "operatordocuments";

    /// <summary>
    /// Personal data fields for GDPR intelligence
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = Array.Empty<BLite.Core.GDPR.PersonalDataField>();
    
    /// <summary>
    /// Timestamp field for GDPR data lifecycle
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = null;
}

/// <summary>
/// Maps AuditEntryDocument to BSON in the auditentrydocuments collection, keyed by AuditEntryId.
/// PersonalDataFields tags OccurredAt and CustomerDisplayName as PII, each paired with its BSON
/// key. PersonalDataTimestampField names OccurredAt, which is itself one of the tagged fields.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_AuditEntryDocumentMapper : DocumentMapperBase<Lorrenix.Domain.Privacy.Audit.AuditEntryId, Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument>
{
    /// <summary>
    /// Gives AuditEntryId the string form used for `_id` and for ToIndexKey. FromIndexKey reads
    /// that string back, so the two converter directions have to agree for an index lookup to
    /// return the same id.
    /// </summary>
    private readonly AuditEntryIdConverter _idConverter = new();
    
    
    
    /// <inheritdoc />
    public override string CollectionName => "auditentrydocuments";

    /// <summary>
    /// Serializes all fields including _id
    /// </summary>
    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument entity, ref BsonSpanWriter writer)
    {
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // OccurredAt
        
        writer.WriteDateTime("occurredat", entity.OccurredAt);
        // Action (Nullable)
        if (entity.Action == null)
            
            writer.WriteNull("action");
        else
        {
            
            // OccurredAt, written just above, is a non-nullable DateTime and is written
            // unconditionally. Action and the other reference-typed fields become explicit nulls
            // when unset.
            writer.WriteString("action", entity.Action);
        }
        
        // OperatorId (Nullable)
        if (entity.OperatorId == null)
            
            writer.WriteNull("operatorid");
        else
        {
            
            // OperatorId is a nullable Guid stored as a BSON GUID through .Value, unlike `_id`,
            // which goes through the string converter. The null branch above keeps .Value from
            // being reached when there is no value.
            writer.WriteGuid("operatorid", entity.OperatorId.Value);
        }
        
        // OperatorName (Nullable)
        if (entity.OperatorName == null)
            
            writer.WriteNull("operatorname");
        else
        {
            
            // OperatorName is stored beside OperatorId as its own string; the two are written
            // independently, so either can be null without the other.
            writer.WriteString("operatorname", entity.OperatorName);
        }
        
        // CustomerId (Nullable)
        if (entity.CustomerId == null)
            
            writer.WriteNull("customerid");
        else
        {
            
            // CustomerId is a string here, not a GUID, so it is written with WriteString.
            writer.WriteString("customerid", entity.CustomerId);
        }
        
        // CustomerDisplayName (Nullable)
        if (entity.CustomerDisplayName == null)
            
            writer.WriteNull("customerdisplayname");
        else
        {
            
            // customerdisplayname is the key that PersonalDataFields points to for
            // CustomerDisplayName, so renaming this element means updating that entry as well.
            writer.WriteString("customerdisplayname", entity.CustomerDisplayName);
        }
        
        // RelatedEntityId (Nullable)
        if (entity.RelatedEntityId == null)
            
            writer.WriteNull("relatedentityid");
        else
        {
            
            // RelatedEntityId uses the same nullable-Guid pattern as OperatorId, and
            // RelatedEntityType is stored next to it as a separate string.
            writer.WriteGuid("relatedentityid", entity.RelatedEntityId.Value);
        }
        
        // RelatedEntityType (Nullable)
        if (entity.RelatedEntityType == null)
            
            writer.WriteNull("relatedentitytype");
        else
        {
            
            writer.WriteString("relatedentitytype", entity.RelatedEntityType);
        }
        
        // Notes (Nullable)
        if (entity.Notes == null)
            
            writer.WriteNull("notes");
        else
        {
            
            // notes is the last of the ten elements; in this method the caller closes the
            // document.
            writer.WriteString("notes", entity.Notes);
        }
    }

    /// <summary>
    /// Serializes full document with BeginDocument/EndDocument headers
    /// </summary>
    public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument entity, BsonSpanWriter writer)
    {
        // The 10 passed here equals the ten elements written below, from `_id` through notes, and
        // changes together with any added or removed element.
        var sizePos = writer.BeginDocumentWithOffsets(10);
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // OccurredAt
        
        writer.WriteDateTime("occurredat", entity.OccurredAt);
        // Action (Nullable)
        if (entity.Action == null)
            
            writer.WriteNull("action");
        else
        {
            
            writer.WriteString("action", entity.Action);
        }
        
        // OperatorId (Nullable)
        if (entity.OperatorId == null)
            
            writer.WriteNull("operatorid");
        else
        {
            
            writer.WriteGuid("operatorid", entity.OperatorId.Value);
        }
        
        // OperatorName (Nullable)
        if (entity.OperatorName == null)
            
            writer.WriteNull("operatorname");
        else
        {
            
            writer.WriteString("operatorname", entity.OperatorName);
        }
        
        // CustomerId (Nullable)
        if (entity.CustomerId == null)
            
            writer.WriteNull("customerid");
        else
        {
            
            writer.WriteString("customerid", entity.CustomerId);
        }
        
        // CustomerDisplayName (Nullable)
        if (entity.CustomerDisplayName == null)
            
            writer.WriteNull("customerdisplayname");
        else
        {
            
            writer.WriteString("customerdisplayname", entity.CustomerDisplayName);
        }
        
        // RelatedEntityId (Nullable)
        if (entity.RelatedEntityId == null)
            
            writer.WriteNull("relatedentityid");
        else
        {
            
            writer.WriteGuid("relatedentityid", entity.RelatedEntityId.Value);
        }
        
        // RelatedEntityType (Nullable)
        if (entity.RelatedEntityType == null)
            
            writer.WriteNull("relatedentitytype");
        else
        {
            
            writer.WriteString("relatedentitytype", entity.RelatedEntityType);
        }
        
        // Notes (Nullable)
        if (entity.Notes == null)
            
            writer.WriteNull("notes");
        else
        {
            
            writer.WriteString("notes", entity.Notes);
        }
        
        // Closes the document at the position recorded when it was opened.
        writer.EndDocument(sizePos);
        // Returns the position just past the closed document.
        return writer.Position;
    }

    /// <summary>
    /// Deserializes from BSON data
    /// </summary>
    public Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument Deserialize(ref BsonSpanReader reader)
    {
        // Nullable Guid locals stay null when their element is absent or stored as null, which
        // matches what Serialize writes for an unset value. An entry with no operator therefore
        // reads back as null, not Guid.Empty.
        Lorrenix.Domain.Privacy.Audit.AuditEntryId id = default;
        System.DateTime occurredAt = default;
        System.String action = default;
        System.Guid? operatorId = default;
        System.String operatorName = default;
        System.String customerId = default;
        System.String customerDisplayName = default;
        System.Guid? relatedEntityId = default;
        System.String relatedEntityType = default;
        System.String notes = default;
        var _startPos = reader.ReadDocumentSize();
        // This uses the same end calculation as the operator mapper: the reader's position after
        // the prefix, plus the declared length, minus the 4 prefix bytes already read.
        var _endPos = reader.Position + _startPos - 4;
        
        while (reader.Position < _endPos)
        {
            var _bsonType = reader.ReadBsonType();
            // The terminator ends the scan before the position check would.
            if (_bsonType == BsonType.EndOfDocument) break;
            
            var elementName = reader.ReadElementHeader();
            switch (elementName)
            {
                case "_id":
                    // `_id` goes back through the string converter, the reverse of its path in
                    // Serialize.
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                
                case "occurredat":
                    // occurredat is read without a null check. A missing element leaves
                    // DateTime.MinValue, the local's default.
                    occurredAt = reader.ReadDateTime();
                    break;
                
                case "action":
                    if (_bsonType == BsonType.Null)
                        action = default;
                    else
                        action = reader.ReadString();
                    break;
                
                case "operatorid":
                    // As with strings, a null element has no payload, so ReadGuid is called only
                    // for a non-null element.
                    if (_bsonType == BsonType.Null)
                        operatorId = default;
                    else
                        operatorId = reader.ReadGuid();
                    break;
                
                case "operatorname":
                    if (_bsonType == BsonType.Null)
                        operatorName = default;
                    else
                        operatorName = reader.ReadString();
                    break;
                
                case "customerid":
                    // customerid is read as a string, matching the WriteString used for it on
                    // write.
                    if (_bsonType == BsonType.Null)
                        customerId = default;
                    else
                        customerId = reader.ReadString();
                    break;
                
                case "customerdisplayname":
                    // This value is one of the personal data fields listed below, and it
                    // round-trips as null when unset.
                    if (_bsonType == BsonType.Null)
                        customerDisplayName = default;
                    else
                        customerDisplayName = reader.ReadString();
                    break;
                
                case "relatedentityid":
                    // relatedentityid follows the same null-then-ReadGuid rule as operatorid.
                    if (_bsonType == BsonType.Null)
                        relatedEntityId = default;
                    else
                        relatedEntityId = reader.ReadGuid();
                    break;
                
                case "relatedentitytype":
                    if (_bsonType == BsonType.Null)
                        relatedEntityType = default;
                    else
                        relatedEntityType = reader.ReadString();
                    break;
                
                case "notes":
                    // notes has the same key in this mapper and the data subject request mapper,
                    // but each mapper reads only its own collection's documents.
                    if (_bsonType == BsonType.Null)
                        notes = default;
                    else
                        notes = reader.ReadString();
                    break;
                
                default:
                    // Unknown keys are skipped by type, exactly as in the operator mapper.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        
        // Assembles the entry once the scan ends. Properties whose elements never appeared keep
        // the defaults set above.
        return new Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument { 
            Id = id,
            OccurredAt = occurredAt,
            Action = action,
            OperatorId = operatorId,
            OperatorName = operatorName,
            CustomerId = customerId,
            CustomerDisplayName = customerDisplayName,
            RelatedEntityId = relatedEntityId,
            RelatedEntityType = relatedEntityType,
            Notes = notes
        };
    }

    /// <summary>
    /// Deserializes full document from BSON
    /// </summary>
    public override Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);

    /// <summary>
    /// Gets the ID from an entity
    /// </summary>
    public override Lorrenix.Domain.Privacy.Audit.AuditEntryId GetId(Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument entity) => entity.Id;

    /// <summary>
    /// Sets the ID on an entity
    /// </summary>
    public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.AuditEntryDocument entity, Lorrenix.Domain.Privacy.Audit.AuditEntryId id) => entity.Id = id;

    /// <summary>
    /// Converts entity ID to IndexKey (v4)
    /// </summary>
    public override IndexKey ToIndexKey(Lorrenix.Domain.Privacy.Audit.AuditEntryId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));

    /// <summary>
    /// Converts IndexKey back to entity ID (v4)
    /// </summary>
    public override Lorrenix.Domain.Privacy.Audit.AuditEntryId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());


    /// <summary>
    /// Gets the collection name for AuditEntryDocument
    /// </summary>
    public static string CollectionNameStatic => "auditentrydocuments";

    /// <summary>
    /// Personal data fields for GDPR intelligence
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new[] {
        new BLite.Core.GDPR.PersonalDataField("OccurredAt", BLite.Core.GDPR.DataSensitivity.PII, true, "occurredat"),
        new BLite.Core.GDPR.PersonalDataField("CustomerDisplayName", BLite.Core.GDPR.DataSensitivity.PII, false, "customerdisplayname")
    };
    
    /// <summary>
    /// Timestamp field for GDPR data lifecycle
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = "OccurredAt";
}

/// <summary>
/// Maps DataSubjectRequestDocument to BSON in the datasubjectrequestdocuments collection, keyed by
/// DataSubjectRequestId. Its only tagged personal field is CustomerDisplayName.
/// PersonalDataTimestampField is null, unlike the audit mapper, which names OccurredAt.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_DataSubjectRequestDocumentMapper : DocumentMapperBase<Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId, Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument>
{
    /// <summary>
    /// Converts DataSubjectRequestId to and from the string form stored in `_id` and used for index
    /// keys.
    /// </summary>
    private readonly DataSubjectRequestIdConverter _idConverter = new();
    
    
    
    /// <inheritdoc />
    public override string CollectionName => "datasubjectrequestdocuments";

    /// <summary>
    /// Serializes all fields including _id
    /// </summary>
    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument entity, ref BsonSpanWriter writer)
    {
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // CustomerId (Nullable)
        if (entity.CustomerId == null)
            
            writer.WriteNull("customerid");
        else
        {
            
            // CustomerId is stored as a plain string, the same way the audit mapper stores its
            // CustomerId.
            writer.WriteString("customerid", entity.CustomerId);
        }
        
        // CustomerDisplayName (Nullable)
        if (entity.CustomerDisplayName == null)
            
            writer.WriteNull("customerdisplayname");
        else
        {
            
            writer.WriteString("customerdisplayname", entity.CustomerDisplayName);
        }
        
        // RequestType (Nullable)
        if (entity.RequestType == null)
            
            writer.WriteNull("requesttype");
        else
        {
            
            // RequestType, Status and ReceivedVia are stored as plain strings, so this mapper does
            // no enum or value checking on them.
            writer.WriteString("requesttype", entity.RequestType);
        }
        
        // ReceivedOn
        
        writer.WriteDateTime("receivedon", entity.ReceivedOn);
        // ResponseDeadline
        
        writer.WriteDateTime("responsedeadline", entity.ResponseDeadline);
        // Status (Nullable)
        if (entity.Status == null)
            
            writer.WriteNull("status");
        else
        {
            
            // Status becomes an explicit null when unset, like the other reference-typed fields.
            writer.WriteString("status", entity.Status);
        }
        
        // ReceivedVia (Nullable)
        if (entity.ReceivedVia == null)
            
            writer.WriteNull("receivedvia");
        else
        {
            
            writer.WriteString("receivedvia", entity.ReceivedVia);
        }
        
        // Notes (Nullable)
        if (entity.Notes == null)
            
            writer.WriteNull("notes");
        else
        {
            
            writer.WriteString("notes", entity.Notes);
        }
        
        // ClosedOn (Nullable)
        if (entity.ClosedOn == null)
            
            writer.WriteNull("closedon");
        else
        {
            
            // ClosedOn is a nullable DateTime. A request with no closing time is stored as a BSON
            // null, and one with a closing time as a datetime through .Value.
            writer.WriteDateTime("closedon", entity.ClosedOn.Value);
        }
        
        // AssignedOperatorId (Nullable)
        if (entity.AssignedOperatorId == null)
            
            writer.WriteNull("assignedoperatorid");
        else
        {
            
            // AssignedOperatorId is a raw Guid that does not pass through any id converter, so it
            // is stored as a BSON GUID rather than the string form the operator mapper writes for
            // its `_id`.
            writer.WriteGuid("assignedoperatorid", entity.AssignedOperatorId.Value);
        }
    }

    /// <summary>
    /// Serializes full document with BeginDocument/EndDocument headers
    /// </summary>
    public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument entity, BsonSpanWriter writer)
    {
        // The 11 passed here equals the elements written below, from `_id` through
        // assignedoperatorid.
        var sizePos = writer.BeginDocumentWithOffsets(11);
        // Id
        writer.WriteString("_id",_idConverter.ConvertToProvider(entity.Id));
        // CustomerId (Nullable)
        if (entity.CustomerId == null)
            
            writer.WriteNull("customerid");
        else
        {
            
            writer.WriteString("customerid", entity.CustomerId);
        }
        
        // CustomerDisplayName (Nullable)
        if (entity.CustomerDisplayName == null)
            
            writer.WriteNull("customerdisplayname");
        else
        {
            
            writer.WriteString("customerdisplayname", entity.CustomerDisplayName);
        }
        
        // RequestType (Nullable)
        if (entity.RequestType == null)
            
            writer.WriteNull("requesttype");
        else
        {
            
            writer.WriteString("requesttype", entity.RequestType);
        }
        
        // ReceivedOn
        
        writer.WriteDateTime("receivedon", entity.ReceivedOn);
        // ResponseDeadline
        
        writer.WriteDateTime("responsedeadline", entity.ResponseDeadline);
        // Status (Nullable)
        if (entity.Status == null)
            
            writer.WriteNull("status");
        else
        {
            
            writer.WriteString("status", entity.Status);
        }
        
        // ReceivedVia (Nullable)
        if (entity.ReceivedVia == null)
            
            writer.WriteNull("receivedvia");
        else
        {
            
            writer.WriteString("receivedvia", entity.ReceivedVia);
        }
        
        // Notes (Nullable)
        if (entity.Notes == null)
            
            writer.WriteNull("notes");
        else
        {
            
            writer.WriteString("notes", entity.Notes);
        }
        
        // ClosedOn (Nullable)
        if (entity.ClosedOn == null)
            
            writer.WriteNull("closedon");
        else
        {
            
            // This repeats the null-or-.Value pattern of SerializeFields; both methods must write
            // the same elements.
            writer.WriteDateTime("closedon", entity.ClosedOn.Value);
        }
        
        // AssignedOperatorId (Nullable)
        if (entity.AssignedOperatorId == null)
            
            writer.WriteNull("assignedoperatorid");
        else
        {
            
            writer.WriteGuid("assignedoperatorid", entity.AssignedOperatorId.Value);
        }
        
        // Closes the document after the last of the eleven elements.
        writer.EndDocument(sizePos);
        // Returns the position just past the closed document.
        return writer.Position;
    }

    /// <summary>
    /// Deserializes from BSON data
    /// </summary>
    public Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument Deserialize(ref BsonSpanReader reader)
    {
        // ReceivedOn and ResponseDeadline are non-nullable, so they fall back to DateTime.MinValue
        // when absent. ClosedOn and AssignedOperatorId fall back to null.
        Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId id = default;
        System.String customerId = default;
        System.String customerDisplayName = default;
        System.String requestType = default;
        System.DateTime receivedOn = default;
        System.DateTime responseDeadline = default;
        System.String status = default;
        System.String receivedVia = default;
        System.String notes = default;
        System.DateTime? closedOn = default;
        System.Guid? assignedOperatorId = default;
        var _startPos = reader.ReadDocumentSize();
        // As in the other mappers, the end offset is the position after the length prefix plus the
        // length, minus the 4 prefix bytes.
        var _endPos = reader.Position + _startPos - 4;
        
        while (reader.Position < _endPos)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;
            
            var elementName = reader.ReadElementHeader();
            switch (elementName)
            {
                case "_id":
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                
                case "customerid":
                    if (_bsonType == BsonType.Null)
                        customerId = default;
                    else
                        customerId = reader.ReadString();
                    break;
                
                case "customerdisplayname":
                    if (_bsonType == BsonType.Null)
                        customerDisplayName = default;
                    else
                        customerDisplayName = reader.ReadString();
                    break;
                
                case "requesttype":
                    if (_bsonType == BsonType.Null)
                        requestType = default;
                    else
                        requestType = reader.ReadString();
                    break;
                
                case "receivedon":
                    // receivedon and responsedeadline are read without a type check, which relies
                    // on Serialize having written them as datetimes.
                    receivedOn = reader.ReadDateTime();
                    break;
                
                case "responsedeadline":
                    responseDeadline = reader.ReadDateTime();
                    break;
                
                case "status":
                    if (_bsonType == BsonType.Null)
                        status = default;
                    else
                        status = reader.ReadString();
                    break;
                
                case "receivedvia":
                    if (_bsonType == BsonType.Null)
                        receivedVia = default;
                    else
                        receivedVia = reader.ReadString();
                    break;
                
                case "notes":
                    if (_bsonType == BsonType.Null)
                        notes = default;
                    else
                        notes = reader.ReadString();
                    break;
                
                case "closedon":
                    // A null closedon leaves closedOn null, so a request stored without a closing
                    // time reads back without one.
                    if (_bsonType == BsonType.Null)
                        closedOn = default;
                    else
                        closedOn = reader.ReadDateTime();
                    break;
                
                case "assignedoperatorid":
                    // assignedoperatorid is read as a GUID only when non-null, mirroring the
                    // WriteGuid on write.
                    if (_bsonType == BsonType.Null)
                        assignedOperatorId = default;
                    else
                        assignedOperatorId = reader.ReadGuid();
                    break;
                
                default:
                    // Skips unknown elements so the scan continues to the next one.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        
        // Returns a new document built from the scanned values. If a key appears twice in the
        // stored data, the last value read wins.
        return new Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument { 
            Id = id,
            CustomerId = customerId,
            CustomerDisplayName = customerDisplayName,
            RequestType = requestType,
            ReceivedOn = receivedOn,
            ResponseDeadline = responseDeadline,
            Status = status,
            ReceivedVia = receivedVia,
            Notes = notes,
            ClosedOn = closedOn,
            AssignedOperatorId = assignedOperatorId
        };
    }

    /// <summary>
    /// Deserializes full document from BSON
    /// </summary>
    public override Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);

    /// <summary>
    /// Gets the ID from an entity
    /// </summary>
    public override Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId GetId(Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument entity) => entity.Id;

    /// <summary>
    /// Sets the ID on an entity
    /// </summary>
    public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.DataSubjectRequestDocument entity, Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId id) => entity.Id = id;

    /// <summary>
    /// Converts entity ID to IndexKey (v4)
    /// </summary>
    public override IndexKey ToIndexKey(Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));

    /// <summary>
    /// Converts IndexKey back to entity ID (v4)
    /// </summary>
    public override Lorrenix.Domain.Privacy.DataSubjectRequests.DataSubjectRequestId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());


    /// <summary>
    /// Gets the collection name for DataSubjectRequestDocument
    /// </summary>
    public static string CollectionNameStatic => "datasubjectrequestdocuments";

    /// <summary>
    /// Personal data fields for GDPR intelligence
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new[] {
        new BLite.Core.GDPR.PersonalDataField("CustomerDisplayName", BLite.Core.GDPR.DataSensitivity.PII, false, "customerdisplayname")
    };
    
    /// <summary>
    /// Timestamp field for GDPR data lifecycle
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = null;
}
