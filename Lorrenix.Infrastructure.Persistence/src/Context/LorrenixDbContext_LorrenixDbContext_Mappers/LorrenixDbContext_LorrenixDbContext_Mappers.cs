/*
 * Maps two persisted document types, invoices and catalog categories, to and from BSON for the
 * BLite store, and converts their primary keys for its B-tree index. Each mapper writes every
 * field under a fixed lowercase key, with an explicit null for absent optional values. It reads
 * them back in a loop that dispatches on the key name, so the write side and the read side must
 * agree on every key string. The invoice mapper hands nested objects and array items to other
 * mappers, which write into the same writer or read from the same reader. Identifiers pass through
 * a per-mapper converter both for the stored _id and for index keys, which keeps the two in
 * agreement.
 */
using System;
using System.Collections.Generic;
using BLite.Core.Collections;
using BLite.Core.Indexing;
using Lorrenix.Domain.Invoices;
using Lorrenix.Domain.Catalog;
using Lorrenix.Infrastructure.Persistence.Documents;
using Lorrenix.Infrastructure.Persistence.Context;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers
{

    using BLite.Core.Collections;
    using BLite.Core.Indexing;
    using BLite.Core.Transactions;
    using Lorrenix.Domain.Invoices;

    /// <summary>
    /// High-performance, AOT-ready mapper for InvoiceDocument.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_InvoiceDocumentMapper : DocumentMapperBase<InvoiceId, Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument>
    {
        /// <summary>
        /// Writes the fields of Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument into an open document.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument entity, ref BLite.Bson.BsonSpanWriter writer)
        {
            // Writes the invoice's fields into a document the caller has already opened, adding no
            // size header or terminator of its own. This file uses the same form for nested types,
            // bracketing each SerializeFields call with BeginDocument and EndDocument. Keys, order
            // and null handling here mirror Serialize, so a change to one must be made to the
            // other. The id is written in the converter's provider form, a string, which is what
            // FromIndexKey reads back with As<string>().
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            // A null optional string is written as an explicit BSON Null rather than omitted, so
            // the key is present either way; Deserialize turns a Null element back into a null
            // property.
            if (entity.Type != null)
            {
                writer.WriteString("type", entity.Type);
            }
            else
            {
                writer.WriteNull("type");
            }

            if (entity.Status != null)
            {
                writer.WriteString("status", entity.Status);
            }
            else
            {
                writer.WriteNull("status");
            }

            if (entity.CustomerId != null)
            {
                writer.WriteString("customerid", entity.CustomerId);
            }
            else
            {
                writer.WriteNull("customerid");
            }

            if (entity.CompanyId != null)
            {
                writer.WriteString("companyid", entity.CompanyId);
            }
            else
            {
                writer.WriteNull("companyid");
            }

            if (entity.Number != null)
            {
                writer.WriteString("number", entity.Number);
            }
            else
            {
                writer.WriteNull("number");
            }

            // IssueDate is written unconditionally as a DateOnly; a document lacking issuedate
            // reads back as default(DateOnly), that is 0001-01-01.
            writer.WriteDateOnly("issuedate", entity.IssueDate);
            // ReceiptDate is nullable: HasValue chooses between a DateOnly element and a Null
            // element under the same key.
            if (entity.ReceiptDate.HasValue)
            {
                writer.WriteDateOnly("receiptdate", entity.ReceiptDate.Value);
            }
            else
            {
                writer.WriteNull("receiptdate");
            }

            if (entity.Currency != null)
            {
                writer.WriteString("currency", entity.Currency);
            }
            else
            {
                writer.WriteNull("currency");
            }

            if (entity.Description != null)
            {
                writer.WriteString("description", entity.Description);
            }
            else
            {
                writer.WriteNull("description");
            }

            // CreatedAt is always written; it is the one property listed in PersonalDataFields,
            // under the key createdat, so renaming this key means updating that entry too.
            writer.WriteDateTime("createdat", entity.CreatedAt);
            if (entity.Supplier != null)
            {
                // BeginDocument returns a marker that EndDocument needs to close the sub-document.
                // The nested mapper writes the supplier fields in between through the same writer,
                // passed by ref so that the position here moves past them.
                var supplierDoc = writer.BeginDocument("supplier");
                var supplierMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                supplierMapper.SerializeFields(entity.Supplier, ref writer);
                writer.EndDocument(supplierDoc);
            }
            else
            {
                writer.WriteNull("supplier");
            }

            if (entity.Customer != null)
            {
                // Customer uses the same party-snapshot mapper as supplier under a different key,
                // with a fresh mapper instance per call.
                var customerDoc = writer.BeginDocument("customer");
                var customerMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                customerMapper.SerializeFields(entity.Customer, ref writer);
                writer.EndDocument(customerDoc);
            }
            else
            {
                writer.WriteNull("customer");
            }

            // Lines is enumerated without a null check, so it is expected to be non-null; an empty
            // list still yields an empty lines array, never a Null element.
            var linesArr = writer.BeginArray("lines");
            var linesIdx = 0;
            foreach (var item in entity.Lines)
            {
                var item_mapper = new Lorrenix_Infrastructure_Persistence_Documents_InvoiceLineDocumentMapper();
                // Each item becomes an embedded document keyed by its index, so three lines get
                // the keys 0, 1 and 2. linesIdx must advance after every item to keep the keys
                // consecutive.
                var itemDoc = writer.BeginArrayDocument(linesIdx);
                item_mapper.SerializeFields(item, ref writer);
                writer.EndDocument(itemDoc);
                linesIdx++;
            }

            writer.EndArray(linesArr);
            // Payments follow the same array pattern as lines, with the payment-info mapper per
            // item, and are also enumerated without a null check.
            var paymentsArr = writer.BeginArray("payments");
            var paymentsIdx = 0;
            foreach (var item in entity.Payments)
            {
                var item_mapper = new Lorrenix_Infrastructure_Persistence_Documents_PaymentInfoDocumentMapper();
                var itemDoc = writer.BeginArrayDocument(paymentsIdx);
                item_mapper.SerializeFields(item, ref writer);
                writer.EndDocument(itemDoc);
                paymentsIdx++;
            }

            writer.EndArray(paymentsArr);
            // WithholdingTax is either a named sub-document written by its own mapper or a Null
            // element.
            if (entity.WithholdingTax != null)
            {
                var withholdingTaxDoc = writer.BeginDocument("withholdingtax");
                var withholdingTaxMapper = new Lorrenix_Infrastructure_Persistence_Documents_WithholdingTaxDocumentMapper();
                withholdingTaxMapper.SerializeFields(entity.WithholdingTax, ref writer);
                writer.EndDocument(withholdingTaxDoc);
            }
            else
            {
                writer.WriteNull("withholdingtax");
            }

            // StampAmount is stored as a BSON Decimal128 rather than a double, and Deserialize
            // reads it back with ReadDecimal128.
            if (entity.StampAmount.HasValue)
            {
                writer.WriteDecimal128("stampamount", entity.StampAmount.Value);
            }
            else
            {
                writer.WriteNull("stampamount");
            }

            // Rivalsa, TransmissionData and SdiTracking below each repeat the supplier pattern: a
            // dedicated mapper fills a named sub-document, or a Null element is written when the
            // property is null.
            if (entity.Rivalsa != null)
            {
                var rivalsaDoc = writer.BeginDocument("rivalsa");
                var rivalsaMapper = new Lorrenix_Infrastructure_Persistence_Documents_RivalsaDocumentMapper();
                rivalsaMapper.SerializeFields(entity.Rivalsa, ref writer);
                writer.EndDocument(rivalsaDoc);
            }
            else
            {
                writer.WriteNull("rivalsa");
            }

            if (entity.TransmissionData != null)
            {
                var transmissionDataDoc = writer.BeginDocument("transmissiondata");
                var transmissionDataMapper = new Lorrenix_Infrastructure_Persistence_Documents_TransmissionDataDocumentMapper();
                transmissionDataMapper.SerializeFields(entity.TransmissionData, ref writer);
                writer.EndDocument(transmissionDataDoc);
            }
            else
            {
                writer.WriteNull("transmissiondata");
            }

            if (entity.SdiTracking != null)
            {
                var sdiTrackingDoc = writer.BeginDocument("sditracking");
                var sdiTrackingMapper = new Lorrenix_Infrastructure_Persistence_Documents_SdiTrackingDocumentMapper();
                sdiTrackingMapper.SerializeFields(entity.SdiTracking, ref writer);
                writer.EndDocument(sdiTrackingDoc);
            }
            else
            {
                writer.WriteNull("sditracking");
            }

            // XmlContent is stored as a plain string element, or as Null when absent.
            if (entity.XmlContent != null)
            {
                writer.WriteString("xmlcontent", entity.XmlContent);
            }
            else
            {
                writer.WriteNull("xmlcontent");
            }

            // EnqueuedSts is a plain bool that is always written; a document lacking it reads back
            // as false.
            writer.WriteBoolean("enqueuedsts", entity.EnqueuedSts);
            // A null Embedding is written as Null, but Deserialize turns that into an empty array,
            // so after a round trip null and empty are no longer told apart.
            if (entity.Embedding != null)
            {
                var embeddingArr = writer.BeginArray("embedding");
                var embeddingIndex = 0;
                foreach (var val in entity.Embedding)
                {
                    // Embedding holds floats, since Deserialize assigns it a float array. Each
                    // value widens to double here without the explicit cast Serialize uses, and
                    // double can represent every float exactly.
                    writer.WriteArrayDouble(embeddingIndex, val);
                    embeddingIndex++;
                }

                writer.EndArray(embeddingArr);
            }
            else
            {
                writer.WriteNull("embedding");
            }
        }

        /// <summary>
        /// High-performance serialization for Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument.
        /// </summary>
        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument entity, BLite.Bson.BsonSpanWriter writer)
        {
            // Opens the top-level document and keeps the position that EndDocument needs at the
            // end. The byte argument 23 equals the number of top-level fields written below, just
            // as the category mapper passes 5 for its five fields.
            var sizePos = writer.BeginDocumentWithOffsets((byte)23);
            // From here to the embedding block the body repeats SerializeFields field for field,
            // so the two must stay identical in keys, order and null handling.
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            if (entity.Type != null)
            {
                writer.WriteString("type", entity.Type);
            }
            else
            {
                writer.WriteNull("type");
            }

            if (entity.Status != null)
            {
                writer.WriteString("status", entity.Status);
            }
            else
            {
                writer.WriteNull("status");
            }

            if (entity.CustomerId != null)
            {
                writer.WriteString("customerid", entity.CustomerId);
            }
            else
            {
                writer.WriteNull("customerid");
            }

            if (entity.CompanyId != null)
            {
                writer.WriteString("companyid", entity.CompanyId);
            }
            else
            {
                writer.WriteNull("companyid");
            }

            if (entity.Number != null)
            {
                writer.WriteString("number", entity.Number);
            }
            else
            {
                writer.WriteNull("number");
            }

            writer.WriteDateOnly("issuedate", entity.IssueDate);
            if (entity.ReceiptDate.HasValue)
            {
                writer.WriteDateOnly("receiptdate", entity.ReceiptDate.Value);
            }
            else
            {
                writer.WriteNull("receiptdate");
            }

            if (entity.Currency != null)
            {
                writer.WriteString("currency", entity.Currency);
            }
            else
            {
                writer.WriteNull("currency");
            }

            if (entity.Description != null)
            {
                writer.WriteString("description", entity.Description);
            }
            else
            {
                writer.WriteNull("description");
            }

            writer.WriteDateTime("createdat", entity.CreatedAt);
            if (entity.Supplier != null)
            {
                var supplierDoc = writer.BeginDocument("supplier");
                var supplierMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                supplierMapper.SerializeFields(entity.Supplier, ref writer);
                writer.EndDocument(supplierDoc);
            }
            else
            {
                writer.WriteNull("supplier");
            }

            if (entity.Customer != null)
            {
                var customerDoc = writer.BeginDocument("customer");
                var customerMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                customerMapper.SerializeFields(entity.Customer, ref writer);
                writer.EndDocument(customerDoc);
            }
            else
            {
                writer.WriteNull("customer");
            }

            var linesArr = writer.BeginArray("lines");
            var linesIdx = 0;
            foreach (var item in entity.Lines)
            {
                var item_mapper = new Lorrenix_Infrastructure_Persistence_Documents_InvoiceLineDocumentMapper();
                var itemDoc = writer.BeginArrayDocument(linesIdx);
                item_mapper.SerializeFields(item, ref writer);
                writer.EndDocument(itemDoc);
                linesIdx++;
            }

            writer.EndArray(linesArr);
            var paymentsArr = writer.BeginArray("payments");
            var paymentsIdx = 0;
            foreach (var item in entity.Payments)
            {
                var item_mapper = new Lorrenix_Infrastructure_Persistence_Documents_PaymentInfoDocumentMapper();
                var itemDoc = writer.BeginArrayDocument(paymentsIdx);
                item_mapper.SerializeFields(item, ref writer);
                writer.EndDocument(itemDoc);
                paymentsIdx++;
            }

            writer.EndArray(paymentsArr);
            if (entity.WithholdingTax != null)
            {
                var withholdingTaxDoc = writer.BeginDocument("withholdingtax");
                var withholdingTaxMapper = new Lorrenix_Infrastructure_Persistence_Documents_WithholdingTaxDocumentMapper();
                withholdingTaxMapper.SerializeFields(entity.WithholdingTax, ref writer);
                writer.EndDocument(withholdingTaxDoc);
            }
            else
            {
                writer.WriteNull("withholdingtax");
            }

            if (entity.StampAmount.HasValue)
            {
                writer.WriteDecimal128("stampamount", entity.StampAmount.Value);
            }
            else
            {
                writer.WriteNull("stampamount");
            }

            if (entity.Rivalsa != null)
            {
                var rivalsaDoc = writer.BeginDocument("rivalsa");
                var rivalsaMapper = new Lorrenix_Infrastructure_Persistence_Documents_RivalsaDocumentMapper();
                rivalsaMapper.SerializeFields(entity.Rivalsa, ref writer);
                writer.EndDocument(rivalsaDoc);
            }
            else
            {
                writer.WriteNull("rivalsa");
            }

            if (entity.TransmissionData != null)
            {
                var transmissionDataDoc = writer.BeginDocument("transmissiondata");
                var transmissionDataMapper = new Lorrenix_Infrastructure_Persistence_Documents_TransmissionDataDocumentMapper();
                transmissionDataMapper.SerializeFields(entity.TransmissionData, ref writer);
                writer.EndDocument(transmissionDataDoc);
            }
            else
            {
                writer.WriteNull("transmissiondata");
            }

            if (entity.SdiTracking != null)
            {
                var sdiTrackingDoc = writer.BeginDocument("sditracking");
                var sdiTrackingMapper = new Lorrenix_Infrastructure_Persistence_Documents_SdiTrackingDocumentMapper();
                sdiTrackingMapper.SerializeFields(entity.SdiTracking, ref writer);
                writer.EndDocument(sdiTrackingDoc);
            }
            else
            {
                writer.WriteNull("sditracking");
            }

            if (entity.XmlContent != null)
            {
                writer.WriteString("xmlcontent", entity.XmlContent);
            }
            else
            {
                writer.WriteNull("xmlcontent");
            }

            writer.WriteBoolean("enqueuedsts", entity.EnqueuedSts);
            if (entity.Embedding != null)
            {
                var embeddingArr = writer.BeginArray("embedding");
                var embeddingIndex = 0;
                foreach (var val in entity.Embedding)
                {
                    // The cast widens each float to double, and Deserialize narrows it back with a
                    // float cast; float to double to float returns the same value, so 0.1f
                    // survives unchanged.
                    writer.WriteArrayDouble(embeddingIndex, (double)val);
                    embeddingIndex++;
                }

                writer.EndArray(embeddingArr);
            }
            else
            {
                writer.WriteNull("embedding");
            }

            // Closes the top-level document using the position saved when it was opened, then
            // returns the writer's position just past the serialized invoice.
            writer.EndDocument(sizePos);
            return writer.Position;
        }

        /// <summary>
        /// High-performance deserialization for Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument Deserialize(ref BLite.Bson.BsonSpanReader reader)
        {
            // Every field starts in a local defaulted to null, so the loop can accept the fields
            // in whatever order the stored document holds them; the entity is built only after the
            // loop. Lines, payments and embedding start as empty lists, so an array that is absent
            // from the document yields an empty collection rather than null.
            InvoiceId? __id = default;
            string? __type = default;
            string? __status = default;
            string? __customerId = default;
            string? __companyId = default;
            string? __number = default;
            DateOnly? __issueDate = default;
            DateOnly? __receiptDate = default;
            string? __currency = default;
            string? __description = default;
            DateTime? __createdAt = default;
            PartySnapshotDocument? __supplier = default;
            PartySnapshotDocument? __customer = default;
            List<InvoiceLineDocument> __lines = new List<InvoiceLineDocument>();
            List<PaymentInfoDocument> __payments = new List<PaymentInfoDocument>();
            WithholdingTaxDocument? __withholdingTax = default;
            decimal? __stampAmount = default;
            RivalsaDocument? __rivalsa = default;
            TransmissionDataDocument? __transmissionData = default;
            SdiTrackingDocument? __sdiTracking = default;
            string? __xmlContent = default;
            bool? __enqueuedSts = default;
            List<float> __embedding = new List<float>();
            // The first four bytes are the document's total size, and in BSON that size counts
            // those four bytes. For a document at position 0 with size 120, the reader stands at 4
            // after this read, and _endPos is 4 + 120 - 4 = 120, the offset just past the
            // document.
            var _startPos = reader.ReadDocumentSize();
            var _endPos = reader.Position + _startPos - 4;
            // Reading stops either at the computed end or at a zero type byte, the BSON document
            // terminator, whichever comes first.
            while (reader.Position < _endPos)
            {
                var _bsonType = reader.ReadBsonType();
                if (_bsonType == 0)
                {
                    break;
                }

                // The switch dispatches on the element name returned by ReadElementHeader; each
                // case must match the lowercase key Serialize writes, and a name no case lists is
                // skipped by the default branch.
                var _elemLen = reader.ReadElementHeader();
                switch (_elemLen)
                {
                    case "_id":
                        // _id is read as a string with no Null check and turned into an InvoiceId
                        // by the same converter Serialize used.
                        __id = _idConverter.ConvertFromProvider(reader.ReadString());
                        break;
                    case "type":
                        // A Null-typed element carries no payload, so the string is read only when
                        // the type is not Null; otherwise the local stays null.
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __type = default;
                        }
                        else
                        {
                            __type = reader.ReadString();
                        }

                        break;
                    case "status":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __status = default;
                        }
                        else
                        {
                            __status = reader.ReadString();
                        }

                        break;
                    case "customerid":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __customerId = default;
                        }
                        else
                        {
                            __customerId = reader.ReadString();
                        }

                        break;
                    case "companyid":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __companyId = default;
                        }
                        else
                        {
                            __companyId = reader.ReadString();
                        }

                        break;
                    case "number":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __number = default;
                        }
                        else
                        {
                            __number = reader.ReadString();
                        }

                        break;
                    case "issuedate":
                        // issuedate and createdat are read with no Null branch, matching
                        // Serialize, which always writes them as values.
                        __issueDate = reader.ReadDateOnly();
                        break;
                    case "receiptdate":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __receiptDate = default;
                        }
                        else
                        {
                            __receiptDate = reader.ReadDateOnly();
                        }

                        break;
                    case "currency":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __currency = default;
                        }
                        else
                        {
                            __currency = reader.ReadString();
                        }

                        break;
                    case "description":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __description = default;
                        }
                        else
                        {
                            __description = reader.ReadString();
                        }

                        break;
                    case "createdat":
                        __createdAt = reader.ReadDateTime();
                        break;
                    case "supplier":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __supplier = default;
                        }
                        else
                        {
                            // The nested mapper reads from the current reader position. Because
                            // the reader is passed by ref, the outer loop resumes right after the
                            // sub-document it consumed.
                            var supplierMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                            __supplier = supplierMapper.Deserialize(ref reader);
                        }

                        break;
                    case "customer":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __customer = default;
                        }
                        else
                        {
                            var customerMapper = new Lorrenix_Infrastructure_Persistence_Documents_PartySnapshotDocumentMapper();
                            __customer = customerMapper.Deserialize(ref reader);
                        }

                        break;
                    case "lines":
                        // Arrays carry a size prefix like documents, so the same size-minus-four
                        // arithmetic finds the array's end. There is no Null branch here, matching
                        // Serialize, which always writes lines as an array.
                        var linesArrSize = reader.ReadDocumentSize();
                        var linesArrEnd = reader.Position + linesArrSize - 4;
                        while (reader.Position < linesArrEnd)
                        {
                            if (reader.ReadBsonType() == 0)
                            {
                                break;
                            }

                            // The array key is skipped, so items are appended in stored order
                            // whatever their index strings.
                            reader.SkipArrayKey();
                            // A new line mapper is created for each item; it reads one embedded
                            // document and leaves the reader just after it.
                            var item = (new Lorrenix_Infrastructure_Persistence_Documents_InvoiceLineDocumentMapper()).Deserialize(ref reader);
                            __lines.Add(item);
                        }

                        break;
                    case "payments":
                        // Payments are read exactly like lines, each item going through a fresh
                        // payment-info mapper.
                        var paymentsArrSize = reader.ReadDocumentSize();
                        var paymentsArrEnd = reader.Position + paymentsArrSize - 4;
                        while (reader.Position < paymentsArrEnd)
                        {
                            if (reader.ReadBsonType() == 0)
                            {
                                break;
                            }

                            reader.SkipArrayKey();
                            var item = (new Lorrenix_Infrastructure_Persistence_Documents_PaymentInfoDocumentMapper()).Deserialize(ref reader);
                            __payments.Add(item);
                        }

                        break;
                    case "withholdingtax":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __withholdingTax = default;
                        }
                        else
                        {
                            var withholdingTaxMapper = new Lorrenix_Infrastructure_Persistence_Documents_WithholdingTaxDocumentMapper();
                            __withholdingTax = withholdingTaxMapper.Deserialize(ref reader);
                        }

                        break;
                    case "stampamount":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __stampAmount = default;
                        }
                        else
                        {
                            // The stamp amount comes back through ReadDecimal128, the counterpart
                            // of WriteDecimal128 in Serialize.
                            __stampAmount = reader.ReadDecimal128();
                        }

                        break;
                    case "rivalsa":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __rivalsa = default;
                        }
                        else
                        {
                            var rivalsaMapper = new Lorrenix_Infrastructure_Persistence_Documents_RivalsaDocumentMapper();
                            __rivalsa = rivalsaMapper.Deserialize(ref reader);
                        }

                        break;
                    case "transmissiondata":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __transmissionData = default;
                        }
                        else
                        {
                            var transmissionDataMapper = new Lorrenix_Infrastructure_Persistence_Documents_TransmissionDataDocumentMapper();
                            __transmissionData = transmissionDataMapper.Deserialize(ref reader);
                        }

                        break;
                    case "sditracking":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __sdiTracking = default;
                        }
                        else
                        {
                            var sdiTrackingMapper = new Lorrenix_Infrastructure_Persistence_Documents_SdiTrackingDocumentMapper();
                            __sdiTracking = sdiTrackingMapper.Deserialize(ref reader);
                        }

                        break;
                    case "xmlcontent":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __xmlContent = default;
                        }
                        else
                        {
                            __xmlContent = reader.ReadString();
                        }

                        break;
                    case "enqueuedsts":
                        // enqueuedsts has no Null branch and is read directly as a boolean.
                        __enqueuedSts = reader.ReadBoolean();
                        break;
                    case "embedding":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            // continue moves on to the next element of the outer loop; a Null
                            // carries no payload to skip, and __embedding stays empty.
                            continue;
                        }

                        var nestedSize = reader.ReadDocumentSize();
                        var nestedEnd = reader.Position + nestedSize - 4;
                        while (reader.Position < nestedEnd)
                        {
                            var nestedType = reader.ReadBsonType();
                            if (nestedType == 0)
                            {
                                break;
                            }

                            reader.SkipArrayKey();
                            // ReadDoubleCoerced is given the element's own type byte, and the
                            // result is narrowed to float to fit the float list.
                            var val = (float)reader.ReadDoubleCoerced(nestedType);
                            __embedding.Add(val);
                        }

                        break;
                    default:
                        // Names not listed above are skipped according to their type, so documents
                        // holding extra fields still load.
                        reader.SkipValue(_bsonType);
                        break;
                }
            }

            // Missing scalar fields fall back to defaults here: no issuedate gives 0001-01-01, no
            // createdat gives DateTime.MinValue and no enqueuedsts gives false. Missing optional
            // fields stay null.
            var entity = new Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument();
            // __id keeps its default if no _id element was read; the null-forgiving operator only
            // silences the compiler's nullability warning.
            entity.Id = __id!;
            entity.Type = __type;
            entity.Status = __status;
            entity.CustomerId = __customerId;
            entity.CompanyId = __companyId;
            entity.Number = __number;
            entity.IssueDate = __issueDate.GetValueOrDefault();
            entity.ReceiptDate = __receiptDate;
            entity.Currency = __currency;
            entity.Description = __description;
            entity.CreatedAt = __createdAt.GetValueOrDefault();
            entity.Supplier = __supplier;
            entity.Customer = __customer;
            entity.Lines = __lines!;
            entity.Payments = __payments!;
            entity.WithholdingTax = __withholdingTax;
            entity.StampAmount = __stampAmount;
            entity.Rivalsa = __rivalsa;
            entity.TransmissionData = __transmissionData;
            entity.SdiTracking = __sdiTracking;
            entity.XmlContent = __xmlContent;
            entity.EnqueuedSts = __enqueuedSts.GetValueOrDefault();
            // The embedding list is copied into an array, so a stored Null or a missing embedding
            // becomes an empty array, not null.
            entity.Embedding = __embedding!.ToArray();
            return entity;
        }

        public override Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument Deserialize(BLite.Bson.BsonSpanReader reader)
        {
            // Delegates to the ref overload above, which does all the reading.
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Gets the primary key from a entity.
        /// </summary>
        public override InvoiceId GetId(Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// Sets the primary key on a entity.
        /// </summary>
        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.InvoiceDocument entity, InvoiceId id)
        {
            entity.Id = id;
        }

        /// <summary>
        /// Converts a primary key to an IndexKey for B-tree operations.
        /// </summary>
        public override IndexKey ToIndexKey(InvoiceId id)
        {
            // Index keys are built from the converter's string form, the same value Serialize
            // stores as _id, so an index lookup by id and the stored document agree.
            return IndexKey.Create(_idConverter.ConvertToProvider(id));
        }

        /// <summary>
        /// Converts an IndexKey back to a primary key.
        /// </summary>
        public override InvoiceId FromIndexKey(IndexKey key)
        {
            // Reverses ToIndexKey by reading the key as a string before converting it, so it
            // expects keys created from that string form.
            return _idConverter.ConvertFromProvider(key.As<string>());
        }

        /// <summary>
        /// Gets the collection name for this mapper.
        /// </summary>
        public override string CollectionName => "invoicedocuments";
        /// <summary>
        /// One converter per mapper instance serves Serialize, Deserialize and both index-key
        /// methods; as an instance field initializer it is set before any of them can run.
        /// </summary>
        private readonly InvoiceIdConverter _idConverter = new InvoiceIdConverter();
        /// <summary>
        /// Static counterpart of CollectionName, usable without an instance; the two literals must
        /// stay equal.
        /// </summary>
        public static string CollectionNameStatic => "invoicedocuments";

        /// <summary>GDPR: declared personal-data fields.</summary>
        public static System.Collections.Generic.IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = new BLite.Core.GDPR.PersonalDataField[]
        {
                new("CreatedAt", BLite.Core.GDPR.DataSensitivity.Indirect, true, "createdat"),
        };
        /// <summary>
        /// Names the CreatedAt property as the timestamp for personal data, matching the single
        /// PersonalDataFields entry that maps it to the stored key createdat.
        /// </summary>
        public static string PersonalDataTimestampField { get; } = "CreatedAt";
    }

    /// <summary>
    /// High-performance, AOT-ready mapper for CategoryDocument.
    /// </summary>
    public class Lorrenix_Infrastructure_Persistence_Documents_CategoryDocumentMapper : DocumentMapperBase<CategoryId, Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument>
    {
        /// <summary>
        /// Writes the fields of Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument into an open document.
        /// </summary>
        public void SerializeFields(Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument entity, ref BLite.Bson.BsonSpanWriter writer)
        {
            // Writes the category's fields into an already open document with the same keys and
            // order as Serialize below. Name and description become Null when missing; sort order
            // and the archive flag are always written.
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            if (entity.Name != null)
            {
                writer.WriteString("name", entity.Name);
            }
            else
            {
                writer.WriteNull("name");
            }

            if (entity.Description != null)
            {
                writer.WriteString("description", entity.Description);
            }
            else
            {
                writer.WriteNull("description");
            }

            // SortOrder is written as Int32, while Deserialize reads it through ReadInt32Coerced,
            // passing in the element's type.
            writer.WriteInt32("sortorder", entity.SortOrder);
            writer.WriteBoolean("isarchived", entity.IsArchived);
        }

        /// <summary>
        /// High-performance serialization for Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument.
        /// </summary>
        public override int Serialize(Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument entity, BLite.Bson.BsonSpanWriter writer)
        {
            // Opens the category document; the byte argument 5 equals the number of fields written
            // before EndDocument.
            var sizePos = writer.BeginDocumentWithOffsets((byte)5);
            writer.WriteString("_id", _idConverter.ConvertToProvider(entity.Id));
            if (entity.Name != null)
            {
                writer.WriteString("name", entity.Name);
            }
            else
            {
                writer.WriteNull("name");
            }

            if (entity.Description != null)
            {
                writer.WriteString("description", entity.Description);
            }
            else
            {
                writer.WriteNull("description");
            }

            writer.WriteInt32("sortorder", entity.SortOrder);
            writer.WriteBoolean("isarchived", entity.IsArchived);
            // Closes the document at the saved position and returns the writer's position just
            // past it.
            writer.EndDocument(sizePos);
            return writer.Position;
        }

        /// <summary>
        /// High-performance deserialization for Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument.
        /// </summary>
        public Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument Deserialize(ref BLite.Bson.BsonSpanReader reader)
        {
            // Locals default to null so the fields can arrive in any order. A missing sortorder or
            // isarchived becomes 0 or false when the entity is built.
            CategoryId? __id = default;
            string? __name = default;
            string? __description = default;
            int? __sortOrder = default;
            bool? __isArchived = default;
            // Same size arithmetic as the invoice reader: the end is the position after the size
            // read, plus the size, minus the four prefix bytes.
            var _startPos = reader.ReadDocumentSize();
            var _endPos = reader.Position + _startPos - 4;
            while (reader.Position < _endPos)
            {
                var _bsonType = reader.ReadBsonType();
                if (_bsonType == 0)
                {
                    break;
                }

                // The element name is switched on directly; each case must match the lowercase key
                // Serialize writes.
                switch (reader.ReadElementHeader())
                {
                    case "_id":
                        // The id is read as a string with no Null check and converted by the same
                        // CategoryIdConverter used when writing.
                        __id = _idConverter.ConvertFromProvider(reader.ReadString());
                        break;
                    case "name":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __name = default;
                        }
                        else
                        {
                            __name = reader.ReadString();
                        }

                        break;
                    case "description":
                        if (_bsonType == BLite.Bson.BsonType.Null)
                        {
                            __description = default;
                        }
                        else
                        {
                            __description = reader.ReadString();
                        }

                        break;
                    case "sortorder":
                        // Unlike the other fields, sort order is read through a coercing call that
                        // receives the element's BSON type.
                        __sortOrder = reader.ReadInt32Coerced(_bsonType);
                        break;
                    case "isarchived":
                        __isArchived = reader.ReadBoolean();
                        break;
                    default:
                        // Unknown names are skipped by type, so extra stored fields do not stop
                        // the load.
                        reader.SkipValue(_bsonType);
                        break;
                }
            }

            // Builds the category only after the loop; GetValueOrDefault turns absent sortorder
            // and isarchived into 0 and false.
            var entity = new Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument();
            entity.Id = __id!;
            entity.Name = __name;
            entity.Description = __description;
            entity.SortOrder = __sortOrder.GetValueOrDefault();
            entity.IsArchived = __isArchived.GetValueOrDefault();
            return entity;
        }

        public override Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument Deserialize(BLite.Bson.BsonSpanReader reader)
        {
            // Delegates to the ref overload, which does the actual reading.
            return Deserialize(ref reader);
        }

        /// <summary>
        /// Gets the primary key from a entity.
        /// </summary>
        public override CategoryId GetId(Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument entity)
        {
            return entity.Id;
        }

        /// <summary>
        /// Sets the primary key on a entity.
        /// </summary>
        public override void SetId(Lorrenix.Infrastructure.Persistence.Documents.CategoryDocument entity, CategoryId id)
        {
            entity.Id = id;
        }

        /// <summary>
        /// Converts a primary key to an IndexKey for B-tree operations.
        /// </summary>
        public override IndexKey ToIndexKey(CategoryId id)
        {
            // Builds the index key from the same string form that Serialize stores as _id.
            return IndexKey.Create(_idConverter.ConvertToProvider(id));
        }

        /// <summary>
        /// Converts an IndexKey back to a primary key.
        /// </summary>
        public override CategoryId FromIndexKey(IndexKey key)
        {
            // Reads the key back as a string and converts it to a CategoryId, the reverse of
            // ToIndexKey.
            return _idConverter.ConvertFromProvider(key.As<string>());
        }

        /// <summary>
        /// Gets the collection name for this mapper.
        /// </summary>
        public override string CollectionName => "categorydocuments";
        /// <summary>
        /// Shared by serialization, deserialization and the index-key methods of this mapper
        /// instance.
        /// </summary>
        private readonly CategoryIdConverter _idConverter = new CategoryIdConverter();
        /// <summary>
        /// Static counterpart of CollectionName; the two literals must match.
        /// </summary>
        public static string CollectionNameStatic => "categorydocuments";

        /// <summary>GDPR: declared personal-data fields.</summary>
        public static System.Collections.Generic.IReadOnlyList<BLite.Core.GDPR.PersonalDataField> PersonalDataFields { get; } = System.Array.Empty<BLite.Core.GDPR.PersonalDataField>();
        /// <summary>
        /// The category mapper declares no personal-data fields, so it has no timestamp field
        /// either, unlike the invoice mapper.
        /// </summary>
        public static string? PersonalDataTimestampField { get; } = null;
    }
}
