/*
 * Converts PrivacySignatureRequestDocument to and from BSON as a nine-field document: the id, six
 * optional strings (customer, external request, signer URL, status, signed document path, notes)
 * and the request and completion times. SerializeFields writes each field in a fixed order, nulls
 * as explicit BSON nulls. Deserialize reads elements by name until the document's end, so order
 * doesn't matter, and builds a new instance.
 */
using BLite.Bson;
using BLite.Core.Collections;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Strongly-typed mapper for PrivacySignatureRequestDocument. Times are written as UTC DateTime.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_PrivacySignatureRequestDocumentMapper : StringMapperBase<PrivacySignatureRequestDocument>
{
    public override string CollectionName => "privacysignaturerequestdocuments";

    public void SerializeFields(PrivacySignatureRequestDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteString("_id", entity.Id);
        if (entity.CustomerId != null)
            writer.WriteString("customerid", entity.CustomerId);
        else
            writer.WriteNull("customerid");
        if (entity.ExternalRequestId != null)
            writer.WriteString("externalrequestid", entity.ExternalRequestId);
        else
            writer.WriteNull("externalrequestid");
        if (entity.SignerUrl != null)
            writer.WriteString("signerurl", entity.SignerUrl);
        else
            writer.WriteNull("signerurl");
        if (entity.Status != null)
            writer.WriteString("status", entity.Status);
        else
            writer.WriteNull("status");
        // RequestedAt has no null branch and is always written; CompletedAt is written as null
        // until it has a value.
        writer.WriteDateTime("requestedat", entity.RequestedAt);
        if (entity.CompletedAt.HasValue)
            writer.WriteDateTime("completedat", entity.CompletedAt.Value);
        else
            writer.WriteNull("completedat");
        if (entity.SignedDocumentPath != null)
            writer.WriteString("signeddocumentpath", entity.SignedDocumentPath);
        else
            writer.WriteNull("signeddocumentpath");
        if (entity.Notes != null)
            writer.WriteString("notes", entity.Notes);
        else
            writer.WriteNull("notes");
    }

    public override int Serialize(PrivacySignatureRequestDocument entity, BsonSpanWriter writer)
    {
        // Nine equals the fields SerializeFields writes: the id, six strings and two times.
        var sizeMarker = writer.BeginDocumentWithOffsets(9);
        SerializeFields(entity, ref writer);
        writer.EndDocument(sizeMarker);
        return writer.Position;
    }

    public PrivacySignatureRequestDocument Deserialize(ref BsonSpanReader reader)
    {
        string _id = default!;
        string? customerid = default;
        string? externalrequestid = default;
        string? signerurl = default;
        string? status = default;
        DateTime requestedat = default;
        DateTime? completedat = default;
        string? signeddocumentpath = default;
        string? notes = default;
        var _bsonSize = reader.ReadDocumentSize();
        // The stored size counts its own four bytes, already read, so this is the offset just past
        // the document's terminating zero byte.
        var _end = reader.Position + _bsonSize - 4;

        while (reader.Position < _end)
        {
            var _bsonType = reader.ReadBsonType();
            if (_bsonType == BsonType.EndOfDocument) break;

            var _name = reader.ReadElementHeader();
            switch (_name)
            {
                case "_id": if (_bsonType == BsonType.Null) { _id = null!; break; } _id = reader.ReadString(); break;
                case "customerid": if (_bsonType == BsonType.Null) { customerid = null; break; } customerid = reader.ReadString(); break;
                case "externalrequestid": if (_bsonType == BsonType.Null) { externalrequestid = null; break; } externalrequestid = reader.ReadString(); break;
                case "signerurl": if (_bsonType == BsonType.Null) { signerurl = null; break; } signerurl = reader.ReadString(); break;
                case "status": if (_bsonType == BsonType.Null) { status = null; break; } status = reader.ReadString(); break;
                // Only the Kind is set to UTC here; the clock value read is kept as is, with no
                // conversion from local time. A missing requestedat stays default(DateTime), that
                // is DateTime.MinValue with an unspecified Kind.
                case "requestedat": requestedat = DateTime.SpecifyKind(reader.ReadDateTime(), DateTimeKind.Utc); break;
                // A null element and a missing one both leave CompletedAt null; otherwise the
                // value is marked UTC like RequestedAt.
                case "completedat": if (_bsonType == BsonType.Null) { completedat = null; break; } completedat = DateTime.SpecifyKind(reader.ReadDateTime(), DateTimeKind.Utc); break;
                case "signeddocumentpath": if (_bsonType == BsonType.Null) { signeddocumentpath = null; break; } signeddocumentpath = reader.ReadString(); break;
                case "notes": if (_bsonType == BsonType.Null) { notes = null; break; } notes = reader.ReadString(); break;
                default:
                    // Elements with other names are skipped by type so the rest still read in
                    // step; a repeated name keeps its last value.
                    reader.SkipValue(_bsonType);
                    break;
            }
        }

        // Absent string elements come back as null, not empty strings, since every property is
        // assigned from the locals.
        return new PrivacySignatureRequestDocument
        {
            Id = _id!,
            CustomerId = customerid!,
            ExternalRequestId = externalrequestid!,
            SignerUrl = signerurl!,
            Status = status!,
            RequestedAt = requestedat,
            CompletedAt = completedat,
            SignedDocumentPath = signeddocumentpath,
            Notes = notes
        };
    }

    public override PrivacySignatureRequestDocument Deserialize(BsonSpanReader reader) => Deserialize(ref reader);

    public override string? GetId(PrivacySignatureRequestDocument entity) => entity.Id;

    public override void SetId(PrivacySignatureRequestDocument entity, string id) => entity.Id = id;

    public static string CollectionNameStatic => "privacysignaturerequestdocuments";

    /// <summary>
    /// Declares no personal-data fields and no timestamp field to the BLite GDPR types.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } =
        System.Array.Empty<PersonalDataField>();

    public static string? PersonalDataTimestampField { get; } = null;
}
