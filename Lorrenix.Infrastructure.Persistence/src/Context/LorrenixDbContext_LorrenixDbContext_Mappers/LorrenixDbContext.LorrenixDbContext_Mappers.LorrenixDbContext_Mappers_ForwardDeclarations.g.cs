#pragma warning disable CS0618
namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;


public class Lorrenix_Infrastructure_Persistence_Documents_StsSubmissionDocumentMapper: global::BLite.Core.Collections.StringMapperBase<global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument>
{
    public override string CollectionName => "stssubmissiondocuments";
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
writer.WriteString("_id", entity.Id);
if (entity.InvoiceId != null) writer.WriteString("invoiceid", entity.InvoiceId); else writer.WriteNull("invoiceid");
if (entity.InvoiceNumber != null) writer.WriteString("invoicenumber", entity.InvoiceNumber); else writer.WriteNull("invoicenumber");
writer.WriteDateOnly("issuedate", entity.IssueDate);
if (entity.CustomerName != null) writer.WriteString("customername", entity.CustomerName); else writer.WriteNull("customername");
if (entity.CustomerCf != null) writer.WriteString("customercf", entity.CustomerCf); else writer.WriteNull("customercf");
writer.WriteDecimal128("totalamount", entity.TotalAmount);
if (entity.Status != null) writer.WriteString("status", entity.Status); else writer.WriteNull("status");
if (entity.ProtocolloSts != null) writer.WriteString("protocollosts", entity.ProtocolloSts); else writer.WriteNull("protocollosts");
if (entity.SentAtUtc.HasValue) writer.WriteDateTime("sentatutc", entity.SentAtUtc.Value); else writer.WriteNull("sentatutc");
if (entity.FailureReason != null) writer.WriteString("failurereason", entity.FailureReason); else writer.WriteNull("failurereason");
writer.WriteDateTime("enqueuedatutc", entity.EnqueuedAtUtc);
}

    public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocumentWithOffsets((byte)12);
        writer.WriteString("_id", entity.Id);
if (entity.InvoiceId != null) writer.WriteString("invoiceid", entity.InvoiceId); else writer.WriteNull("invoiceid");
if (entity.InvoiceNumber != null) writer.WriteString("invoicenumber", entity.InvoiceNumber); else writer.WriteNull("invoicenumber");
writer.WriteDateOnly("issuedate", entity.IssueDate);
if (entity.CustomerName != null) writer.WriteString("customername", entity.CustomerName); else writer.WriteNull("customername");
if (entity.CustomerCf != null) writer.WriteString("customercf", entity.CustomerCf); else writer.WriteNull("customercf");
writer.WriteDecimal128("totalamount", entity.TotalAmount);
if (entity.Status != null) writer.WriteString("status", entity.Status); else writer.WriteNull("status");
if (entity.ProtocolloSts != null) writer.WriteString("protocollosts", entity.ProtocolloSts); else writer.WriteNull("protocollosts");
if (entity.SentAtUtc.HasValue) writer.WriteDateTime("sentatutc", entity.SentAtUtc.Value); else writer.WriteNull("sentatutc");
if (entity.FailureReason != null) writer.WriteString("failurereason", entity.FailureReason); else writer.WriteNull("failurereason");
writer.WriteDateTime("enqueuedatutc", entity.EnqueuedAtUtc);

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string id_raw = default;
        string invoiceid_raw = default;
        string invoicenumber_raw = default;
        global::System.DateOnly? issuedate_raw = default;
        string customername_raw = default;
        string customercf_raw = default;
        decimal? totalamount_raw = default;
        string status_raw = default;
        string protocollosts_raw = default;
        global::System.DateTime? sentatutc_raw = default;
        string failurereason_raw = default;
        global::System.DateTime? enqueuedatutc_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "_id": id_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "invoiceid": invoiceid_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "invoicenumber": invoicenumber_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "issuedate": issuedate_raw = reader.ReadDateOnly(); break;
                case "customername": customername_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "customercf": customercf_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "totalamount": totalamount_raw = reader.ReadDecimal128(); break;
                case "status": status_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "protocollosts": protocollosts_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "sentatutc": sentatutc_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadDateTime() : default(global::System.DateTime?); break;
                case "failurereason": failurereason_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "enqueuedatutc": enqueuedatutc_raw = reader.ReadDateTime(); break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument
        {
            Id = id_raw!,
            InvoiceId = invoiceid_raw!,
            InvoiceNumber = invoicenumber_raw!,
            IssueDate = issuedate_raw.GetValueOrDefault(),
            CustomerName = customername_raw!,
            CustomerCf = customercf_raw!,
            TotalAmount = totalamount_raw.GetValueOrDefault(),
            Status = status_raw!,
            ProtocolloSts = protocollosts_raw,
            SentAtUtc = sentatutc_raw,
            FailureReason = failurereason_raw,
            EnqueuedAtUtc = enqueuedatutc_raw.GetValueOrDefault(),
        };
        return result;
    }

    public override global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument Deserialize(global::BLite.Bson.BsonSpanReader reader) => Deserialize(ref reader);
    public override string GetId(global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument entity) => entity.Id;
    public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.StsSubmissionDocument entity, string id)
    {
        entity.Id = id;
    }
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
    public new static string CollectionNameStatic => "stssubmissiondocuments";
}

public class Lorrenix_Infrastructure_Persistence_Documents_AccountantSettingsDocumentMapper: global::BLite.Core.Collections.StringMapperBase<global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument>
{
    public override string CollectionName => "accountantsettingsdocuments";
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
writer.WriteString("_id", entity.Id);
if (entity.Email != null) writer.WriteString("email", entity.Email); else writer.WriteNull("email");
}

    public override int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocumentWithOffsets((byte)2);
        writer.WriteString("_id", entity.Id);
if (entity.Email != null) writer.WriteString("email", entity.Email); else writer.WriteNull("email");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string id_raw = default;
        string email_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "_id": id_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "email": email_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument
        {
            Id = id_raw!,
            Email = email_raw,
        };
        return result;
    }

    public override global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument Deserialize(global::BLite.Bson.BsonSpanReader reader) => Deserialize(ref reader);
    public override string GetId(global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument entity) => entity.Id;
    public override void SetId(global::Lorrenix.Infrastructure.Persistence.Documents.AccountantSettingsDocument entity, string id)
    {
        entity.Id = id;
    }
    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
    public new static string CollectionNameStatic => "accountantsettingsdocuments";
}

public class Lorrenix_Domain_Customers_CustomerIdMapper
{

    [global::System.Runtime.CompilerServices.UnsafeAccessor(global::System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    private static extern void __UnsafeSetter_Value(global::Lorrenix.Domain.Customers.CustomerId obj, global::System.Ulid value);

    public void SerializeFields(global::Lorrenix.Domain.Customers.CustomerId entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
if (entity.Value != null) { var _rp18 = writer.BeginDocument("value"); var _nm18 = new System_UlidMapper(); _nm18.SerializeFields(entity.Value, ref writer); writer.EndDocument(_rp18); } else writer.WriteNull("value");
}

    public int Serialize(global::Lorrenix.Domain.Customers.CustomerId entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Value != null) { var _rp18 = writer.BeginDocument("value"); var _nm18 = new System_UlidMapper(); _nm18.SerializeFields(entity.Value, ref writer); writer.EndDocument(_rp18); } else writer.WriteNull("value");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Domain.Customers.CustomerId Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        global::System.Ulid? value_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "value": if (_bsonType != global::BLite.Bson.BsonType.Null) { var _nm18 = new System_UlidMapper(); value_raw = _nm18.Deserialize(ref reader); } else { value_raw = default; } break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Domain.Customers.CustomerId(value_raw.GetValueOrDefault());
        return result;
    }

    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}

public class System_UlidMapper
{
    public void SerializeFields(global::System.Ulid entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
writer.WriteString("value", entity.ToString());
}

    public int Serialize(global::System.Ulid entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteString("value", entity.ToString());
        
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::System.Ulid Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        global::System.Ulid? value_raw = default;
        

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "value": value_raw = _bsonType != global::BLite.Bson.BsonType.Null ? global::System.Ulid.Parse(reader.ReadString()) : default(global::System.Ulid?); break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = value_raw.GetValueOrDefault();
        return result;
    }

    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = global::System.Array.Empty<global::BLite.Core.GDPR.PersonalDataField>();
    public static string? PersonalDataTimestampField { get; } = null;
}

public class Lorrenix_Infrastructure_Persistence_Documents_PersonNameDocumentMapper
{
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.PersonNameDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
if (entity.FirstName != null) writer.WriteString("firstname", entity.FirstName); else writer.WriteNull("firstname");
if (entity.LastName != null) writer.WriteString("lastname", entity.LastName); else writer.WriteNull("lastname");
}

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.PersonNameDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.FirstName != null) writer.WriteString("firstname", entity.FirstName); else writer.WriteNull("firstname");
if (entity.LastName != null) writer.WriteString("lastname", entity.LastName); else writer.WriteNull("lastname");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.PersonNameDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string firstname_raw = default;
        string lastname_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "firstname": firstname_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "lastname": lastname_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.PersonNameDocument
        {
            FirstName = firstname_raw!,
            LastName = lastname_raw!,
        };
        return result;
    }

    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new global::BLite.Core.GDPR.PersonalDataField[] { new global::BLite.Core.GDPR.PersonalDataField(@"FirstName", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "firstname"), new global::BLite.Core.GDPR.PersonalDataField(@"LastName", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "lastname") };
    public static string? PersonalDataTimestampField { get; } = null;
}

public class Lorrenix_Infrastructure_Persistence_Documents_BirthInfoDocumentMapper
{
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.BirthInfoDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
if (entity.DateOfBirth != null) writer.WriteString("dateofbirth", entity.DateOfBirth); else writer.WriteNull("dateofbirth");
if (entity.PlaceOfBirth != null) writer.WriteString("placeofbirth", entity.PlaceOfBirth); else writer.WriteNull("placeofbirth");
if (entity.BelfioreCode != null) writer.WriteString("belfiorecode", entity.BelfioreCode); else writer.WriteNull("belfiorecode");
if (entity.Gender != null) writer.WriteString("gender", entity.Gender); else writer.WriteNull("gender");
}

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.BirthInfoDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.DateOfBirth != null) writer.WriteString("dateofbirth", entity.DateOfBirth); else writer.WriteNull("dateofbirth");
if (entity.PlaceOfBirth != null) writer.WriteString("placeofbirth", entity.PlaceOfBirth); else writer.WriteNull("placeofbirth");
if (entity.BelfioreCode != null) writer.WriteString("belfiorecode", entity.BelfioreCode); else writer.WriteNull("belfiorecode");
if (entity.Gender != null) writer.WriteString("gender", entity.Gender); else writer.WriteNull("gender");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.BirthInfoDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string dateofbirth_raw = default;
        string placeofbirth_raw = default;
        string belfiorecode_raw = default;
        string gender_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "dateofbirth": dateofbirth_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "placeofbirth": placeofbirth_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "belfiorecode": belfiorecode_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "gender": gender_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.BirthInfoDocument
        {
            DateOfBirth = dateofbirth_raw!,
            PlaceOfBirth = placeofbirth_raw!,
            BelfioreCode = belfiorecode_raw!,
            Gender = gender_raw!,
        };
        return result;
    }

    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new global::BLite.Core.GDPR.PersonalDataField[] { new global::BLite.Core.GDPR.PersonalDataField(@"DateOfBirth", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "dateofbirth"), new global::BLite.Core.GDPR.PersonalDataField(@"PlaceOfBirth", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "placeofbirth") };
    public static string? PersonalDataTimestampField { get; } = null;
}

public class Lorrenix_Infrastructure_Persistence_Documents_AddressDocumentMapper
{
    public void SerializeFields(global::Lorrenix.Infrastructure.Persistence.Documents.AddressDocument entity, ref global::BLite.Bson.BsonSpanWriter writer)
{
if (entity.Type != null) writer.WriteString("type", entity.Type); else writer.WriteNull("type");
if (entity.Street != null) writer.WriteString("street", entity.Street); else writer.WriteNull("street");
if (entity.StreetNumber != null) writer.WriteString("streetnumber", entity.StreetNumber); else writer.WriteNull("streetnumber");
if (entity.City != null) writer.WriteString("city", entity.City); else writer.WriteNull("city");
if (entity.Province != null) writer.WriteString("province", entity.Province); else writer.WriteNull("province");
if (entity.PostalCode != null) writer.WriteString("postalcode", entity.PostalCode); else writer.WriteNull("postalcode");
if (entity.Country != null) writer.WriteString("country", entity.Country); else writer.WriteNull("country");
}

    public int Serialize(global::Lorrenix.Infrastructure.Persistence.Documents.AddressDocument entity, global::BLite.Bson.BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Type != null) writer.WriteString("type", entity.Type); else writer.WriteNull("type");
if (entity.Street != null) writer.WriteString("street", entity.Street); else writer.WriteNull("street");
if (entity.StreetNumber != null) writer.WriteString("streetnumber", entity.StreetNumber); else writer.WriteNull("streetnumber");
if (entity.City != null) writer.WriteString("city", entity.City); else writer.WriteNull("city");
if (entity.Province != null) writer.WriteString("province", entity.Province); else writer.WriteNull("province");
if (entity.PostalCode != null) writer.WriteString("postalcode", entity.PostalCode); else writer.WriteNull("postalcode");
if (entity.Country != null) writer.WriteString("country", entity.Country); else writer.WriteNull("country");

        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public global::Lorrenix.Infrastructure.Persistence.Documents.AddressDocument Deserialize(ref global::BLite.Bson.BsonSpanReader reader)
    {
        string type_raw = default;
        string street_raw = default;
        string streetnumber_raw = default;
        string city_raw = default;
        string province_raw = default;
        string postalcode_raw = default;
        string country_raw = default;

        var _bsonSize = reader.ReadDocumentSize();
        var _docStart = reader.Position;
        var _docEnd = _docStart + _bsonSize - 4; // exclude trailing null byte
        while (reader.Position < _docEnd)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == (global::BLite.Bson.BsonType)0) break; // null sentinel / end of doc
            var _elem = reader.ReadElementHeader();
            switch (_elem)
            {
                case "type": type_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "street": street_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "streetnumber": streetnumber_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "city": city_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "province": province_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "postalcode": postalcode_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                case "country": country_raw = _bsonType != global::BLite.Bson.BsonType.Null ? reader.ReadString() : null!; break;
                default: reader.SkipValue(_bsonType); break;
            }
        }

        var result = new global::Lorrenix.Infrastructure.Persistence.Documents.AddressDocument
        {
            Type = type_raw!,
            Street = street_raw!,
            StreetNumber = streetnumber_raw!,
            City = city_raw!,
            Province = province_raw!,
            PostalCode = postalcode_raw!,
            Country = country_raw!,
        };
        return result;
    }

    public static global::System.Collections.Generic.IReadOnlyList<global::BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new global::BLite.Core.GDPR.PersonalDataField[] { new global::BLite.Core.GDPR.PersonalDataField(@"Street", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "street"), new global::BLite.Core.GDPR.PersonalDataField(@"StreetNumber", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "streetnumber"), new global::BLite.Core.GDPR.PersonalDataField(@"City", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "city"), new global::BLite.Core.GDPR.PersonalDataField(@"PostalCode", global::BLite.Core.GDPR.DataSensitivity.Personal, false, "postalcode") };
    public static string? PersonalDataTimestampField { get; } = null;
}

#pragma warning restore CS0618
