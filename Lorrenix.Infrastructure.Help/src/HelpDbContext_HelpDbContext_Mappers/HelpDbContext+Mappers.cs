/*
 * Converts help chunks and guide documents to and from BSON, one mapper class per entity, both
 * built on StringMapperBase with a string key. Serialize opens a document, writes every field in a
 * fixed order and closes it, while SerializeFields writes the same fields without opening or
 * closing one. Deserialize walks the document's elements by name until the end, filling locals,
 * and only then builds the entity. The keys written ("_id", "section", "embedding" and so on) must
 * match those read back and those used by the filter classes.
 */
#pragma warning disable CS0618
#pragma warning disable CS1573
#pragma warning disable CA1822
#nullable enable
using BLite.Core.Collections;
using BLite.Core.GDPR;
using BLite.Core.Indexing;
using BLite.Core.Metadata;
using BLite.Core.Query;
using BLite.Core.Storage;
using BLite.Core.Transactions;
using BLite.Bson;
using BLite.Core.CDC;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lorrenix.Infrastructure.Help.HelpDbContext_HelpDbContext_Mappers
{
    /// <summary>
    /// Maps HelpChunk to the "helpchunks" collection, with Id as the string key stored under "_id"
    /// and six other fields, the last being a float array.
    /// </summary>
    public class Lorrenix_Infrastructure_Help_HelpChunkMapper : StringMapperBase<Lorrenix.Infrastructure.Help.HelpChunk>
    {
        /// <summary>Collection name for this entity type.</summary>
        public override string CollectionName => "helpchunks";
        
        /// <summary>Serialize only user-defined field properties (used internally by Serialize).</summary>
        public void SerializeFields(Lorrenix.Infrastructure.Help.HelpChunk entity, ref BsonSpanWriter writer)
        {
            // Id is written with no null branch, unlike the string fields after it.
            writer.WriteString("_id", entity.Id);
            // A null string is written as an explicit BSON null rather than being left out, so
            // every field is present in each stored document.
            if (entity.Section != null)
                writer.WriteString("section", entity.Section);
            else
                writer.WriteNull("section");
            if (entity.Title != null)
                writer.WriteString("title", entity.Title);
            else
                writer.WriteNull("title");
            if (entity.SourceFile != null)
                writer.WriteString("sourcefile", entity.SourceFile);
            else
                writer.WriteNull("sourcefile");
            if (entity.Anchor != null)
                writer.WriteString("anchor", entity.Anchor);
            else
                writer.WriteNull("anchor");
            if (entity.Content != null)
                writer.WriteString("content", entity.Content);
            else
                writer.WriteNull("content");
            {
                // The embedding is written as a BSON array and the matching EndArray call closes
                // it; a float vector of length n becomes n double elements.
                var _arrStart = writer.BeginArray("embedding");
                int _i = 0;
                // Embedding is enumerated directly, so it must be non-null when this runs.
                foreach (var _item in entity.Embedding)
                {
                    // The running index _i is the array key, so elements get keys 0, 1, 2 in
                    // order, as BSON arrays require, and each float is widened to double.
                    writer.WriteArrayDouble(_i, _item);
                    _i++;
                }
                writer.EndArray(_arrStart);
            }
        }
        
        /// <summary>Serializes a Lorrenix.Infrastructure.Help.HelpChunk to BSON format.</summary>
        public override int Serialize(Lorrenix.Infrastructure.Help.HelpChunk entity, BsonSpanWriter writer)
        {
            // The argument 7 equals the number of top-level fields written below, so adding or
            // removing a field means changing it too.
            var sizePos = writer.BeginDocumentWithOffsets(7);
            writer.WriteString("_id", entity.Id);
            if (entity.Section != null)
                writer.WriteString("section", entity.Section);
            else
                writer.WriteNull("section");
            if (entity.Title != null)
                writer.WriteString("title", entity.Title);
            else
                writer.WriteNull("title");
            if (entity.SourceFile != null)
                writer.WriteString("sourcefile", entity.SourceFile);
            else
                writer.WriteNull("sourcefile");
            if (entity.Anchor != null)
                writer.WriteString("anchor", entity.Anchor);
            else
                writer.WriteNull("anchor");
            if (entity.Content != null)
                writer.WriteString("content", entity.Content);
            else
                writer.WriteNull("content");
            {
                var _arrStart = writer.BeginArray("embedding");
                int _i = 0;
                foreach (var _item in entity.Embedding)
                {
                    writer.WriteArrayDouble(_i, _item);
                    _i++;
                }
                writer.EndArray(_arrStart);
            }
            writer.EndDocument(sizePos);
            // Returns the writer's position after EndDocument has closed the document and filled
            // in its size.
            return writer.Position;
        }
        
        /// <summary>Deserializes a Lorrenix.Infrastructure.Help.HelpChunk from BSON format.</summary>
        /// <param name="reader">A span-based BSON reader.</param>
        public Lorrenix.Infrastructure.Help.HelpChunk Deserialize(ref BsonSpanReader reader)
        {
            // Each field starts as null and the list starts empty, so a field missing from the
            // stored document yields null, or an empty Embedding array.
            var _idx_Id = default(string);
            var _idx_Section = default(string);
            var _idx_Title = default(string);
            var _idx_SourceFile = default(string);
            var _idx_Anchor = default(string);
            var _idx_Content = default(string);
            var _lst_Embedding = new List<float>();
            var _startPos = reader.Position;
            var _docSize = reader.ReadDocumentSize();
            // The BSON size counts its own four bytes, so start plus size is the first byte past
            // the document: an empty document at offset 0 has size 5, and its end is 5.
            var _docEnd = _startPos + _docSize;
            
            while (reader.Position < _docEnd)
            {
                var _bsonType = reader.ReadBsonType();
                // A type byte of 0 is the document's terminator, so the loop stops there even
                // before reaching _docEnd.
                if (_bsonType == 0) break; // EndOfDocument
                
                var _name = reader.ReadElementHeader();
                // Matching is by field name, not position, so the fields can be read in any order;
                // if a name repeats, the last string value wins.
                switch (_name)
                {
                    case "_id":
                        // A BSON null carries no value bytes, so nothing is read and the local
                        // stays null.
                        if (_bsonType == BsonType.Null)
                            _idx_Id = null!;
                        else
                        _idx_Id = reader.ReadString();
                        break;
                    case "section":
                        if (_bsonType == BsonType.Null)
                            _idx_Section = null!;
                        else
                        _idx_Section = reader.ReadString();
                        break;
                    case "title":
                        if (_bsonType == BsonType.Null)
                            _idx_Title = null!;
                        else
                        _idx_Title = reader.ReadString();
                        break;
                    case "sourcefile":
                        if (_bsonType == BsonType.Null)
                            _idx_SourceFile = null!;
                        else
                        _idx_SourceFile = reader.ReadString();
                        break;
                    case "anchor":
                        if (_bsonType == BsonType.Null)
                            _idx_Anchor = null!;
                        else
                        _idx_Anchor = reader.ReadString();
                        break;
                    case "content":
                        if (_bsonType == BsonType.Null)
                            _idx_Content = null!;
                        else
                        _idx_Content = reader.ReadString();
                        break;
                    case "embedding":
                        var _arrLen_Embedding = reader.ReadDocumentSize();
                        // Position is already past the four length bytes, so they are subtracted
                        // back: an array at offset 100 with length 20 gives Position 104 and end
                        // 104 + 20 - 4 = 120.
                        var _arrEnd_Embedding = reader.Position + _arrLen_Embedding - 4;
                        
                        while (reader.Position < _arrEnd_Embedding)
                        {
                            var _elemType = reader.ReadBsonType();
                            // The array's own terminator ends the loop even before the computed
                            // end.
                            if (_elemType == BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                            // Any numeric element type is accepted and converted to double, then
                            // narrowed to float, so values stored with double precision lose
                            // digits here.
                            var _item = (float)reader.ReadDoubleCoerced(_elemType);
                            // Items are appended to one list, so an "embedding" key appearing
                            // twice would add both arrays' items together.
                            _lst_Embedding.Add(_item);
                        }
                        break;
                    default:
                        // Unknown fields are skipped by their type so the reader stays aligned on
                        // the next element.
                        reader.SkipValue(_bsonType);
                        break;
                }
            }
            
            // The entity is built only after the whole document is read, and the list is copied
            // into an array for Embedding.
            var entity = new Lorrenix.Infrastructure.Help.HelpChunk
            {
                Id = _idx_Id,
                Section = _idx_Section,
                Title = _idx_Title,
                SourceFile = _idx_SourceFile,
                Anchor = _idx_Anchor,
                Content = _idx_Content,
                Embedding = _lst_Embedding.ToArray(),
            };
            return entity;
        }
        /// <summary>
        /// The base class override forwards to the by-ref overload above, which holds the real
        /// parsing.
        /// </summary>
        public override Lorrenix.Infrastructure.Help.HelpChunk Deserialize(BsonSpanReader reader)
        {
            return Deserialize(ref reader);
        }
        
        /// <summary>Gets the document identifier.</summary>
        public override string GetId(Lorrenix.Infrastructure.Help.HelpChunk entity)
        {
            // Returns the same value Serialize writes as "_id".
            return entity.Id;
        }
        
        /// <summary>Sets the document identifier.</summary>
        public override void SetId(Lorrenix.Infrastructure.Help.HelpChunk entity, string id)
        {
            // Writes straight into Id, so the key given here is what the next Serialize stores
            // under "_id".
            entity.Id = id;
        }
        
        // ── GDPR Personal Data Metadata ────────────────────────────────────
        
        /// <summary>
        /// Gets the GDPR personal data field descriptors for this mapper.
        /// </summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
        
        /// <summary>
        /// Gets the BSON field name of the owning timestamp for <c>[EraseAfter]</c> fields,
        /// or <c>null</c> when no <c>[EraseAfter]</c> field is present in this entity.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = null;
        
        /// <summary>Collection name (static access).</summary>
        public static string CollectionNameStatic => "helpchunks";
    }
    
    /// <summary>
    /// Maps GuideDocument to the "guidedocuments" collection, with Path as the string key stored
    /// under "_id" plus two nullable string fields.
    /// </summary>
    public class Lorrenix_Infrastructure_Help_GuideDocumentMapper : StringMapperBase<Lorrenix.Infrastructure.Help.GuideDocument>
    {
        /// <summary>Collection name for this entity type.</summary>
        public override string CollectionName => "guidedocuments";
        
        /// <summary>Serialize only user-defined field properties (used internally by Serialize).</summary>
        public void SerializeFields(Lorrenix.Infrastructure.Help.GuideDocument entity, ref BsonSpanWriter writer)
        {
            // Path, not a field named Id, is stored as "_id", so reads and lookups by key go
            // through Path.
            writer.WriteString("_id", entity.Path);
            if (entity.Title != null)
                writer.WriteString("title", entity.Title);
            else
                writer.WriteNull("title");
            if (entity.Markdown != null)
                writer.WriteString("markdown", entity.Markdown);
            else
                writer.WriteNull("markdown");
        }
        
        /// <summary>Serializes a Lorrenix.Infrastructure.Help.GuideDocument to BSON format.</summary>
        public override int Serialize(Lorrenix.Infrastructure.Help.GuideDocument entity, BsonSpanWriter writer)
        {
            // The argument 3 equals the number of fields written below: _id, title and markdown.
            var sizePos = writer.BeginDocumentWithOffsets(3);
            writer.WriteString("_id", entity.Path);
            if (entity.Title != null)
                writer.WriteString("title", entity.Title);
            else
                writer.WriteNull("title");
            if (entity.Markdown != null)
                writer.WriteString("markdown", entity.Markdown);
            else
                writer.WriteNull("markdown");
            writer.EndDocument(sizePos);
            // Returns the writer's position after EndDocument has closed the document.
            return writer.Position;
        }
        
        /// <summary>Deserializes a Lorrenix.Infrastructure.Help.GuideDocument from BSON format.</summary>
        /// <param name="reader">A span-based BSON reader.</param>
        public Lorrenix.Infrastructure.Help.GuideDocument Deserialize(ref BsonSpanReader reader)
        {
            // Missing fields stay null, since each local starts at default and is only set when
            // its key is found.
            var _idx_Path = default(string);
            var _idx_Title = default(string);
            var _idx_Markdown = default(string);
            var _startPos = reader.Position;
            var _docSize = reader.ReadDocumentSize();
            // As in the chunk mapper, start plus the self-inclusive size gives the byte just past
            // this document.
            var _docEnd = _startPos + _docSize;
            
            while (reader.Position < _docEnd)
            {
                var _bsonType = reader.ReadBsonType();
                // Stops at the terminator byte before _docEnd is reached.
                if (_bsonType == 0) break; // EndOfDocument
                
                var _name = reader.ReadElementHeader();
                switch (_name)
                {
                    case "_id":
                        if (_bsonType == BsonType.Null)
                            _idx_Path = null!;
                        else
                        _idx_Path = reader.ReadString();
                        break;
                    case "title":
                        if (_bsonType == BsonType.Null)
                            _idx_Title = null!;
                        else
                        _idx_Title = reader.ReadString();
                        break;
                    case "markdown":
                        if (_bsonType == BsonType.Null)
                            _idx_Markdown = null!;
                        else
                        _idx_Markdown = reader.ReadString();
                        break;
                    default:
                        // Keys other than these three are skipped by type, so documents with extra
                        // fields still load.
                        reader.SkipValue(_bsonType);
                        break;
                }
            }
            
            // Built after the loop; _id goes back into Path.
            var entity = new Lorrenix.Infrastructure.Help.GuideDocument
            {
                Path = _idx_Path,
                Title = _idx_Title,
                Markdown = _idx_Markdown,
            };
            return entity;
        }
        public override Lorrenix.Infrastructure.Help.GuideDocument Deserialize(BsonSpanReader reader)
        {
            return Deserialize(ref reader);
        }
        
        /// <summary>Gets the document identifier.</summary>
        public override string GetId(Lorrenix.Infrastructure.Help.GuideDocument entity)
        {
            // Path is the key, matching what Serialize writes under "_id".
            return entity.Path;
        }
        
        /// <summary>Sets the document identifier.</summary>
        public override void SetId(Lorrenix.Infrastructure.Help.GuideDocument entity, string id)
        {
            // Sets Path, which the next Serialize stores as "_id".
            entity.Path = id;
        }
        
        // ── GDPR Personal Data Metadata ────────────────────────────────────
        
        /// <summary>
        /// Gets the GDPR personal data field descriptors for this mapper.
        /// </summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
        
        /// <summary>
        /// Gets the BSON field name of the owning timestamp for <c>[EraseAfter]</c> fields,
        /// or <c>null</c> when no <c>[EraseAfter]</c> field is present in this entity.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = null;
        
        /// <summary>Collection name (static access).</summary>
        public static string CollectionNameStatic => "guidedocuments";
    }
}
