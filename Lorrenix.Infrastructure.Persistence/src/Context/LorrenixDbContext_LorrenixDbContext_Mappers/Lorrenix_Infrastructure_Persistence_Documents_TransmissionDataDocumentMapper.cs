/*
 * Maps a TransmissionDataDocument to and from a flat BSON document of five string elements, each
 * keyed by its lower-cased property name and each stored as an explicit BSON null when the
 * property is null. SerializeFields writes the five elements into a document its caller has
 * opened; Serialize writes the same five inside a length-prefixed frame of its own. Deserialize
 * scans the elements by name, so their stored order is not significant, and builds the object only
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
/// Source-generated serialization code for Lorrenix_Infrastructure_Persistence_Documents_TransmissionDataDocument.
/// No reflection at runtime.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_TransmissionDataDocumentMapper
{
    /// <summary>
    /// Empty: no element of this document is declared as personal data.
    /// </summary>
    public static IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; }
        = global::System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();


    /// <summary>
    /// Null: no element is designated as the personal-data timestamp.
    /// </summary>
    public static string? PersonalDataTimestampField { get; }
        = null;


    public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.TransmissionDataDocument entity, ref BsonSpanWriter writer)
    {
        // Null becomes an explicit BSON null element rather than a missing key; the four strings
        // below follow the same rule, so every key is always written.
        if (entity.ProgressiveId != null)
            writer.WriteString("progressiveid", entity.ProgressiveId);
        else
            writer.WriteNull("progressiveid");
        
        // Key names must match the case labels in Deserialize exactly; a key changed on one side
        // alone is skipped on read and the property comes back null.
        if (entity.Format != null)
            writer.WriteString("format", entity.Format);
        else
            writer.WriteNull("format");
        
        if (entity.DestinationCode != null)
            writer.WriteString("destinationcode", entity.DestinationCode);
        else
            writer.WriteNull("destinationcode");
        
        if (entity.PecDestination != null)
            writer.WriteString("pecdestination", entity.PecDestination);
        else
            writer.WriteNull("pecdestination");
        
        // The last element; SerializeFields does not close the document, which stays the caller's
        // job.
        if (entity.SenderKey != null)
            writer.WriteString("senderkey", entity.SenderKey);
        else
            writer.WriteNull("senderkey");
    }

    public int Serialize(Lorrenix.Infrastructure.Persistence.Documents.TransmissionDataDocument entity, BsonSpanWriter writer)
    {
        // Records where the length prefix goes, to be filled in by EndDocument.
        var sizePos = writer.BeginDocument();
        if (entity.ProgressiveId != null)
            writer.WriteString("progressiveid", entity.ProgressiveId);
        else
            writer.WriteNull("progressiveid");
        
        if (entity.Format != null)
            writer.WriteString("format", entity.Format);
        else
            writer.WriteNull("format");
        
        if (entity.DestinationCode != null)
            writer.WriteString("destinationcode", entity.DestinationCode);
        else
            writer.WriteNull("destinationcode");
        
        if (entity.PecDestination != null)
            writer.WriteString("pecdestination", entity.PecDestination);
        else
            writer.WriteNull("pecdestination");
        
        if (entity.SenderKey != null)
            writer.WriteString("senderkey", entity.SenderKey);
        else
            writer.WriteNull("senderkey");
        // Back-fills the size at sizePos and ends the document; it must come after the last
        // element.
        writer.EndDocument(sizePos);
        // The writer position after closing, which is the document size only if writing began at
        // zero.
        return writer.Position;
    }

    public Lorrenix.Infrastructure.Persistence.Documents.TransmissionDataDocument Deserialize(ref BsonSpanReader reader)
    {
        // All locals start null, so any key missing from the stored document leaves its property
        // null.
        string? _progressiveid = default;
        string? _format = default;
        string? _destinationcode = default;
        string? _pecdestination = default;
        string? _senderkey = default;

        var size = reader.ReadDocumentSize();
        // The size prefix counts its own four bytes, which are already read: size 90 at offset 0
        // leaves the reader at 4, so endPos = 4 + 90 - 4 = 90.
        var endPos = reader.Position + size - 4;
        while (reader.Position < endPos)
        {
            var bsonType = reader.ReadBsonType();
            if (bsonType == BsonType.EndOfDocument)
                break;

            var name = reader.ReadElementHeader();
            switch (name)
            {
                case "progressiveid":
                    // A BSON null has no payload, so the type is checked before ReadString is
                    // called; each case below relies on the same guard.
                    _progressiveid = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "format":
                    _format = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "destinationcode":
                    _destinationcode = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "pecdestination":
                    _pecdestination = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                case "senderkey":
                    _senderkey = bsonType == BsonType.Null ? null 
                            : reader.ReadString();
                    break;
                default:
                    // Unknown keys are skipped by BSON type, so the scan stays aligned on the next
                    // element.
                    reader.SkipValue(bsonType);
                    break;
            }
        }

        // The null-forgiving operators only quiet the compiler; each string arrives as read, null
        // included.
        return new Lorrenix.Infrastructure.Persistence.Documents.TransmissionDataDocument
        {
            ProgressiveId = _progressiveid!,
            Format = _format!,
            DestinationCode = _destinationcode!,
            PecDestination = _pecdestination!, // Nullable
            SenderKey = _senderkey!,
        };
    }
}
