/*
 * Converts three persistence document types (treatment records, consent definitions and consent
 * records) to and from BSON through the BLite mapper base class. Each mapper writes its fields in
 * a fixed order and writes explicit nulls, so every field is present in stored bytes. Reading goes
 * by field name in any order and skips names it does not know. The consent definition and consent
 * record mappers hand each element of their nested array to an element mapper, calling its
 * SerializeFields while writing and its Deserialize(ref) while reading. Each mapper converts ids
 * through one converter instance, which it uses both for the "_id" field and for index keys.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

using BLite.Bson;
using BLite.Core.GDPR;
using BLite.Core.Indexing;
using BLite.Core.Collections;
using Lorrenix.Domain.Privacy.Consents;
using Lorrenix.Domain.Privacy.TreatmentRecords;
using Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// Maps TreatmentRecordDocument to a flat BSON document of eleven fields: nine nullable values, one
/// nullable int and one boolean, with no nested arrays.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_TreatmentRecordDocumentMapper : DocumentMapperBase<TreatmentRecordId, TreatmentRecordDocument>
{
    /// <summary>
    /// The same converter turns ids into their stored string form for "_id", for ToIndexKey and
    /// back again, so an index key built from an id matches the stored "_id" value.
    /// </summary>
    private readonly TreatmentRecordIdConverter _idConverter = new();
    /// <summary>
    /// The literal must stay equal to CollectionNameStatic below; both name the same collection.
    /// </summary>
    public override string CollectionName => "treatmentrecorddocuments";
    
    /// <summary>
    /// Writes the field body only, with no document begin or end, so a caller that has already
    /// opened a document frame can embed this record; field names and order must stay identical to
    /// Serialize.
    /// </summary>
    public void SerializeFields(TreatmentRecordDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        // A null string is written as a BSON null element instead of being omitted, and
        // Deserialize turns the Null type back into null.
        if (entity.Name != null)
            writer.WriteString("name", entity.Name);
        else
            writer.WriteNull("name");
        if (entity.Purpose != null)
            writer.WriteString("purpose", entity.Purpose);
        else
            writer.WriteNull("purpose");
        if (entity.LegalBasis != null)
            writer.WriteString("legalbasis", entity.LegalBasis);
        else
            writer.WriteNull("legalbasis");
        if (entity.DataCategories != null)
            writer.WriteString("datacategories", entity.DataCategories);
        else
            writer.WriteNull("datacategories");
        if (entity.DataSubjectCategories != null)
            writer.WriteString("datasubjectcategories", entity.DataSubjectCategories);
        else
            writer.WriteNull("datasubjectcategories");
        if (entity.Recipients != null)
            writer.WriteString("recipients", entity.Recipients);
        else
            writer.WriteNull("recipients");
        if (entity.ThirdCountryTransfers != null)
            writer.WriteString("thirdcountrytransfers", entity.ThirdCountryTransfers);
        else
            writer.WriteNull("thirdcountrytransfers");
        // The nullable int is written as Int32 when set and as BSON null otherwise, matching the
        // Null check in Deserialize.
        if (entity.RetentionMonths.HasValue)
            writer.WriteInt32("retentionmonths", entity.RetentionMonths.Value);
        else
            writer.WriteNull("retentionmonths");
        if (entity.SecurityMeasures != null)
            writer.WriteString("securitymeasures", entity.SecurityMeasures);
        else
            writer.WriteNull("securitymeasures");
        // The boolean is non-nullable and is written unconditionally.
        writer.WriteBoolean("issystemdefined", entity.IsSystemDefined);
    }
    
    /// <summary>
    /// Opens a top-level document, writes the same fields as SerializeFields, closes it and returns
    /// the writer position, which is the end offset of the finished document.
    /// </summary>
    public override int Serialize(TreatmentRecordDocument entity, BsonSpanWriter writer)
    {
        // The argument 11 equals the number of top-level fields written below, so adding or
        // removing a field means changing it too.
        var _start = writer.BeginDocumentWithOffsets(11);
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.Name != null)
            writer.WriteString("name", entity.Name);
        else
            writer.WriteNull("name");
        if (entity.Purpose != null)
            writer.WriteString("purpose", entity.Purpose);
        else
            writer.WriteNull("purpose");
        if (entity.LegalBasis != null)
            writer.WriteString("legalbasis", entity.LegalBasis);
        else
            writer.WriteNull("legalbasis");
        if (entity.DataCategories != null)
            writer.WriteString("datacategories", entity.DataCategories);
        else
            writer.WriteNull("datacategories");
        if (entity.DataSubjectCategories != null)
            writer.WriteString("datasubjectcategories", entity.DataSubjectCategories);
        else
            writer.WriteNull("datasubjectcategories");
        if (entity.Recipients != null)
            writer.WriteString("recipients", entity.Recipients);
        else
            writer.WriteNull("recipients");
        if (entity.ThirdCountryTransfers != null)
            writer.WriteString("thirdcountrytransfers", entity.ThirdCountryTransfers);
        else
            writer.WriteNull("thirdcountrytransfers");
        if (entity.RetentionMonths.HasValue)
            writer.WriteInt32("retentionmonths", entity.RetentionMonths.Value);
        else
            writer.WriteNull("retentionmonths");
        if (entity.SecurityMeasures != null)
            writer.WriteString("securitymeasures", entity.SecurityMeasures);
        else
            writer.WriteNull("securitymeasures");
        writer.WriteBoolean("issystemdefined", entity.IsSystemDefined);
        // EndDocument receives the start marker from BeginDocumentWithOffsets; the two calls must
        // pair up, or the document frame is not closed.
        writer.EndDocument(_start);
        return writer.Position;
    }
    
    /// <summary>
    /// Reads the size prefix, walks elements until the computed end or the end marker, and collects
    /// each value by name into a local before building the document at the end.
    /// </summary>
    public TreatmentRecordDocument Deserialize(ref BsonSpanReader reader)
    {
        // Every local starts as null, so a field missing from stored bytes stays null, or false
        // for the boolean after GetValueOrDefault.
        TreatmentRecordId? id = default;
        string? name = default;
        string? purpose = default;
        string? legalBasis = default;
        string? dataCategories = default;
        string? dataSubjectCategories = default;
        string? recipients = default;
        string? thirdCountryTransfers = default;
        int? retentionMonths = default;
        string? securityMeasures = default;
        bool? isSystemDefined = default;
        
        var _size = reader.ReadDocumentSize();
        // The BSON size counts its own four bytes, which ReadDocumentSize has already consumed,
        // hence the minus 4; for a size of 120 read at position 0, the reader is at 4 and the end
        // is 4 + 120 - 4 = 120.
        var _end = reader.Position + _size - 4;
        
        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            // The end marker carries no name or value, so the loop stops before trying to read a
            // header.
            if (_bsonType == BsonType.EndOfDocument) break;
            
            // The type byte was read first, so this reads only the element name that the switch
            // dispatches on.
            var _name = reader.ReadElementHeader();
            
            switch (_name)
            {
                case "_id":
                    // The stored string goes back through the same converter that wrote it, giving
                    // the typed id.
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                case "name":
                    // A BSON Null element has no payload, so the Null check decides whether
                    // ReadString is called at all; reading a string here would consume the next
                    // element's bytes.
                    name = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "purpose":
                    purpose = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "legalbasis":
                    legalBasis = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "datacategories":
                    dataCategories = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "datasubjectcategories":
                    dataSubjectCategories = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "recipients":
                    recipients = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "thirdcountrytransfers":
                    thirdCountryTransfers = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "retentionmonths":
                    // The element's BSON type is passed to ReadInt32Coerced so the reader can
                    // interpret the stored numeric value by its actual type when producing an int.
                    retentionMonths = _bsonType == BsonType.Null ? null : reader.ReadInt32Coerced(_bsonType);
                    break;
                case "securitymeasures":
                    securityMeasures = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "issystemdefined":
                    // No Null check here, matching Serialize, which always writes a real boolean
                    // for this field.
                    isSystemDefined = reader.ReadBoolean();
                    break;
                default:
                    // Names not in the switch are skipped by type, so stored documents with extra
                    // fields still load and the reader stays aligned on the next element.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        // The null-forgiving operators only silence compiler warnings; a string absent from the
        // stored bytes still ends up null in the result.
        return new TreatmentRecordDocument
        {
            Id = id!,
            Name = name!,
            Purpose = purpose!,
            LegalBasis = legalBasis,
            DataCategories = dataCategories!,
            DataSubjectCategories = dataSubjectCategories!,
            Recipients = recipients!,
            ThirdCountryTransfers = thirdCountryTransfers!,
            RetentionMonths = retentionMonths,
            SecurityMeasures = securityMeasures!,
            IsSystemDefined = isSystemDefined.GetValueOrDefault()
        };
    }
    
    /// <summary>
    /// Forwards the base-class override to the ref overload, which does the actual reading.
    /// </summary>
    public override TreatmentRecordDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);
    
    public override TreatmentRecordId GetId(TreatmentRecordDocument entity) => entity.Id;
    
    public override void SetId(TreatmentRecordDocument entity, TreatmentRecordId id) => entity.Id = id;
    
    /// <summary>
    /// Builds the index key from the converter's string form of the id; FromIndexKey reads that
    /// string back and reverses the conversion.
    /// </summary>
    public override IndexKey ToIndexKey(TreatmentRecordId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));
    
    public override TreatmentRecordId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());
    
    /// <summary>
    /// Static copy of the collection name, usable without a mapper instance.
    /// </summary>
    public static string CollectionNameStatic => "treatmentrecorddocuments";
    /// <summary>
    /// An empty list marks that no field of this document is declared as personal data.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}

/// <summary>
/// Maps ConsentDefinitionDocument to five scalar fields plus an "items" array of embedded
/// documents, each written and read by the consent item mapper.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ConsentDefinitionDocumentMapper : DocumentMapperBase<ConsentDefinitionId, ConsentDefinitionDocument>
{
    private readonly ConsentDefinitionIdConverter _idConverter = new();
    public override string CollectionName => "consentdefinitiondocuments";
    
    /// <summary>
    /// Body-only writer like SerializeFields of the treatment mapper; the items array is written
    /// inside it, so an embedding caller gets the nested elements too.
    /// </summary>
    public void SerializeFields(ConsentDefinitionDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.PrivacyNoticeText != null)
            writer.WriteString("privacynoticetext", entity.PrivacyNoticeText);
        else
            writer.WriteNull("privacynoticetext");
        if (entity.PrivacyNoticeUrl != null)
            writer.WriteString("privacynoticeurl", entity.PrivacyNoticeUrl);
        else
            writer.WriteNull("privacynoticeurl");
        if (entity.PolicyVersionDate != null)
            writer.WriteString("policyversiondate", entity.PolicyVersionDate);
        else
            writer.WriteNull("policyversiondate");
        // The nullable DateTime is written as a BSON DateTime when set and as null otherwise.
        if (entity.LastUpdatedAt.HasValue)
            writer.WriteDateTime("lastupdatedat", entity.LastUpdatedAt.Value);
        else
            writer.WriteNull("lastupdatedat");
        // Items must not be null, since foreach enumerates it directly. Each element becomes an
        // embedded document keyed by the running counter, so three items get keys 0, 1 and 2.
        var _itemsStart0 = writer.BeginArray("items");
        var _itemsCount0 = 0;
        foreach (var _item0 in entity.Items)
        {
            // The element mapper writes only the element's fields; the frame around them is opened
            // and closed here by BeginArrayDocument and EndDocument.
            var _itemMapper0 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentItemDocumentMapper();
            var _itemStart0 = writer.BeginArrayDocument(_itemsCount0);
            _itemMapper0.SerializeFields(_item0, ref writer);
            writer.EndDocument(_itemStart0);
            _itemsCount0++;
        }
        writer.EndArray(_itemsStart0);
    }
    
    public override int Serialize(ConsentDefinitionDocument entity, BsonSpanWriter writer)
    {
        // Six top-level fields follow: _id, four scalars and the items array, which counts as one
        // field.
        var _start = writer.BeginDocumentWithOffsets(6);
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.PrivacyNoticeText != null)
            writer.WriteString("privacynoticetext", entity.PrivacyNoticeText);
        else
            writer.WriteNull("privacynoticetext");
        if (entity.PrivacyNoticeUrl != null)
            writer.WriteString("privacynoticeurl", entity.PrivacyNoticeUrl);
        else
            writer.WriteNull("privacynoticeurl");
        if (entity.PolicyVersionDate != null)
            writer.WriteString("policyversiondate", entity.PolicyVersionDate);
        else
            writer.WriteNull("policyversiondate");
        if (entity.LastUpdatedAt.HasValue)
            writer.WriteDateTime("lastupdatedat", entity.LastUpdatedAt.Value);
        else
            writer.WriteNull("lastupdatedat");
        // Same array writing as in SerializeFields; the counter keeps array keys consecutive from
        // zero.
        var _itemsStart1 = writer.BeginArray("items");
        var _itemsCount1 = 0;
        foreach (var _item1 in entity.Items)
        {
            var _itemMapper1 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentItemDocumentMapper();
            var _itemStart1 = writer.BeginArrayDocument(_itemsCount1);
            _itemMapper1.SerializeFields(_item1, ref writer);
            writer.EndDocument(_itemStart1);
            _itemsCount1++;
        }
        writer.EndArray(_itemsStart1);
        // The outer document is closed only after EndArray, so the array lies wholly inside it.
        writer.EndDocument(_start);
        return writer.Position;
    }
    
    public ConsentDefinitionDocument Deserialize(ref BsonSpanReader reader)
    {
        ConsentDefinitionId? id = default;
        string? privacyNoticeText = default;
        string? privacyNoticeUrl = default;
        string? policyVersionDate = default;
        DateTime? lastUpdatedAt = default;
        // Items starts as an empty list, so a stored document without "items" loads with an empty
        // list rather than null.
        List<ConsentItemDocument> items = new();
        
        var _size = reader.ReadDocumentSize();
        var _end = reader.Position + _size - 4;
        
        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;
            
            var _name = reader.ReadElementHeader();
            
            switch (_name)
            {
                case "_id":
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                case "privacynoticetext":
                    privacyNoticeText = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "privacynoticeurl":
                    privacyNoticeUrl = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "policyversiondate":
                    policyVersionDate = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "lastupdatedat":
                    lastUpdatedAt = _bsonType == BsonType.Null ? null : reader.ReadDateTime();
                    break;
                case "items":
                    // A BSON array is framed like a document, so its size is read and its end
                    // worked out the same way as the outer document's end.
                    var _itemsSize0 = reader.ReadDocumentSize();
                    var _itemsEnd0 = reader.Position + _itemsSize0 - 4;
                    while (reader.Position < _itemsEnd0)
                    {
                        // Each element starts with a type byte; the array's end marker ends the
                        // loop. The element type is not checked, so every element is read as an
                        // embedded document.
                        if (reader.ReadBsonType() == BsonType.EndOfDocument) break;
                        // The array key, such as "0" or "1", holds no data and is skipped;
                        // elements are appended in stored order.
                        reader.SkipArrayKey();
                        var _itemMapper1 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentItemDocumentMapper();
                        // The element mapper reads the embedded document's own size prefix and
                        // leaves the reader after that element.
                        var _item2 = _itemMapper1.Deserialize(ref reader);
                        items.Add(_item2);
                    }
                    break;
                default:
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        // Items receives the list built above, which holds every element read from the array.
        return new ConsentDefinitionDocument
        {
            Id = id!,
            PrivacyNoticeText = privacyNoticeText!,
            PrivacyNoticeUrl = privacyNoticeUrl!,
            PolicyVersionDate = policyVersionDate!,
            LastUpdatedAt = lastUpdatedAt,
            Items = items
        };
    }
    
    public override ConsentDefinitionDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);
    
    public override ConsentDefinitionId GetId(ConsentDefinitionDocument entity) => entity.Id;
    
    public override void SetId(ConsentDefinitionDocument entity, ConsentDefinitionId id) => entity.Id = id;
    
    public override IndexKey ToIndexKey(ConsentDefinitionId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));
    
    public override ConsentDefinitionId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());
    
    public static string CollectionNameStatic => "consentdefinitiondocuments";
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}

/// <summary>
/// Maps ConsentRecordDocument to eight scalar fields and a "decisions" array of embedded documents
/// handled by the consent decision mapper.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ConsentRecordDocumentMapper : DocumentMapperBase<ConsentRecordId, ConsentRecordDocument>
{
    private readonly ConsentRecordIdConverter _idConverter = new();
    public override string CollectionName => "consentrecorddocuments";
    
    public void SerializeFields(ConsentRecordDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.CustomerId != null)
            writer.WriteString("customerid", entity.CustomerId);
        else
            writer.WriteNull("customerid");
        // CollectedAt is non-nullable, so it is always written as a DateTime with no null branch.
        writer.WriteDateTime("collectedat", entity.CollectedAt);
        if (entity.ContextType != null)
            writer.WriteString("contexttype", entity.ContextType);
        else
            writer.WriteNull("contexttype");
        if (entity.ContextReference != null)
            writer.WriteString("contextreference", entity.ContextReference);
        else
            writer.WriteNull("contextreference");
        // The optional operator id is written as a BSON Guid when present and as null otherwise.
        if (entity.CollectedByOperatorId.HasValue)
            writer.WriteGuid("collectedbyoperatorid", entity.CollectedByOperatorId.Value);
        else
            writer.WriteNull("collectedbyoperatorid");
        if (entity.CollectedByOperatorName != null)
            writer.WriteString("collectedbyoperatorname", entity.CollectedByOperatorName);
        else
            writer.WriteNull("collectedbyoperatorname");
        if (entity.Notes != null)
            writer.WriteString("notes", entity.Notes);
        else
            writer.WriteNull("notes");
        // Decisions must not be null, since foreach enumerates it directly. Each decision is
        // written as an embedded array element keyed by its position.
        var _decisionsStart2 = writer.BeginArray("decisions");
        var _decisionsCount2 = 0;
        foreach (var _item2 in entity.Decisions)
        {
            var _itemMapper2 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentDecisionDocumentMapper();
            var _itemStart2 = writer.BeginArrayDocument(_decisionsCount2);
            _itemMapper2.SerializeFields(_item2, ref writer);
            writer.EndDocument(_itemStart2);
            _decisionsCount2++;
        }
        writer.EndArray(_decisionsStart2);
    }
    
    public override int Serialize(ConsentRecordDocument entity, BsonSpanWriter writer)
    {
        // Nine top-level fields follow, counting the decisions array as one.
        var _start = writer.BeginDocumentWithOffsets(9);
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.CustomerId != null)
            writer.WriteString("customerid", entity.CustomerId);
        else
            writer.WriteNull("customerid");
        writer.WriteDateTime("collectedat", entity.CollectedAt);
        if (entity.ContextType != null)
            writer.WriteString("contexttype", entity.ContextType);
        else
            writer.WriteNull("contexttype");
        if (entity.ContextReference != null)
            writer.WriteString("contextreference", entity.ContextReference);
        else
            writer.WriteNull("contextreference");
        if (entity.CollectedByOperatorId.HasValue)
            writer.WriteGuid("collectedbyoperatorid", entity.CollectedByOperatorId.Value);
        else
            writer.WriteNull("collectedbyoperatorid");
        if (entity.CollectedByOperatorName != null)
            writer.WriteString("collectedbyoperatorname", entity.CollectedByOperatorName);
        else
            writer.WriteNull("collectedbyoperatorname");
        if (entity.Notes != null)
            writer.WriteString("notes", entity.Notes);
        else
            writer.WriteNull("notes");
        var _decisionsStart3 = writer.BeginArray("decisions");
        var _decisionsCount3 = 0;
        foreach (var _item3 in entity.Decisions)
        {
            var _itemMapper3 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentDecisionDocumentMapper();
            var _itemStart3 = writer.BeginArrayDocument(_decisionsCount3);
            _itemMapper3.SerializeFields(_item3, ref writer);
            writer.EndDocument(_itemStart3);
            _decisionsCount3++;
        }
        writer.EndArray(_decisionsStart3);
        writer.EndDocument(_start);
        return writer.Position;
    }
    
    public ConsentRecordDocument Deserialize(ref BsonSpanReader reader)
    {
        ConsentRecordId? id = default;
        string? customerId = default;
        // A nullable local lets a missing "collectedat" fall back to DateTime's default value
        // through GetValueOrDefault when the record is built.
        DateTime? collectedAt = default;
        string? contextType = default;
        string? contextReference = default;
        Guid? collectedByOperatorId = default;
        string? collectedByOperatorName = default;
        string? notes = default;
        // Starts empty, so a record stored without "decisions" loads with an empty list.
        List<ConsentDecisionDocument> decisions = new();
        
        var _size = reader.ReadDocumentSize();
        var _end = reader.Position + _size - 4;
        
        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;
            
            var _name = reader.ReadElementHeader();
            
            switch (_name)
            {
                case "_id":
                    id = _idConverter.ConvertFromProvider(reader.ReadString());
                    break;
                case "customerid":
                    customerId = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "collectedat":
                    // No Null check here, matching Serialize, which always writes a real DateTime
                    // for this field.
                    collectedAt = reader.ReadDateTime();
                    break;
                case "contexttype":
                    contextType = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "contextreference":
                    contextReference = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "collectedbyoperatorid":
                    // A Null element leaves the operator id unset; otherwise the reader reads the
                    // stored Guid.
                    collectedByOperatorId = _bsonType == BsonType.Null ? null : reader.ReadGuid();
                    break;
                case "collectedbyoperatorname":
                    collectedByOperatorName = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "notes":
                    notes = _bsonType == BsonType.Null ? null : reader.ReadString();
                    break;
                case "decisions":
                    // Reads the decisions array with the same size, end and key-skipping steps as
                    // the items array of the consent definition mapper.
                    var _decisionsSize2 = reader.ReadDocumentSize();
                    var _decisionsEnd2 = reader.Position + _decisionsSize2 - 4;
                    while (reader.Position < _decisionsEnd2)
                    {
                        if (reader.ReadBsonType() == BsonType.EndOfDocument) break;
                        reader.SkipArrayKey();
                        var _itemMapper3 = new Lorrenix_Infrastructure_Persistence_Documents_ConsentDecisionDocumentMapper();
                        // The decision mapper consumes the whole embedded element, leaving the
                        // reader at the next element's type byte.
                        var _item4 = _itemMapper3.Deserialize(ref reader);
                        decisions.Add(_item4);
                    }
                    break;
                default:
                    reader.SkipValue(_bsonType);
                    break;
            }
        }
        
        return new ConsentRecordDocument
        {
            Id = id!,
            CustomerId = customerId!,
            CollectedAt = collectedAt.GetValueOrDefault(),
            ContextType = contextType!,
            ContextReference = contextReference!,
            CollectedByOperatorId = collectedByOperatorId,
            CollectedByOperatorName = collectedByOperatorName!,
            Notes = notes!,
            Decisions = decisions
        };
    }
    
    public override ConsentRecordDocument Deserialize(BsonSpanReader reader)
        => Deserialize(ref reader);
    
    public override ConsentRecordId GetId(ConsentRecordDocument entity) => entity.Id;
    
    public override void SetId(ConsentRecordDocument entity, ConsentRecordId id) => entity.Id = id;
    
    public override IndexKey ToIndexKey(ConsentRecordId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));
    
    public override ConsentRecordId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());
    
    public static string CollectionNameStatic => "consentrecorddocuments";
    /// <summary>
    /// Declares CollectedAt as personal data with sensitivity PersonalData, linking the property
    /// name to its stored BSON field name "collectedat"; this is the only mapper here with a
    /// non-empty list.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = new PersonalDataField[] { new("CollectedAt", DataSensitivity.PersonalData, true, "collectedat") };
    /// <summary>
    /// Names the timestamp field by its property name, matching the first entry of
    /// PersonalDataFields rather than the stored BSON name.
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = "CollectedAt";
}
