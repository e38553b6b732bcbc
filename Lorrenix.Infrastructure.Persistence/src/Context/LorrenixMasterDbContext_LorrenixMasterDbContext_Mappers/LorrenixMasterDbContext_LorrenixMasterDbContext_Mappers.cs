/*
 * Maps company documents to and from BSON for the company collection. The company mapper writes
 * its fields in a fixed order and stores the key under _id as the string from CompanyIdConverter.
 * It writes explicit nulls for absent optional values and nests supplier info, contacts, bank
 * accounts and document counters through their own mappers. Reading accepts fields in any order,
 * turns nulls back into null, skips unknown names and leaves missing lists empty. The CompanyId
 * and Ulid mappers treat the identifier as an embedded document rather than a string, and the
 * company mapper does not call them.
 */
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixMasterDbContext_LorrenixMasterDbContext_Mappers;

/// <summary>
/// Also converts keys between CompanyId and index keys through the same string form used for _id,
/// so stored ids and index lookups agree.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_CompanyDocumentMapper
    : global::BLite.Core.Collections.DocumentMapperBase<Lorrenix.Domain.Companies.CompanyId, global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument>
{
    /// <summary>
    /// One converter instance serves every call on this mapper: _id on write and read, and both
    /// index-key conversions.
    /// </summary>
    private readonly global::Lorrenix.Infrastructure.Persistence.Context.CompanyIdConverter _idConverter = new();
    /// <summary>
    /// Must stay equal to CollectionNameStatic below; both return companydocuments.
    /// </summary>
    public override string CollectionName => "companydocuments";

    /// <summary>
    /// Writes the fields into a document the caller has already opened, as when a company is nested
    /// inside another document. The field list and order must stay identical to Serialize, which
    /// repeats them between its own begin and end.
    /// </summary>
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.CloudId != null) writer.WriteString("cloudid", entity.CloudId); else writer.WriteNull("cloudid");
        if (entity.CloudUpdatedAt != null) writer.WriteDateTimeOffset("cloudupdatedat", entity.CloudUpdatedAt.Value); else writer.WriteNull("cloudupdatedat");
        // A present supplier info becomes an embedded document filled by its own mapper. An absent
        // one becomes a null element rather than a missing one, so the name is always written.
        if (entity.SupplierInfo != null) { var _d_supplierinfo = writer.BeginDocument("supplierinfo"); var _m_supplierinfo = new Lorrenix_Infrastructure_Persistence_Documents_SupplierInfoDocumentMapper(); _m_supplierinfo.SerializeFields(entity.SupplierInfo, ref writer); writer.EndDocument(_d_supplierinfo); } else writer.WriteNull("supplierinfo");
        if (entity.LogoUri != null) writer.WriteString("logouri", entity.LogoUri); else writer.WriteNull("logouri");
        if (entity.WebSite != null) writer.WriteString("website", entity.WebSite); else writer.WriteNull("website");
        if (entity.DefaultSenderKey != null) writer.WriteString("defaultsenderkey", entity.DefaultSenderKey); else writer.WriteNull("defaultsenderkey");
        // Each contact becomes an array element keyed by its position (0, 1, 2 and so on), and a
        // fresh item mapper is created for every element. An empty list still writes an empty
        // contacts array.
        var _arr_contacts = writer.BeginArray("contacts"); int _arr_contacts_idx = 0; foreach (var _item_contacts in entity.Contacts) { var _m_contacts_item = new Lorrenix_Infrastructure_Persistence_Documents_CompanyContactDocumentMapper(); var _d_contacts_item = writer.BeginArrayDocument(_arr_contacts_idx); _m_contacts_item.SerializeFields(_item_contacts, ref writer); writer.EndDocument(_d_contacts_item); _arr_contacts_idx++; } writer.EndArray(_arr_contacts);
        var _arr_bankaccounts = writer.BeginArray("bankaccounts"); int _arr_bankaccounts_idx = 0; foreach (var _item_bankaccounts in entity.BankAccounts) { var _m_bankaccounts_item = new Lorrenix_Infrastructure_Persistence_Documents_BankAccountDocumentMapper(); var _d_bankaccounts_item = writer.BeginArrayDocument(_arr_bankaccounts_idx); _m_bankaccounts_item.SerializeFields(_item_bankaccounts, ref writer); writer.EndDocument(_d_bankaccounts_item); _arr_bankaccounts_idx++; } writer.EndArray(_arr_bankaccounts);
        var _arr_documentcounters = writer.BeginArray("documentcounters"); int _arr_documentcounters_idx = 0; foreach (var _item_documentcounters in entity.DocumentCounters) { var _m_documentcounters_item = new Lorrenix_Infrastructure_Persistence_Documents_DocumentCounterDocumentMapper(); var _d_documentcounters_item = writer.BeginArrayDocument(_arr_documentcounters_idx); _m_documentcounters_item.SerializeFields(_item_documentcounters, ref writer); writer.EndDocument(_d_documentcounters_item); _arr_documentcounters_idx++; } writer.EndArray(_arr_documentcounters);
    }

    /// <summary>
    /// Writes the company as a complete top-level document. The return value is writer.Position
    /// after the closing step, so it equals the document length only when the writer started at
    /// zero.
    /// </summary>
    public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        // Opens the root document through the offset-tracking variant with the argument 0x0A;
        // EndDocument(_startPos) at the end closes it.
        var _startPos = writer.BeginDocumentWithOffsets((byte)0x0A);
        writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
        if (entity.CloudId != null) writer.WriteString("cloudid", entity.CloudId); else writer.WriteNull("cloudid");
        if (entity.CloudUpdatedAt != null) writer.WriteDateTimeOffset("cloudupdatedat", entity.CloudUpdatedAt.Value); else writer.WriteNull("cloudupdatedat");
        if (entity.SupplierInfo != null) { var _d_supplierinfo = writer.BeginDocument("supplierinfo"); var _m_supplierinfo = new Lorrenix_Infrastructure_Persistence_Documents_SupplierInfoDocumentMapper(); _m_supplierinfo.SerializeFields(entity.SupplierInfo, ref writer); writer.EndDocument(_d_supplierinfo); } else writer.WriteNull("supplierinfo");
        if (entity.LogoUri != null) writer.WriteString("logouri", entity.LogoUri); else writer.WriteNull("logouri");
        if (entity.WebSite != null) writer.WriteString("website", entity.WebSite); else writer.WriteNull("website");
        if (entity.DefaultSenderKey != null) writer.WriteString("defaultsenderkey", entity.DefaultSenderKey); else writer.WriteNull("defaultsenderkey");
        var _arr_contacts = writer.BeginArray("contacts"); int _arr_contacts_idx = 0; foreach (var _item_contacts in entity.Contacts) { var _m_contacts_item = new Lorrenix_Infrastructure_Persistence_Documents_CompanyContactDocumentMapper(); var _d_contacts_item = writer.BeginArrayDocument(_arr_contacts_idx); _m_contacts_item.SerializeFields(_item_contacts, ref writer); writer.EndDocument(_d_contacts_item); _arr_contacts_idx++; } writer.EndArray(_arr_contacts);
        var _arr_bankaccounts = writer.BeginArray("bankaccounts"); int _arr_bankaccounts_idx = 0; foreach (var _item_bankaccounts in entity.BankAccounts) { var _m_bankaccounts_item = new Lorrenix_Infrastructure_Persistence_Documents_BankAccountDocumentMapper(); var _d_bankaccounts_item = writer.BeginArrayDocument(_arr_bankaccounts_idx); _m_bankaccounts_item.SerializeFields(_item_bankaccounts, ref writer); writer.EndDocument(_d_bankaccounts_item); _arr_bankaccounts_idx++; } writer.EndArray(_arr_bankaccounts);
        var _arr_documentcounters = writer.BeginArray("documentcounters"); int _arr_documentcounters_idx = 0; foreach (var _item_documentcounters in entity.DocumentCounters) { var _m_documentcounters_item = new Lorrenix_Infrastructure_Persistence_Documents_DocumentCounterDocumentMapper(); var _d_documentcounters_item = writer.BeginArrayDocument(_arr_documentcounters_idx); _m_documentcounters_item.SerializeFields(_item_documentcounters, ref writer); writer.EndDocument(_d_documentcounters_item); _arr_documentcounters_idx++; } writer.EndArray(_arr_documentcounters);
        writer.EndDocument(_startPos);
        return writer.Position;
    }

    /// <summary>
    /// Builds a CompanyDocument by scanning the elements of one BSON document. Values are held in
    /// locals and the object is created only at the end, so stored fields may arrive in any order.
    /// </summary>
    public global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        Lorrenix.Domain.Companies.CompanyId? _p_id = default;
        string? _p_cloudid = default;
        DateTimeOffset? _p_cloudupdatedat = default;
        global::Lorrenix.Infrastructure.Persistence.Documents.SupplierInfoDocument? _p_supplierinfo = default;
        string? _p_logouri = default;
        string? _p_website = default;
        string? _p_defaultsenderkey = default;
        System.Collections.Generic.List<global::Lorrenix.Infrastructure.Persistence.Documents.CompanyContactDocument> _p_contacts = new();
        System.Collections.Generic.List<global::Lorrenix.Infrastructure.Persistence.Documents.BankAccountDocument> _p_bankaccounts = new();
        System.Collections.Generic.List<global::Lorrenix.Infrastructure.Persistence.Documents.DocumentCounterDocument> _p_documentcounters = new();
        var _docSize = reader.ReadDocumentSize();
        // The size prefix counts its own four bytes, which ReadDocumentSize has already consumed.
        // For example, a 60-byte document whose prefix starts at position 100 leaves the reader at
        // 104, so the end is 104 + 60 - 4 = 160.
        var _endPos = reader.Position + _docSize - 4;
        while (reader.Position < _endPos)
        {
            var _bsonType = reader.ReadBsonType();
            // The terminating byte ends the loop even while the position check would still allow
            // another pass.
            if (_bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var _eName = reader.ReadElementHeader();
            switch (_eName)
            {
                // _id is read as a string with no null check and turned back into a CompanyId by
                // the converter. If no _id element is present, Id is assigned null through the
                // null-forgiving operator below.
                case "_id": _p_id = _idConverter.ConvertFromProvider(reader.ReadString()); break;
                // Optional fields test the element type read before the name: a BSON null yields
                // null without reading a value, and any other type is read as a string.
                case "cloudid": _p_cloudid = _bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString(); break;
                case "cloudupdatedat": _p_cloudupdatedat = _bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadDateTimeOffset(); break;
                // The nested mapper reads the whole embedded document and leaves the shared reader
                // positioned just past it.
                case "supplierinfo": _p_supplierinfo = _bsonType == global::BLite.Bson.BsonType.Null ? null : new Lorrenix_Infrastructure_Persistence_Documents_SupplierInfoDocumentMapper().Deserialize(ref reader); break;
                case "logouri": _p_logouri = _bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString(); break;
                case "website": _p_website = _bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString(); break;
                case "defaultsenderkey": _p_defaultsenderkey = _bsonType == global::BLite.Bson.BsonType.Null ? null : reader.ReadString(); break;
                // Arrays use the same size arithmetic as the outer document. Element keys are
                // skipped, so items are added in stored order whatever their keys say.
                case "contacts":
                    {
                        var _arrSize = reader.ReadDocumentSize();
                        var _arrEnd = reader.Position + _arrSize - 4;
                        while (reader.Position < _arrEnd)
                        {
                            if (reader.ReadBsonType() == global::BLite.Bson.BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            var _m_contacts_item = new Lorrenix_Infrastructure_Persistence_Documents_CompanyContactDocumentMapper();
                            var _item = _m_contacts_item.Deserialize(ref reader);
                            _p_contacts.Add(_item);
                        }
                        break;
                    }
                case "bankaccounts":
                    {
                        var _arrSize = reader.ReadDocumentSize();
                        var _arrEnd = reader.Position + _arrSize - 4;
                        while (reader.Position < _arrEnd)
                        {
                            if (reader.ReadBsonType() == global::BLite.Bson.BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            var _m_bankaccounts_item = new Lorrenix_Infrastructure_Persistence_Documents_BankAccountDocumentMapper();
                            var _item = _m_bankaccounts_item.Deserialize(ref reader);
                            _p_bankaccounts.Add(_item);
                        }
                        break;
                    }
                case "documentcounters":
                    {
                        var _arrSize = reader.ReadDocumentSize();
                        var _arrEnd = reader.Position + _arrSize - 4;
                        while (reader.Position < _arrEnd)
                        {
                            if (reader.ReadBsonType() == global::BLite.Bson.BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            var _m_documentcounters_item = new Lorrenix_Infrastructure_Persistence_Documents_DocumentCounterDocumentMapper();
                            var _item = _m_documentcounters_item.Deserialize(ref reader);
                            _p_documentcounters.Add(_item);
                        }
                        break;
                    }
                // Unknown element names are skipped according to their type, so documents that
                // carry extra fields still load.
                default: reader.SkipValue(_bsonType); break;
            }
        }
        // Lists whose field is missing from the stored document come back empty rather than null,
        // because they were created before the scan began.
        return new global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument
        {
            Id = _p_id!,
            CloudId = _p_cloudid,
            CloudUpdatedAt = _p_cloudupdatedat,
            SupplierInfo = _p_supplierinfo,
            LogoUri = _p_logouri,
            WebSite = _p_website,
            DefaultSenderKey = _p_defaultsenderkey,
            Contacts = _p_contacts,
            BankAccounts = _p_bankaccounts,
            DocumentCounters = _p_documentcounters
        };
    }
    /// <summary>
    /// The by-value overload required by the base class simply forwards to the ref version above.
    /// </summary>
    public override global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument Deserialize(global::BLite.Bson.BsonSpanReader reader) => Deserialize(ref reader);

    /// <summary>
    /// The key lives on the document itself; SetId below overwrites it in place.
    /// </summary>
    public override global::Lorrenix.Domain.Companies.CompanyId GetId(global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument entity) => entity.Id;
    public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.CompanyDocument entity, global::Lorrenix.Domain.Companies.CompanyId id) => entity.Id = id;
    /// <summary>
    /// Index keys use the same converter string as _id, so FromIndexKey reverses ToIndexKey exactly
    /// when the converter round-trips.
    /// </summary>
    public override global::BLite.Core.Indexing.IndexKey ToIndexKey(global::Lorrenix.Domain.Companies.CompanyId id) => global::BLite.Core.Indexing.IndexKey.Create(_idConverter.ConvertToProvider(id));
    public override global::Lorrenix.Domain.Companies.CompanyId FromIndexKey(global::BLite.Core.Indexing.IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());

    /// <summary>The collection name as a compile-time constant — no mapper instantiation required.</summary>
    public static string CollectionNameStatic => "companydocuments";
    /// <summary>Personal-data field descriptors as compile-time static data — no instantiation required.</summary>
    public static global::System.Collections.Generic.IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();
    /// <summary>
    /// No field is named as a personal-data timestamp, which matches the empty descriptor list
    /// above.
    /// </summary>
    public static string? PersonalDataTimestampField { get; } = null;
}
/// <summary>
/// Maps a CompanyId as a document with a single embedded field named value, whose contents are
/// handled by System_UlidMapper.
/// </summary>
public class Lorrenix_Domain_Companies_CompanyIdMapper
{
    /// <summary>
    /// Binds an external accessor to CompanyId's set_Value method, so Value can be assigned without
    /// going through a public setter.
    /// </summary>
    [global::System.Runtime.CompilerServices.UnsafeAccessor(global::System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    extern static void __UnsafeSetter_Value(global::Lorrenix.Domain.Companies.CompanyId obj, global::System.Ulid value);

    /// <summary>
    /// Writes value as an embedded document inside a document the caller has already opened;
    /// Serialize below does the same inside its own root document.
    /// </summary>
    public void SerializeFields(global::Lorrenix.Domain.Companies.CompanyId entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
        var _ = entity.Value;
        var _d_value = writer.BeginDocument("value");
        var _m_value = new System_UlidMapper();
        _m_value.SerializeFields(_, ref writer);
        writer.EndDocument(_d_value);
    }

    public int Serialize(global::Lorrenix.Domain.Companies.CompanyId entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var _startPos = writer.BeginDocument();
        var _ = entity.Value;
        var _d_value = writer.BeginDocument("value");
        var _m_value = new System_UlidMapper();
        _m_value.SerializeFields(_, ref writer);
        writer.EndDocument(_d_value);
        writer.EndDocument(_startPos);
        return writer.Position;
    }

    /// <summary>
    /// A missing or null value element leaves the local null, and GetValueOrDefault turns that into
    /// the default Ulid before the CompanyId is constructed.
    /// </summary>
    public Lorrenix.Domain.Companies.CompanyId Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        Ulid? _p_value = default;
        var _docSize = reader.ReadDocumentSize();
        var _endPos = reader.Position + _docSize - 4;
        while (reader.Position < _endPos)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var _eName = reader.ReadElementHeader();
            switch (_eName)
            {
                case "value": _p_value = _bsonType == global::BLite.Bson.BsonType.Null ? null : new System_UlidMapper().Deserialize(ref reader); break;
                default: reader.SkipValue(_bsonType); break;
            }
        }
        return new Lorrenix.Domain.Companies.CompanyId(_p_value.GetValueOrDefault());
    }
    public static global::System.Collections.Generic.IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}
/// <summary>
/// Treats a Ulid as a document with no fields: SerializeFields writes nothing, Serialize writes an
/// empty document, and Deserialize returns the default Ulid.
/// </summary>
public class System_UlidMapper
{
    public void SerializeFields(global::System.Ulid entity, ref global::BLite.Bson.BsonSpanWriter writer)
    {
    }

    public int Serialize(global::System.Ulid entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var _startPos = writer.BeginDocument();
        writer.EndDocument(_startPos);
        return writer.Position;
    }

    /// <summary>
    /// Walks past and skips every element, so only the document's extent is consumed; the result is
    /// default whatever the document holds.
    /// </summary>
    public global::System.Ulid Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        var _docSize = reader.ReadDocumentSize();
        var _endPos = reader.Position + _docSize - 4;
        while (reader.Position < _endPos)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == global::BLite.Bson.BsonType.EndOfDocument) break;
            var _eName = reader.ReadElementHeader();
            switch (_eName)
            {
                default: reader.SkipValue(_bsonType); break;
            }
        }
        return default;
    }
    /// <summary>
    /// No personal-data fields or timestamp field are declared for this type.
    /// </summary>
    public static global::System.Collections.Generic.IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}
