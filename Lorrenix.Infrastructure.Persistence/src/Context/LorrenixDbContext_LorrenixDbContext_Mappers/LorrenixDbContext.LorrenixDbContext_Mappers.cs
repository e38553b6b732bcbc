/*
 * Maps two persistence document types, products and purchase invoices, to and from BSON for the
 * BLite store, with one mapper class for each type. Each mapper's Serialize opens a top-level
 * document and writes every field under a fixed lowercase key. SerializeFields writes the same
 * fields without opening a document, so a parent mapper can embed them. Deserialize walks the
 * elements by key, skips unknown ones, and builds the document once the loop ends. Ids pass
 * through a per-mapper converter, both for the stored _id string and for index keys. The purchase
 * invoice mapper hands its supplier subdocument and each line to other mappers, calling their
 * SerializeFields and ref Deserialize so the shared writer or reader advances in place.
 */
using System;
using System.Buffers;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using BLite.Bson;
using BLite.Core;
using BLite.Core.Collections;
using BLite.Core.Metadata;
using BLite.Core.CDC;
using BLite.Core.GDPR;
using BLite.Core.Storage;
using BLite.Core.Indexing;
using BLite.Core.Query;
using BLite.Core.Query.Fluent;
using BLite.Core.Transactions;
using BLite.Core.Schema;
using BLite.Core.Query.Converters;
using Lorrenix.Infrastructure.Persistence;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{
    /// <summary>
    /// Mapper for product documents keyed by ProductId; it declares no personal data fields and
    /// stores documents in the collection named by CollectionName.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_ProductDocumentMapper : DocumentMapperBase<Lorrenix.Domain.Catalog.ProductId, Lorrenix.Infrastructure.Persistence.Documents.ProductDocument>
    {
        /// <summary>B-Like Personal Data Declarations (GDPR).</summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = Array.Empty<PersonalDataField>();
        /// <summary>
        /// No product field is declared personal, so no timestamp field is named either; the
        /// purchase invoice mapper below names CreatedAt instead.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = null;
        /// <summary>
        /// One converter serves four places: the _id written by both serializers, the _id read in
        /// Deserialize, and both index key methods. All four therefore share one string form of the
        /// id, and changing the converter changes how existing stored ids and index keys are read.
        /// </summary>
        private readonly ProductIdConverter _idConverter = new ProductIdConverter();
        
        /// <summary>
        /// Zero-reflection serialization for ProductDocument.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.ProductDocument entity, ref BsonSpanWriter writer)
        {
            // Id - Id
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            
            // CategoryId - CategoryId
            if (entity.CategoryId != null)
                writer.WriteString("categoryid", entity.CategoryId);
            else
                writer.WriteNull("categoryid");
            // Name - Name
            if (entity.Name != null)
                writer.WriteString("name", entity.Name);
            else
                writer.WriteNull("name");
            // Description - Description
            if (entity.Description != null)
                writer.WriteString("description", entity.Description);
            else
                writer.WriteNull("description");
            // UnitOfMeasure - UnitOfMeasure
            if (entity.UnitOfMeasure != null)
                writer.WriteString("unitofmeasure", entity.UnitOfMeasure);
            else
                writer.WriteNull("unitofmeasure");
            
            // DefaultUnitPrice - DefaultUnitPrice
            writer.WriteDecimal128("defaultunitprice", entity.DefaultUnitPrice);
            
            // Currency - Currency
            if (entity.Currency != null)
                writer.WriteString("currency", entity.Currency);
            else
                writer.WriteNull("currency");
            
            // VatRate - VatRate
            writer.WriteDecimal128("vatrate", entity.VatRate);
            
            // VatNature - VatNature
            if (entity.VatNature != null)
                writer.WriteString("vatnature", entity.VatNature);
            else
                writer.WriteNull("vatnature");
            // DefaultDiscountPercent - DefaultDiscountPercent
            if (entity.DefaultDiscountPercent.HasValue)
                writer.WriteDecimal128("defaultdiscountpercent", entity.DefaultDiscountPercent.Value);
            else
                writer.WriteNull("defaultdiscountpercent");
            // InternalCode - InternalCode
            if (entity.InternalCode != null)
                writer.WriteString("internalcode", entity.InternalCode);
            else
                writer.WriteNull("internalcode");
            
            // IsArchived - IsArchived
            writer.WriteBoolean("isarchived", entity.IsArchived);
            
            // DefaultDurationMinutes - DefaultDurationMinutes
            if (entity.DefaultDurationMinutes.HasValue)
                writer.WriteInt32("defaultdurationminutes", entity.DefaultDurationMinutes.Value);
            else
                writer.WriteNull("defaultdurationminutes");
            // Embedding - Embedding
            if (entity.Embedding != null)
            {
                // Embedding is written only when non-null; otherwise a BSON null is stored. The
                // marker returned by BeginArray must be passed to the matching EndArray below.
                var arrayMarker = writer.BeginArray("embedding");
                var index = 0;
                foreach (var item in entity.Embedding)
                {
                    // Each element takes the running index as its key, so three floats are written
                    // under keys 0, 1 and 2; each float is widened to double, which keeps its
                    // value exactly.
                    writer.WriteArrayDouble(index, item);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            else
            {
                // On read, this null leaves the embedding list empty, so a null Embedding comes
                // back as an empty array rather than null.
                writer.WriteNull("embedding");
            }
        }
        
        
        
        /// <summary>
        /// Must stay equal to CollectionNameStatic at the end of the class; both return the same
        /// literal.
        /// </summary>
        public override string CollectionName => "productdocuments";

        /// <summary>
        /// Writes the whole product as a top-level document. Its field steps repeat SerializeFields
        /// one for one, so a field added or renamed there must also change here and in the
        /// Deserialize switch.
        /// </summary>
        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.ProductDocument entity, BsonSpanWriter writer)
        {
            // The returned position is handed to EndDocument at the end to close this document;
            // the argument 14 equals the number of top-level fields written below.
            var sizePos = writer.BeginDocumentWithOffsets(14);
            // Id - Id
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            
            // CategoryId - CategoryId
            if (entity.CategoryId != null)
                writer.WriteString("categoryid", entity.CategoryId);
            else
                writer.WriteNull("categoryid");
            // Name - Name
            if (entity.Name != null)
                writer.WriteString("name", entity.Name);
            else
                writer.WriteNull("name");
            // Description - Description
            if (entity.Description != null)
                writer.WriteString("description", entity.Description);
            else
                writer.WriteNull("description");
            // UnitOfMeasure - UnitOfMeasure
            if (entity.UnitOfMeasure != null)
                writer.WriteString("unitofmeasure", entity.UnitOfMeasure);
            else
                writer.WriteNull("unitofmeasure");
            
            // DefaultUnitPrice - DefaultUnitPrice
            writer.WriteDecimal128("defaultunitprice", entity.DefaultUnitPrice);
            
            // Currency - Currency
            if (entity.Currency != null)
                writer.WriteString("currency", entity.Currency);
            else
                writer.WriteNull("currency");
            
            // VatRate - VatRate
            writer.WriteDecimal128("vatrate", entity.VatRate);
            
            // VatNature - VatNature
            if (entity.VatNature != null)
                writer.WriteString("vatnature", entity.VatNature);
            else
                writer.WriteNull("vatnature");
            // DefaultDiscountPercent - DefaultDiscountPercent
            if (entity.DefaultDiscountPercent.HasValue)
                writer.WriteDecimal128("defaultdiscountpercent", entity.DefaultDiscountPercent.Value);
            else
                writer.WriteNull("defaultdiscountpercent");
            // InternalCode - InternalCode
            if (entity.InternalCode != null)
                writer.WriteString("internalcode", entity.InternalCode);
            else
                writer.WriteNull("internalcode");
            
            // IsArchived - IsArchived
            writer.WriteBoolean("isarchived", entity.IsArchived);
            
            // DefaultDurationMinutes - DefaultDurationMinutes
            if (entity.DefaultDurationMinutes.HasValue)
                writer.WriteInt32("defaultdurationminutes", entity.DefaultDurationMinutes.Value);
            else
                writer.WriteNull("defaultdurationminutes");
            // Embedding - Embedding
            if (entity.Embedding != null)
            {
                var arrayMarker = writer.BeginArray("embedding");
                var index = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(index, item);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            else
            {
                writer.WriteNull("embedding");
            }
            // Closes the top-level document; the embedding array must already be closed by this
            // point.
            writer.EndDocument(sizePos);
            // Returns the writer position after closing, which equals the bytes written when the
            // writer started at position 0.
            return writer.Position;
        }
            
        /// <summary>
        /// Reads a product from the reader's current position and advances that same reader past
        /// it, which is why this overload takes the reader by ref. Values are gathered in locals
        /// and the document is built after the loop, so field order in the stored bytes does not
        /// matter.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.ProductDocument Deserialize(ref BsonSpanReader reader)
        {
            // Each local starts at its default and keeps it if its key never appears in the stored
            // document.
            Lorrenix.Domain.Catalog.ProductId? id_out = default;
            string? categoryid_out = default;
            string? name_out = default;
            string? description_out = default;
            string? unitofmeasure_out = default;
            decimal? defaultunitprice_out = default;
            string? currency_out = default;
            decimal? vatrate_out = default;
            string? vatnature_out = default;
            decimal? defaultdiscountpercent_out = default;
            string? internalcode_out = default;
            bool? isarchived_out = default;
            int? defaultdurationminutes_out = default;
            // Starts empty rather than null, so a document with no embedding field, or a null one,
            // yields an empty array.
            var embedding_out = new List<float>();

            var size = reader.ReadDocumentSize();
            // A BSON length prefix counts its own four bytes, so the document ends size - 4 bytes
            // after the prefix. For a size of 40 read at position 100, the reader is then at 104
            // and end is 104 + 40 - 4 = 140.
            var end = reader.Position + size - 4;
            
            while (reader.Position < end)
            {
                var bsonType = reader.ReadBsonType();
                // EndOfDocument is the type of the terminating zero byte, so reaching it ends the
                // loop even before end.
                if (bsonType == BsonType.EndOfDocument)
                    break;

                // The element name selects the field; keys are the lowercase names the serializers
                // write, and the switch matches them exactly and case-sensitively.
                var name = reader.ReadElementHeader();
                switch (name)
                {
            case "_id":
                // The _id is read as a string with no null branch and turned back into a ProductId
                // by the same converter the serializers used.
                id_out = _idConverter.ConvertFromProvider(reader.ReadString());
                break;
            case "categoryid":
                // A BSON null carries no payload, so nothing is read and the field becomes null;
                // otherwise the string value is consumed.
                if (bsonType == BsonType.Null) categoryid_out = null;
                else
                    categoryid_out = reader.ReadString();
                break;
            case "name":
                if (bsonType == BsonType.Null) name_out = null;
                else
                    name_out = reader.ReadString();
                break;
            case "description":
                if (bsonType == BsonType.Null) description_out = null;
                else
                    description_out = reader.ReadString();
                break;
            case "unitofmeasure":
                if (bsonType == BsonType.Null) unitofmeasure_out = null;
                else
                    unitofmeasure_out = reader.ReadString();
                break;
            case "defaultunitprice":
                // DefaultUnitPrice is non-nullable, so this case has no null branch; a missing key
                // later becomes 0 through GetValueOrDefault.
                defaultunitprice_out = reader.ReadDecimal128();
                break;
            case "currency":
                if (bsonType == BsonType.Null) currency_out = null;
                else
                    currency_out = reader.ReadString();
                break;
            case "vatrate":
                vatrate_out = reader.ReadDecimal128();
                break;
            case "vatnature":
                if (bsonType == BsonType.Null) vatnature_out = null;
                else
                    vatnature_out = reader.ReadString();
                break;
            case "defaultdiscountpercent":
                // A null leaves the nullable decimal empty, mirroring how the serializers write a
                // DefaultDiscountPercent without a value.
                if (bsonType == BsonType.Null) defaultdiscountpercent_out = default;
                else
                    defaultdiscountpercent_out = reader.ReadDecimal128();
                break;
            case "internalcode":
                if (bsonType == BsonType.Null) internalcode_out = null;
                else
                    internalcode_out = reader.ReadString();
                break;
            case "isarchived":
                // A missing isarchived key leaves this null, which becomes false when the document
                // is built.
                isarchived_out = reader.ReadBoolean();
                break;
            case "defaultdurationminutes":
                if (bsonType == BsonType.Null) defaultdurationminutes_out = default;
                else
                    defaultdurationminutes_out = reader.ReadInt32Coerced(bsonType);
                break;
                    case "embedding":
                        // A stored null ends this case with the list still empty.
                        if (bsonType == BsonType.Null)
                            break;
                            
                        var arrSize = reader.ReadDocumentSize();
                        // The array is sized like a document: for a size of 29 read at position
                        // 200, the reader is at 204 and arrEnd is 204 + 29 - 4 = 229.
                        var arrEnd = reader.Position + arrSize - 4;
                        while (reader.Position < arrEnd)
                        {
                            var itemType = reader.ReadBsonType();
                            if (itemType == BsonType.EndOfDocument) break;
                            // Array keys are the element indexes and are skipped, so item order
                            // comes from byte order alone.
                            reader.SkipArrayKey();
                                
                                // Values are read as doubles according to the item type and
                                // narrowed to float, so floats written by the serializers come
                                // back unchanged. A second embedding key would append to the same
                                // list.
                                float coerced = (float)reader.ReadDoubleCoerced(itemType);embedding_out.Add(coerced);
                        }
                        break;
                    default:
                        // Unknown keys are skipped according to their type, so documents with
                        // extra fields still load and the loop stays aligned on the next element.
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            // Missing non-nullable fields take their type defaults here: a document without
            // vatrate gives VatRate 0, and one without isarchived gives false. When a scalar key
            // occurs twice, the later value wins.
            return new Lorrenix.Infrastructure.Persistence.Documents.ProductDocument { Id = id_out!, CategoryId = categoryid_out, Name = name_out, Description = description_out, UnitOfMeasure = unitofmeasure_out, DefaultUnitPrice = defaultunitprice_out.GetValueOrDefault(), Currency = currency_out, VatRate = vatrate_out.GetValueOrDefault(), VatNature = vatnature_out, DefaultDiscountPercent = defaultdiscountpercent_out, InternalCode = internalcode_out, IsArchived = isarchived_out.GetValueOrDefault(), DefaultDurationMinutes = defaultdurationminutes_out, Embedding = embedding_out.ToArray() };
        }
        
        /// <summary>
        /// The base class requires this override; it forwards to the ref overload, which nested
        /// callers use directly.
        /// </summary>
        public override Lorrenix.Infrastructure.Persistence.Documents.ProductDocument Deserialize(BsonSpanReader reader) {
            return Deserialize(ref reader);
        }
        
        public override Lorrenix.Domain.Catalog.ProductId GetId(Lorrenix.Infrastructure.Persistence.Documents.ProductDocument entity) => entity.Id;

        /// <summary>
        /// Writes straight to the document's Id property, with no conversion.
        /// </summary>
        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.ProductDocument entity, Lorrenix.Domain.Catalog.ProductId id) => entity.Id = id;
        
        /// <summary>
        /// Index keys hold the same converted string as the stored _id, so FromIndexKey can read
        /// them back with As&lt;string&gt;.
        /// </summary>
        public override IndexKey ToIndexKey(Lorrenix.Domain.Catalog.ProductId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));

        /// <summary>
        /// Converts an untyped <see cref="IndexKey"/> back to the entity's typed id.
        /// </summary>
        public override Lorrenix.Domain.Catalog.ProductId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());

        /// <summary>B-Like Lazy Static Routing Hooks.</summary>
        public static string CollectionNameStatic => "productdocuments";
    }

    
    /// <summary>
    /// Mapper for purchase invoices keyed by PurchaseInvoiceId; it embeds a supplier snapshot and a
    /// list of lines through their own mappers.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceDocumentMapper : DocumentMapperBase<Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId, Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument>
    {
        /// <summary>B-Like Personal Data Declarations (GDPR).</summary>
        public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = new PersonalDataField[] {
            new PersonalDataField("CreatedAt", DataSensitivity.Personal, isTimestamp: true, bsonName: "createdat")
        };
        /// <summary>
        /// Names the CreatedAt property declared above as the personal data timestamp; its bsonName
        /// createdat must match the key the serializers write.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = "CreatedAt";
        /// <summary>
        /// As in the product mapper, this converter is shared by the _id field and the index keys,
        /// so all of them use one string form of the id.
        /// </summary>
        private readonly PurchaseInvoiceIdConverter _idConverter = new PurchaseInvoiceIdConverter();
        
        /// <summary>
        /// Zero-reflection serialization for PurchaseInvoiceDocument.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument entity, ref BsonSpanWriter writer)
        {
            // Id - Id
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            
            // CompanyId - CompanyId
            if (entity.CompanyId != null)
                writer.WriteString("companyid", entity.CompanyId);
            else
                writer.WriteNull("companyid");
            // Status - Status
            if (entity.Status != null)
                writer.WriteString("status", entity.Status);
            else
                writer.WriteNull("status");
            // SupplierId - SupplierId
            if (entity.SupplierId != null)
                writer.WriteString("supplierid", entity.SupplierId);
            else
                writer.WriteNull("supplierid");
            // SupplierDocumentNumber - SupplierDocumentNumber
            if (entity.SupplierDocumentNumber != null)
                writer.WriteString("supplierdocumentnumber", entity.SupplierDocumentNumber);
            else
                writer.WriteNull("supplierdocumentnumber");
            
            // IssueDate - IssueDate
            writer.WriteDateOnly("issuedate", entity.IssueDate);
            // ReceiptDate - ReceiptDate
            if (entity.ReceiptDate.HasValue)
                writer.WriteDateOnly("receiptdate", entity.ReceiptDate.Value);
            else
                writer.WriteNull("receiptdate");
            // Currency - Currency
            if (entity.Currency != null)
                writer.WriteString("currency", entity.Currency);
            else
                writer.WriteNull("currency");
            
            // CreatedAt - CreatedAt
            writer.WriteDateTime("createdat", entity.CreatedAt);
            // Supplier - Supplier
            if (entity.Supplier != null)
            {
                // The supplier goes into a subdocument opened here. The nested mapper's
                // SerializeFields writes only its fields into it, because the header is already
                // open, and the marker then closes the subdocument.
                var docMarker = writer.BeginDocument("supplier");
                var nestedmapper_Supplier = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                // The writer is passed by ref, so the nested mapper advances this same writer and
                // the next field follows the supplier.
                nestedmapper_Supplier.SerializeFields(entity.Supplier, ref writer);
                writer.EndDocument(docMarker);
            }
            else
            {
                writer.WriteNull("supplier");
            }
            // OriginalXml - OriginalXml
            if (entity.OriginalXml != null)
                writer.WriteString("originalxml", entity.OriginalXml);
            else
                writer.WriteNull("originalxml");
            // ImportSource - ImportSource
            if (entity.ImportSource != null)
                writer.WriteString("importsource", entity.ImportSource);
            else
                writer.WriteNull("importsource");
            // Lines - Lines
            {
                // Lines has no null branch: it is always written as an array, empty when there are
                // no lines, and iterating it requires Lines to be non-null.
                var arrayMarker = writer.BeginArray("lines");
                var index = 0;
                foreach (var item in entity.Lines)
                {
                    // Each line becomes a subdocument keyed by its index, filled by the line
                    // mapper and closed with the marker returned here.
                    var docMarker = writer.BeginArrayDocument(index);
                    var nestedmapper_Lines = new Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceLineDocumentMapper();
                    nestedmapper_Lines.SerializeFields(item, ref writer);
                    writer.EndDocument(docMarker);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            // Embedding - Embedding
            if (entity.Embedding != null)
            {
                // Same layout as the product embedding: floats widened to double under index keys.
                var arrayMarker = writer.BeginArray("embedding");
                var index = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(index, item);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            else
            {
                // As for products, this null is read back as an empty embedding array.
                writer.WriteNull("embedding");
            }
        }
        
        
        
        /// <summary>
        /// Must stay equal to CollectionNameStatic at the end of this class.
        /// </summary>
        public override string CollectionName => "purchaseinvoicedocuments";

        /// <summary>
        /// Repeats SerializeFields inside a top-level document; keep both methods and the
        /// Deserialize switch in step.
        /// </summary>
        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument entity, BsonSpanWriter writer)
        {
            // As in the product mapper, the argument 14 equals the number of top-level fields
            // written below.
            var sizePos = writer.BeginDocumentWithOffsets(14);
            // Id - Id
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            
            // CompanyId - CompanyId
            if (entity.CompanyId != null)
                writer.WriteString("companyid", entity.CompanyId);
            else
                writer.WriteNull("companyid");
            // Status - Status
            if (entity.Status != null)
                writer.WriteString("status", entity.Status);
            else
                writer.WriteNull("status");
            // SupplierId - SupplierId
            if (entity.SupplierId != null)
                writer.WriteString("supplierid", entity.SupplierId);
            else
                writer.WriteNull("supplierid");
            // SupplierDocumentNumber - SupplierDocumentNumber
            if (entity.SupplierDocumentNumber != null)
                writer.WriteString("supplierdocumentnumber", entity.SupplierDocumentNumber);
            else
                writer.WriteNull("supplierdocumentnumber");
            
            // IssueDate - IssueDate
            writer.WriteDateOnly("issuedate", entity.IssueDate);
            // ReceiptDate - ReceiptDate
            if (entity.ReceiptDate.HasValue)
                writer.WriteDateOnly("receiptdate", entity.ReceiptDate.Value);
            else
                writer.WriteNull("receiptdate");
            // Currency - Currency
            if (entity.Currency != null)
                writer.WriteString("currency", entity.Currency);
            else
                writer.WriteNull("currency");
            
            // CreatedAt - CreatedAt
            writer.WriteDateTime("createdat", entity.CreatedAt);
            // Supplier - Supplier
            if (entity.Supplier != null)
            {
                var docMarker = writer.BeginDocument("supplier");
                var nestedmapper_Supplier = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                nestedmapper_Supplier.SerializeFields(entity.Supplier, ref writer);
                writer.EndDocument(docMarker);
            }
            else
            {
                writer.WriteNull("supplier");
            }
            // OriginalXml - OriginalXml
            if (entity.OriginalXml != null)
                writer.WriteString("originalxml", entity.OriginalXml);
            else
                writer.WriteNull("originalxml");
            // ImportSource - ImportSource
            if (entity.ImportSource != null)
                writer.WriteString("importsource", entity.ImportSource);
            else
                writer.WriteNull("importsource");
            // Lines - Lines
            {
                var arrayMarker = writer.BeginArray("lines");
                var index = 0;
                foreach (var item in entity.Lines)
                {
                    var docMarker = writer.BeginArrayDocument(index);
                    var nestedmapper_Lines = new Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceLineDocumentMapper();
                    nestedmapper_Lines.SerializeFields(item, ref writer);
                    writer.EndDocument(docMarker);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            // Embedding - Embedding
            if (entity.Embedding != null)
            {
                var arrayMarker = writer.BeginArray("embedding");
                var index = 0;
                foreach (var item in entity.Embedding)
                {
                    writer.WriteArrayDouble(index, item);
                    index++;
                }
                writer.EndArray(arrayMarker);
            }
            else
            {
                writer.WriteNull("embedding");
            }
            writer.EndDocument(sizePos);
            // Returns the writer position after closing, the byte count when writing started at
            // position 0.
            return writer.Position;
        }
            
        /// <summary>
        /// Takes the reader by ref because it is also called as a nested mapper, and the caller
        /// continues from wherever this method leaves the reader.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument Deserialize(ref BsonSpanReader reader)
        {
            Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId? id_out = default;
            string? companyid_out = default;
            string? status_out = default;
            string? supplierid_out = default;
            string? supplierdocumentnumber_out = default;
            DateOnly? issuedate_out = default;
            DateOnly? receiptdate_out = default;
            string? currency_out = default;
            DateTime? createdat_out = default;
            // Stays null when the supplier key is missing or stored as null.
            Lorrenix.Infrastructure.Persistence.Documents.PartySnapshotDocument? supplier_out = default;
            string? originalxml_out = default;
            string? importsource_out = default;
            // Starts empty, so a document without lines yields an empty list; the list itself
            // becomes the Lines value.
            var lines_out = new List<Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceLineDocument>();
            var embedding_out = new List<float>();

            var size = reader.ReadDocumentSize();
            // Same size arithmetic as the product reader: the prefix counts its own four bytes.
            var end = reader.Position + size - 4;
            
            while (reader.Position < end)
            {
                var bsonType = reader.ReadBsonType();
                if (bsonType == BsonType.EndOfDocument)
                    break;

                var name = reader.ReadElementHeader();
                switch (name)
                {
            case "_id":
                id_out = _idConverter.ConvertFromProvider(reader.ReadString());
                break;
            case "companyid":
                if (bsonType == BsonType.Null) companyid_out = null;
                else
                    companyid_out = reader.ReadString();
                break;
            case "status":
                if (bsonType == BsonType.Null) status_out = null;
                else
                    status_out = reader.ReadString();
                break;
            case "supplierid":
                if (bsonType == BsonType.Null) supplierid_out = null;
                else
                    supplierid_out = reader.ReadString();
                break;
            case "supplierdocumentnumber":
                if (bsonType == BsonType.Null) supplierdocumentnumber_out = null;
                else
                    supplierdocumentnumber_out = reader.ReadString();
                break;
            case "issuedate":
                // IssueDate has no null branch; a missing key ends as default(DateOnly), January 1
                // of year 1.
                issuedate_out = reader.ReadDateOnly();
                break;
            case "receiptdate":
                // ReceiptDate is nullable, so a stored null leaves it empty, matching the
                // serializers.
                if (bsonType == BsonType.Null) receiptdate_out = default;
                else
                    receiptdate_out = reader.ReadDateOnly();
                break;
            case "currency":
                if (bsonType == BsonType.Null) currency_out = null;
                else
                    currency_out = reader.ReadString();
                break;
            case "createdat":
                // A missing createdat ends as default(DateTime), which is DateTime.MinValue.
                createdat_out = reader.ReadDateTime();
                break;
            case "supplier":
                // A stored null has no payload to skip, so the case ends here with supplier_out
                // null.
                if (bsonType == BsonType.Null)
                {
                    supplier_out = null;
                    break;
                }
                {
                    var nestedmapper_Supplier = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                    // The nested mapper reads its own size prefix from the shared reader and,
                    // through the ref, leaves it at the element after the supplier subdocument.
                    supplier_out = nestedmapper_Supplier.Deserialize(ref reader);
                }
                break;
            case "originalxml":
                if (bsonType == BsonType.Null) originalxml_out = null;
                else
                    originalxml_out = reader.ReadString();
                break;
            case "importsource":
                if (bsonType == BsonType.Null) importsource_out = null;
                else
                    importsource_out = reader.ReadString();
                break;
                    case "lines":
                        var docSize = reader.ReadDocumentSize();
                        // The lines array uses the same size arithmetic; each item is a
                        // subdocument rather than a scalar.
                        var docEnd = reader.Position + docSize - 4;
                        while (reader.Position < docEnd)
                        {
                            var subType = reader.ReadBsonType();
                            if (subType == BsonType.EndOfDocument) break;
                            // The index key is skipped, and the line mapper then reads the
                            // subdocument from the reader's current position.
                            reader.SkipArrayKey();
                                var nestedmapper_Lines = new Lorrenix_Infrastructure_Persistence_Documents_PurchaseInvoiceLineDocumentMapper();
                                // Lines are appended in stored order; a second lines key would
                                // append to the same list.
                                var itemValue = nestedmapper_Lines.Deserialize(ref reader);lines_out.Add(itemValue);
                        }
                        break;
                    case "embedding":
                        if (bsonType == BsonType.Null)
                            break;
                            
                        var arrSize = reader.ReadDocumentSize();
                        var arrEnd = reader.Position + arrSize - 4;
                        while (reader.Position < arrEnd)
                        {
                            var itemType = reader.ReadBsonType();
                            if (itemType == BsonType.EndOfDocument) break;
                            reader.SkipArrayKey();
                                
                                float coerced = (float)reader.ReadDoubleCoerced(itemType);embedding_out.Add(coerced);
                        }
                        break;
                    default:
                        // Unknown keys are skipped according to their type, keeping the loop
                        // aligned on the next element.
                        reader.SkipValue(bsonType);
                        break;
                }
            }

            // Missing IssueDate and CreatedAt take their type defaults. Lines receives the list
            // built above, and Embedding receives an array copy of its list.
            return new Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument { Id = id_out!, CompanyId = companyid_out, Status = status_out, SupplierId = supplierid_out, SupplierDocumentNumber = supplierdocumentnumber_out, IssueDate = issuedate_out.GetValueOrDefault(), ReceiptDate = receiptdate_out, Currency = currency_out, CreatedAt = createdat_out.GetValueOrDefault(), Supplier = supplier_out, OriginalXml = originalxml_out, ImportSource = importsource_out, Lines = lines_out, Embedding = embedding_out.ToArray() };
        }
        
        /// <summary>
        /// The base class requires this override; it forwards to the ref overload.
        /// </summary>
        public override Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument Deserialize(BsonSpanReader reader) {
            return Deserialize(ref reader);
        }
        
        public override Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId GetId(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument entity) => entity.Id;

        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.PurchaseInvoiceDocument entity, Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId id) => entity.Id = id;
        
        /// <summary>
        /// Index keys carry the converted id string, the same value stored as _id, and FromIndexKey
        /// reverses it through the same converter.
        /// </summary>
        public override IndexKey ToIndexKey(Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId id) => IndexKey.Create(_idConverter.ConvertToProvider(id));

        /// <summary>
        /// Converts an untyped <see cref="IndexKey"/> back to the entity's typed id.
        /// </summary>
        public override Lorrenix.Domain.PurchaseInvoices.PurchaseInvoiceId FromIndexKey(IndexKey key) => _idConverter.ConvertFromProvider(key.As<string>());

        /// <summary>B-Like Lazy Static Routing Hooks.</summary>
        public static string CollectionNameStatic => "purchaseinvoicedocuments";
    }

}
