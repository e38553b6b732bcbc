/*
 * Maps a RivalsaDocument to and from a flat BSON document holding one optional string, three
 * decimals and a boolean, each keyed by its lower-cased property name. Serialize wraps the same
 * elements that SerializeFields writes in a length-prefixed frame of its own; SerializeFields
 * expects a document its caller has already opened. Deserialize scans the elements by name into
 * nullable locals and builds the object once the scan ends, so stored element order does not
 * matter.
 */
using System;
using System.Buffers;
using BLite.Bson;
using System.Collections.Generic;
using BLite.Core.Storage;
using BLite.Core.PageManagement;
using BLite.Core.Storage.Internal;
using BLite.Core.Collections.Internal;
using BLite.Core.Indexing;
using BLite.Core.Storage.ChangeTracking;
using BLite.Core.CodeGen;
using System.Linq.Expressions;
using BLite.Core.Collections;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Source-generated serialization code for Lorrenix_Infrastructure_Persistence_Documents_RivalsaDocument.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_RivalsaDocumentMapper
{
    /// <summary>
    /// Empty: this document declares no personal-data fields.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// Null: no element serves as the personal-data timestamp.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.RivalsaDocument entity, ref BsonSpanWriter writer)
    {
        // TipoCassa is the only element that can be null; it is then written as an explicit BSON
        // null, so the key is always present.
        if (entity.TipoCassa != null)
            writer.WriteString("tipocassa", entity.TipoCassa);
        else
            writer.WriteNull("tipocassa");
        
        // The three amounts are written as Decimal128 on every call, with no null branch.
        writer.WriteDecimal128("rate", entity.Rate);
        
        writer.WriteDecimal128("taxablebase", entity.TaxableBase);
        
        writer.WriteDecimal128("vatrate", entity.VatRate);
        
        // Written as a BSON boolean on every call.
        writer.WriteBoolean("subjecttowithholding", entity.SubjectToWithholding);
    }

    public int Serialize(Lorrenix.Infrastructure.Persistence.Documents.RivalsaDocument entity, BsonSpanWriter writer)
    {
        // EndDocument later back-fills the length at the position recorded here.
        var sizePos = writer.BeginDocument();
        if (entity.TipoCassa != null)
            writer.WriteString("tipocassa", entity.TipoCassa);
        else
            writer.WriteNull("tipocassa");
        
        writer.WriteDecimal128("rate", entity.Rate);
        
        writer.WriteDecimal128("taxablebase", entity.TaxableBase);
        
        writer.WriteDecimal128("vatrate", entity.VatRate);
        
        writer.WriteBoolean("subjecttowithholding", entity.SubjectToWithholding);
        writer.EndDocument(sizePos);
        // The writer's position after closing, which is the document's size only when writing
        // began at zero.
        return writer.Position;
    }

    public Lorrenix.Infrastructure.Persistence.Documents.RivalsaDocument Deserialize(ref BsonSpanReader reader)
    {
        string? _tipocassa = default;
        // Initialised to 0m and false, so any absent element reads back as zero or false rather
        // than failing.
        decimal? _rate = 0m;
        decimal? _taxablebase = 0m;
        decimal? _vatrate = 0m;
        bool? _subjecttowithholding = false;

        var size = reader.ReadDocumentSize();
        // The four-byte length counts itself and is already read: size 60 at offset 0 leaves the
        // reader at 4, so endPos = 4 + 60 - 4 = 60.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument)
                break;

            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "tipocassa":
                    // Checked for null before reading, since a BSON null has no payload for
                    // ReadString to consume.
                    _tipocassa = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "rate":
                    _rate = reader.ReadDecimal128();
                    break;
                case "taxablebase":
                    _taxablebase = reader.ReadDecimal128();
                    break;
                case "vatrate":
                    _vatrate = reader.ReadDecimal128();
                    break;
                case "subjecttowithholding":
                    // Read without consulting bsonType, like the decimals above; only tipocassa
                    // accepts a stored null.
                    _subjecttowithholding = reader.ReadBoolean();
                    break;
                default:
                    // Any other key is skipped according to its type, keeping the reader on
                    // element boundaries.
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        // Built once after the scan; a tipocassa that is stored as null or is absent stays null
        // despite the null-forgiving operator.
        return new Lorrenix.Infrastructure.Persistence.Documents.RivalsaDocument
        {
            TipoCassa = _tipocassa!,
            Rate = _rate.GetValueOrDefault(),
            TaxableBase = _taxablebase.GetValueOrDefault(),
            VatRate = _vatrate.GetValueOrDefault(),
            SubjectToWithholding = _subjecttowithholding.GetValueOrDefault(),
        };
    }
}
