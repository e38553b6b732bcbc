/*
 * Maps an SdiTrackingDocument to and from a flat BSON document of four nullable strings and one
 * timestamp, each keyed by its lower-cased property name. LastUpdatedAt is kept as a string
 * element, while LastSyncedAtUtc is written as a BSON date. Serialize and SerializeFields write
 * identical elements in the same order; only Serialize frames them in a document of its own with a
 * length prefix. Deserialize scans the elements by name, skips unknown ones, and builds the object
 * after the scan.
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
/// Source-generated serialization code for Lorrenix_Infrastructure_Persistence_Documents_SdiTrackingDocument.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_SdiTrackingDocumentMapper
{
    /// <summary>
    /// Empty: no element of this document is declared as personal data.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// Null: no element is named as the personal-data timestamp.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.SdiTrackingDocument entity, ref BsonSpanWriter writer)
    {
        // A null string is stored as an explicit BSON null rather than omitted; the three strings
        // below do the same, so all four keys are always written.
        if (entity.LastStato != null)
            writer.WriteString("laststato", entity.LastStato);
        else
            writer.WriteNull("laststato");
        
        if (entity.LastMessage != null)
            writer.WriteString("lastmessage", entity.LastMessage);
        else
            writer.WriteNull("lastmessage");
        
        if (entity.SdiFileName != null)
            writer.WriteString("sdifilename", entity.SdiFileName);
        else
            writer.WriteNull("sdifilename");
        
        // LastUpdatedAt is stored as text exactly as held; no date parsing or formatting happens
        // in this mapper.
        if (entity.LastUpdatedAt != null)
            writer.WriteString("lastupdatedat", entity.LastUpdatedAt);
        else
            writer.WriteNull("lastupdatedat");
        
        // Written as a BSON date element, with no null branch.
        writer.WriteDateTime("lastsyncedatutc", entity.LastSyncedAtUtc);
    }

    public int Serialize(Lorrenix.Infrastructure.Persistence.Documents.SdiTrackingDocument entity, BsonSpanWriter writer)
    {
        // Records the length slot that EndDocument fills once all five elements are written.
        var sizePos = writer.BeginDocument();
        if (entity.LastStato != null)
            writer.WriteString("laststato", entity.LastStato);
        else
            writer.WriteNull("laststato");
        
        if (entity.LastMessage != null)
            writer.WriteString("lastmessage", entity.LastMessage);
        else
            writer.WriteNull("lastmessage");
        
        if (entity.SdiFileName != null)
            writer.WriteString("sdifilename", entity.SdiFileName);
        else
            writer.WriteNull("sdifilename");
        
        if (entity.LastUpdatedAt != null)
            writer.WriteString("lastupdatedat", entity.LastUpdatedAt);
        else
            writer.WriteNull("lastupdatedat");
        
        writer.WriteDateTime("lastsyncedatutc", entity.LastSyncedAtUtc);
        writer.EndDocument(sizePos);
        // The writer position after closing, equal to the document size only when the writer
        // started at zero.
        return writer.Position;
    }

    public Lorrenix.Infrastructure.Persistence.Documents.SdiTrackingDocument Deserialize(ref BsonSpanReader reader)
    {
        string? _laststato = default;
        string? _lastmessage = default;
        string? _sdifilename = default;
        string? _lastupdatedat = default;
        // Starts null; if lastsyncedatutc is absent, GetValueOrDefault below yields
        // default(DateTime), midnight on 0001-01-01, instead of failing.
        DateTime? _lastsyncedatutc = default;

        var size = reader.ReadDocumentSize();
        // The length includes its own four bytes, already read: size 120 at offset 0 gives a
        // reader position of 4 and endPos = 4 + 120 - 4 = 120.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument)
                break;

            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "laststato":
                    // The type is checked before reading because a BSON null carries no bytes; the
                    // same guard protects each string case below.
                    _laststato = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "lastmessage":
                    _lastmessage = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "sdifilename":
                    _sdifilename = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "lastupdatedat":
                    _lastupdatedat = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "lastsyncedatutc":
                    // Read as a date without checking bsonType, unlike the string cases above.
                    _lastsyncedatutc = reader.ReadDateTime();
                    break;
                default:
                    // Unrecognised keys are skipped by their type, so the next header read starts
                    // on an element boundary.
                    reader.SkipValue(bsonType);
                    break;
            }
        }
        // The null-forgiving operators do not change values: a string that is stored as null or is
        // absent is assigned as null.
        return new Lorrenix.Infrastructure.Persistence.Documents.SdiTrackingDocument
        {
            LastStato = _laststato!,
            LastMessage = _lastmessage!,
            SdiFileName = _sdifilename!,
            LastUpdatedAt = _lastupdatedat!,
            LastSyncedAtUtc = _lastsyncedatutc.GetValueOrDefault(),
        };
    }
}
