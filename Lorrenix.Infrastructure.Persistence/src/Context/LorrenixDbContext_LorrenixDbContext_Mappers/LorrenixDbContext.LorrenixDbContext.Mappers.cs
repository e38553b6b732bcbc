/*
 * Converts identifier wrappers and persistence documents to and from BSON, with one mapper class
 * per type. Each mapper has three methods. SerializeFields writes only the fields into a document
 * the caller has already opened. Serialize wraps those same writes in its own length-prefixed
 * document. Deserialize walks a stored document element by element and rebuilds the object by key
 * name. Keys are the lowercased property names, so the writing and reading code of each class must
 * use identical strings. Each class also publishes static personal-data metadata, which is empty
 * on every class except the component update record.
 */
using BLite.Bson;
using BLite.Core.GDPR;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Context.LorrenixDbContext_LorrenixDbContext_Mappers;

/// <summary>
/// Stores TreatmentRecordId as a document holding one Guid under "value". The other Guid-backed
/// identifier mappers below use the same layout.
/// </summary>
public class Lorrenix_Domain_Privacy_TreatmentRecords_TreatmentRecordIdMapper
{
    [System.Runtime.CompilerServices.UnsafeAccessor(System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    private static extern void __UnsafeSetter_Value(Lorrenix.Domain.Privacy.TreatmentRecords.TreatmentRecordId obj, System.Guid value);

    /// <summary>
    /// Writes the Guid without opening a document, so the caller must already have one open.
    /// Serialize repeats the same write inside its own BeginDocument/EndDocument pair.
    /// </summary>
    public void SerializeFields(Lorrenix.Domain.Privacy.TreatmentRecords.TreatmentRecordId entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("value", entity.Value);
    }
    /// <summary>
    /// BeginDocument returns the position of a size placeholder, and EndDocument fills it in once
    /// the body is written, so the two calls must bracket every field. The returned value is the
    /// writer position after closing the document, which equals this document's length only when
    /// the writer started at zero.
    /// </summary>
    public int Serialize(Lorrenix.Domain.Privacy.TreatmentRecords.TreatmentRecordId entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("value", entity.Value);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public Lorrenix.Domain.Privacy.TreatmentRecords.TreatmentRecordId Deserialize(ref BsonSpanReader reader)
    {
        // The value starts as nullable so that a missing key can be told apart from a stored one.
        // A document without "value" still yields an identifier, built around Guid.Empty.
        System.Guid? P_Value = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        // The size prefix counts its own four bytes, and reading it has already moved the reader
        // past them, hence the minus four. For a document at offset 100 with size 30, Position
        // becomes 104 and the end is 104 + 30 - 4 = 130, the first byte after the document.
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        // Bounding the loop by the computed end as well as by the terminator keeps it from
        // starting an element past this document's last byte.
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            // In a well-formed document the terminating zero type byte sits just before the
            // computed end, so the loop normally exits here rather than through the position test.
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            // The type byte read just before the key decides how the value after the key is read
            // or skipped.
            var _bsonField_ = reader.ReadElementHeader();
            // Keys are compared as exact strings, so a key stored with another spelling or case is
            // skipped and the value falls back to its default.
            if (_bsonField_ == "value")
            {
                P_Value = reader.ReadGuid();
            }
            else
            {
                // Unknown keys are skipped according to their BSON type, so documents carrying
                // extra fields still load.
                reader.SkipValue(_bsonType_);
            }
        }
        return new Lorrenix.Domain.Privacy.TreatmentRecords.TreatmentRecordId(P_Value ?? default);
    }

    /// <summary>
    /// Identifiers declare no personal data: an empty list and no timestamp field.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Same single-Guid layout as the treatment record identifier mapper, applied to
/// ConsentDefinitionId.
/// </summary>
public class Lorrenix_Domain_Privacy_Consents_ConsentDefinitionIdMapper
{
    [System.Runtime.CompilerServices.UnsafeAccessor(System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    private static extern void __UnsafeSetter_Value(Lorrenix.Domain.Privacy.Consents.ConsentDefinitionId obj, System.Guid value);

    public void SerializeFields(Lorrenix.Domain.Privacy.Consents.ConsentDefinitionId entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("value", entity.Value);
    }
    /// <summary>
    /// Mirrors SerializeFields inside its own document. The key written here must stay the one
    /// Deserialize looks for.
    /// </summary>
    public int Serialize(Lorrenix.Domain.Privacy.Consents.ConsentDefinitionId entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("value", entity.Value);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    /// <summary>
    /// Reads the same layout as the treatment record identifier. A missing key produces an
    /// identifier around Guid.Empty.
    /// </summary>
    public Lorrenix.Domain.Privacy.Consents.ConsentDefinitionId Deserialize(ref BsonSpanReader reader)
    {
        System.Guid? P_Value = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "value")
            {
                P_Value = reader.ReadGuid();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        return new Lorrenix.Domain.Privacy.Consents.ConsentDefinitionId(P_Value ?? default);
    }

    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps a consent item made of a Guid, three nullable strings, two flags and an ordering integer.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ConsentItemDocumentMapper
{

    public void SerializeFields(ConsentItemDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("id", entity.Id);
        // A null string is written as an explicit BSON null rather than left out, so every key is
        // present in the stored document.
        if (entity.Category != null)
            writer.WriteString("category", entity.Category);
        else
            writer.WriteNull("category");
        if (entity.Title != null)
            writer.WriteString("title", entity.Title);
        else
            writer.WriteNull("title");
        if (entity.Description != null)
            writer.WriteString("description", entity.Description);
        else
            writer.WriteNull("description");
        writer.WriteBoolean("ismandatory", entity.IsMandatory);
        writer.WriteBoolean("isactive", entity.IsActive);
        writer.WriteInt32("displayorder", entity.DisplayOrder);
    }
    /// <summary>
    /// Keys and field order must match SerializeFields, which holds the same writes without the
    /// surrounding document.
    /// </summary>
    public int Serialize(ConsentItemDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("id", entity.Id);
        if (entity.Category != null)
            writer.WriteString("category", entity.Category);
        else
            writer.WriteNull("category");
        if (entity.Title != null)
            writer.WriteString("title", entity.Title);
        else
            writer.WriteNull("title");
        if (entity.Description != null)
            writer.WriteString("description", entity.Description);
        else
            writer.WriteNull("description");
        writer.WriteBoolean("ismandatory", entity.IsMandatory);
        writer.WriteBoolean("isactive", entity.IsActive);
        writer.WriteInt32("displayorder", entity.DisplayOrder);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public ConsentItemDocument Deserialize(ref BsonSpanReader reader)
    {
        // Missing keys leave these null. As a result, Id becomes Guid.Empty, both flags become
        // false and DisplayOrder becomes 0, so an item stored without "isactive" loads as
        // inactive.
        System.Guid? P_Id = default;
        string? P_Category = default;
        string? P_Title = default;
        string? P_Description = default;
        bool? P_IsMandatory = default;
        bool? P_IsActive = default;
        int? P_DisplayOrder = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "id")
            {
                P_Id = reader.ReadGuid();
            }
            else if (_bsonField_ == "category")
            {
                // A BSON null element has no value bytes, so the type must be tested before
                // ReadString. Otherwise ReadString would read a length out of the following
                // element.
                P_Category = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "title")
            {
                P_Title = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "description")
            {
                P_Description = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "ismandatory")
            {
                P_IsMandatory = reader.ReadBoolean();
            }
            else if (_bsonField_ == "isactive")
            {
                P_IsActive = reader.ReadBoolean();
            }
            else if (_bsonField_ == "displayorder")
            {
                // Unlike the Guid and Boolean reads, this read receives the element type, so how
                // the number is read depends on how the element was stored rather than on a fixed
                // Int32 layout.
                P_DisplayOrder = reader.ReadInt32Coerced(_bsonType_);
            }
            else
            {
                // Skipping by type keeps the reader aligned on the next element, whatever the size
                // of the unknown value.
                reader.SkipValue(_bsonType_);
            }
        }
        // The null-forgiving operators change nothing at run time: a string that was missing or
        // stored as null stays null in the built document.
        return new ConsentItemDocument()
        {
            Id = P_Id ?? default,
            Category = P_Category!,
            Title = P_Title!,
            Description = P_Description!,
            IsMandatory = P_IsMandatory ?? default,
            IsActive = P_IsActive ?? default,
            DisplayOrder = P_DisplayOrder ?? default,
        };
    }
    /// <summary>
    /// Consent items declare no personal-data fields and no timestamp field.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Same single-Guid layout again, here for ConsentRecordId.
/// </summary>
public class Lorrenix_Domain_Privacy_Consents_ConsentRecordIdMapper
{
    [System.Runtime.CompilerServices.UnsafeAccessor(System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    private static extern void __UnsafeSetter_Value(Lorrenix.Domain.Privacy.Consents.ConsentRecordId obj, System.Guid value);

    public void SerializeFields(Lorrenix.Domain.Privacy.Consents.ConsentRecordId entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("value", entity.Value);
    }
    public int Serialize(Lorrenix.Domain.Privacy.Consents.ConsentRecordId entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("value", entity.Value);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    /// <summary>
    /// A missing "value" gives a ConsentRecordId around Guid.Empty rather than an error.
    /// </summary>
    public Lorrenix.Domain.Privacy.Consents.ConsentRecordId Deserialize(ref BsonSpanReader reader)
    {
        System.Guid? P_Value = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "value")
            {
                P_Value = reader.ReadGuid();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        return new Lorrenix.Domain.Privacy.Consents.ConsentRecordId(P_Value ?? default);
    }

    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps one consent decision: the item Guid, two nullable strings and the granted flag.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ConsentDecisionDocumentMapper
{

    public void SerializeFields(ConsentDecisionDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteGuid("itemid", entity.ItemId);
        if (entity.Category != null)
            writer.WriteString("category", entity.Category);
        else
            writer.WriteNull("category");
        if (entity.ItemTitle != null)
            writer.WriteString("itemtitle", entity.ItemTitle);
        else
            writer.WriteNull("itemtitle");
        writer.WriteBoolean("granted", entity.Granted);
    }
    /// <summary>
    /// The null-versus-string branches here must stay in step with SerializeFields and with the
    /// null checks in Deserialize.
    /// </summary>
    public int Serialize(ConsentDecisionDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteGuid("itemid", entity.ItemId);
        if (entity.Category != null)
            writer.WriteString("category", entity.Category);
        else
            writer.WriteNull("category");
        if (entity.ItemTitle != null)
            writer.WriteString("itemtitle", entity.ItemTitle);
        else
            writer.WriteNull("itemtitle");
        writer.WriteBoolean("granted", entity.Granted);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public ConsentDecisionDocument Deserialize(ref BsonSpanReader reader)
    {
        System.Guid? P_ItemId = default;
        string? P_Category = default;
        string? P_ItemTitle = default;
        // A decision stored without "granted" loads with Granted false, and one without "itemid"
        // points at Guid.Empty.
        bool? P_Granted = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "itemid")
            {
                P_ItemId = reader.ReadGuid();
            }
            else if (_bsonField_ == "category")
            {
                // The null type is tested first because the string fields are written as BSON
                // nulls when empty of a value.
                P_Category = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "itemtitle")
            {
                P_ItemTitle = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "granted")
            {
                P_Granted = reader.ReadBoolean();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        return new ConsentDecisionDocument()
        {
            ItemId = P_ItemId ?? default,
            Category = P_Category!,
            ItemTitle = P_ItemTitle!,
            Granted = P_Granted ?? default,
        };
    }
    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps an appointment change record whose times are kept as raw Int64 tick counts, so no date
/// conversion happens in either direction.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_AppointmentHistoryEntryDocumentMapper
{

    public void SerializeFields(AppointmentHistoryEntryDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteInt64("changedatticks", entity.ChangedAtTicks);
        writer.WriteInt64("previousstartticks", entity.PreviousStartTicks);
        writer.WriteInt64("previousendticks", entity.PreviousEndTicks);
        writer.WriteInt64("newstartticks", entity.NewStartTicks);
        writer.WriteInt64("newendticks", entity.NewEndTicks);
        // The optional operator id is written only when it has a value. Otherwise the key holds a
        // BSON null, which Deserialize turns back into null.
        if (entity.ChangedByOperatorId.HasValue)
            writer.WriteGuid("changedbyoperatorid", entity.ChangedByOperatorId.Value);
        else
            writer.WriteNull("changedbyoperatorid");
        if (entity.ChangedByOperatorName != null)
            writer.WriteString("changedbyoperatorname", entity.ChangedByOperatorName);
        else
            writer.WriteNull("changedbyoperatorname");
        if (entity.Reason != null)
            writer.WriteString("reason", entity.Reason);
        else
            writer.WriteNull("reason");
    }
    /// <summary>
    /// Same writes as SerializeFields, in the same order, wrapped in a document of its own.
    /// </summary>
    public int Serialize(AppointmentHistoryEntryDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteInt64("changedatticks", entity.ChangedAtTicks);
        writer.WriteInt64("previousstartticks", entity.PreviousStartTicks);
        writer.WriteInt64("previousendticks", entity.PreviousEndTicks);
        writer.WriteInt64("newstartticks", entity.NewStartTicks);
        writer.WriteInt64("newendticks", entity.NewEndTicks);
        if (entity.ChangedByOperatorId.HasValue)
            writer.WriteGuid("changedbyoperatorid", entity.ChangedByOperatorId.Value);
        else
            writer.WriteNull("changedbyoperatorid");
        if (entity.ChangedByOperatorName != null)
            writer.WriteString("changedbyoperatorname", entity.ChangedByOperatorName);
        else
            writer.WriteNull("changedbyoperatorname");
        if (entity.Reason != null)
            writer.WriteString("reason", entity.Reason);
        else
            writer.WriteNull("reason");
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public AppointmentHistoryEntryDocument Deserialize(ref BsonSpanReader reader)
    {
        // The five tick fields fall back to 0 when absent, and once loaded that cannot be told
        // apart from a stored zero.
        long? P_ChangedAtTicks = default;
        long? P_PreviousStartTicks = default;
        long? P_PreviousEndTicks = default;
        long? P_NewStartTicks = default;
        long? P_NewEndTicks = default;
        System.Guid? P_ChangedByOperatorId = default;
        string? P_ChangedByOperatorName = default;
        string? P_Reason = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "changedatticks")
            {
                // Like ReadInt32Coerced, this read is given the element type, so it follows the
                // stored numeric type instead of assuming an Int64 layout.
                P_ChangedAtTicks = reader.ReadInt64Coerced(_bsonType_);
            }
            else if (_bsonField_ == "previousstartticks")
            {
                P_PreviousStartTicks = reader.ReadInt64Coerced(_bsonType_);
            }
            else if (_bsonField_ == "previousendticks")
            {
                P_PreviousEndTicks = reader.ReadInt64Coerced(_bsonType_);
            }
            else if (_bsonField_ == "newstartticks")
            {
                P_NewStartTicks = reader.ReadInt64Coerced(_bsonType_);
            }
            else if (_bsonField_ == "newendticks")
            {
                P_NewEndTicks = reader.ReadInt64Coerced(_bsonType_);
            }
            else if (_bsonField_ == "changedbyoperatorid")
            {
                // The null test comes before the Guid read because SerializeFields writes a null
                // here whenever the id has no value.
                P_ChangedByOperatorId = _bsonType_ == BsonType.Null ? null : reader.ReadGuid();
            }
            else if (_bsonField_ == "changedbyoperatorname")
            {
                P_ChangedByOperatorName = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "reason")
            {
                P_Reason = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        // ChangedByOperatorId is assigned without a fallback, so an absent or null id stays null
        // instead of becoming Guid.Empty. The other Guid properties in this file work the other
        // way.
        return new AppointmentHistoryEntryDocument()
        {
            ChangedAtTicks = P_ChangedAtTicks ?? default,
            PreviousStartTicks = P_PreviousStartTicks ?? default,
            PreviousEndTicks = P_PreviousEndTicks ?? default,
            NewStartTicks = P_NewStartTicks ?? default,
            NewEndTicks = P_NewEndTicks ?? default,
            ChangedByOperatorId = P_ChangedByOperatorId,
            ChangedByOperatorName = P_ChangedByOperatorName!,
            Reason = P_Reason!,
        };
    }
    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps an availability slot: an integer day and two strings stored exactly as given. Neither
/// direction checks their format or range.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ResourceAvailabilitySlotDocumentMapper
{

    public void SerializeFields(ResourceAvailabilitySlotDocument entity, ref BsonSpanWriter writer)
    {
        writer.WriteInt32("day", entity.Day);
        if (entity.From != null)
            writer.WriteString("from", entity.From);
        else
            writer.WriteNull("from");
        if (entity.To != null)
            writer.WriteString("to", entity.To);
        else
            writer.WriteNull("to");
    }
    /// <summary>
    /// The slot is written as a standalone document. EndDocument must follow the last field so the
    /// size placeholder covers all three.
    /// </summary>
    public int Serialize(ResourceAvailabilitySlotDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        writer.WriteInt32("day", entity.Day);
        if (entity.From != null)
            writer.WriteString("from", entity.From);
        else
            writer.WriteNull("from");
        if (entity.To != null)
            writer.WriteString("to", entity.To);
        else
            writer.WriteNull("to");
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    /// <summary>
    /// Each of the three keys may appear in any order, because fields are matched by name inside
    /// the loop.
    /// </summary>
    public ResourceAvailabilitySlotDocument Deserialize(ref BsonSpanReader reader)
    {
        int? P_Day = default;
        string? P_From = default;
        string? P_To = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "day")
            {
                P_Day = reader.ReadInt32Coerced(_bsonType_);
            }
            else if (_bsonField_ == "from")
            {
                P_From = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "to")
            {
                P_To = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        // A slot missing "day" loads as day 0, and missing or null bounds load as null strings.
        return new ResourceAvailabilitySlotDocument()
        {
            Day = P_Day ?? default,
            From = P_From!,
            To = P_To!,
        };
    }
    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps PatientClinicalProfileId, whose Ulid is stored as an embedded document under "value" rather
/// than as a scalar. The Ulid's own fields are delegated to System_UlidMapper.
/// </summary>
public class Lorrenix_Domain_PatientFiles_PatientClinicalProfileIdMapper
{
    [System.Runtime.CompilerServices.UnsafeAccessor(System.Runtime.CompilerServices.UnsafeAccessorKind.Method, Name = "set_Value")]
    private static extern void __UnsafeSetter_Value(Lorrenix.Domain.PatientFiles.PatientClinicalProfileId obj, System.Ulid value);

    public void SerializeFields(Lorrenix.Domain.PatientFiles.PatientClinicalProfileId entity, ref BsonSpanWriter writer)
    {
        // BeginDocument with a name opens a nested document element. The Ulid mapper writes
        // straight into it through SerializeFields, and EndDocument fills in the nested size. A
        // new Ulid mapper is created on each call.
        var _bsonSizeValue = writer.BeginDocument("value");
        var _mapper_child_Value = new System_UlidMapper();
        _mapper_child_Value.SerializeFields(entity.Value, ref writer);
        writer.EndDocument(_bsonSizeValue);
    }
    public int Serialize(Lorrenix.Domain.PatientFiles.PatientClinicalProfileId entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        // Two size placeholders are open at once here. They close inner first and outer second,
        // which matches the nesting.
        var _bsonSizeValue = writer.BeginDocument("value");
        var _mapper_child_Value = new System_UlidMapper();
        _mapper_child_Value.SerializeFields(entity.Value, ref writer);
        writer.EndDocument(_bsonSizeValue);
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public Lorrenix.Domain.PatientFiles.PatientClinicalProfileId Deserialize(ref BsonSpanReader reader)
    {
        System.Ulid? P_Value = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "value")
            {
                // A null element leaves the value null, and the constructor call below turns that
                // into a default Ulid.
                if (_bsonType_ == BsonType.Null) P_Value = default;
                else
                {
                    var _mapper = new System_UlidMapper();
                    // The Ulid mapper's Deserialize reads the embedded document's own size prefix,
                    // so afterwards the reader sits past that document and the loop goes on with
                    // the next element.
                    P_Value = _mapper.Deserialize(ref reader);
                }
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        return new Lorrenix.Domain.PatientFiles.PatientClinicalProfileId(P_Value ?? default);
    }

    public static IReadOnlyList<PersonalDataField> PersonalDataFields => System.Array.Empty<PersonalDataField>();
    public static string? PersonalDataTimestampField => null;
}

/// <summary>
/// Maps a component change record, including a JSON snapshot held as a plain string. It is the only
/// mapper here that declares personal-data fields.
/// </summary>
public class Lorrenix_Infrastructure_Persistence_Documents_ComponentUpdateRecordDocumentMapper
{

    public void SerializeFields(ComponentUpdateRecordDocument entity, ref BsonSpanWriter writer)
    {
        // Unlike the other documents here, the identifier is a string and may be written as a BSON
        // null.
        if (entity.Id != null)
            writer.WriteString("id", entity.Id);
        else
            writer.WriteNull("id");
        writer.WriteInt32("componentcode", entity.ComponentCode);
        writer.WriteInt32("changekind", entity.ChangeKind);
        // ChangedAt goes through the BSON DateTime type, unlike the tick counts in the appointment
        // history entry.
        writer.WriteDateTime("changedat", entity.ChangedAt);
        writer.WriteGuid("changedby", entity.ChangedBy);
        if (entity.PreviousSnapshotJson != null)
            writer.WriteString("previoussnapshotjson", entity.PreviousSnapshotJson);
        else
            writer.WriteNull("previoussnapshotjson");
        if (entity.Notes != null)
            writer.WriteString("notes", entity.Notes);
        else
            writer.WriteNull("notes");
    }
    /// <summary>
    /// Must keep the keys of SerializeFields, because the personal-data list below refers to two of
    /// them by name.
    /// </summary>
    public int Serialize(ComponentUpdateRecordDocument entity, BsonSpanWriter writer)
    {
        var sizePos = writer.BeginDocument();
        if (entity.Id != null)
            writer.WriteString("id", entity.Id);
        else
            writer.WriteNull("id");
        writer.WriteInt32("componentcode", entity.ComponentCode);
        writer.WriteInt32("changekind", entity.ChangeKind);
        writer.WriteDateTime("changedat", entity.ChangedAt);
        writer.WriteGuid("changedby", entity.ChangedBy);
        if (entity.PreviousSnapshotJson != null)
            writer.WriteString("previoussnapshotjson", entity.PreviousSnapshotJson);
        else
            writer.WriteNull("previoussnapshotjson");
        if (entity.Notes != null)
            writer.WriteString("notes", entity.Notes);
        else
            writer.WriteNull("notes");
        writer.EndDocument(sizePos);
        return writer.Position;
    }

    public ComponentUpdateRecordDocument Deserialize(ref BsonSpanReader reader)
    {
        string? P_Id = default;
        int? P_ComponentCode = default;
        int? P_ChangeKind = default;
        // Absent numeric, date and Guid fields fall back to 0, default(DateTime) and Guid.Empty.
        // Absent or null strings, the string Id included, stay null.
        System.DateTime? P_ChangedAt = default;
        System.Guid? P_ChangedBy = default;
        string? P_PreviousSnapshotJson = default;
        string? P_Notes = default;
        var _bsonSize_ = reader.ReadDocumentSize();
        var _bsonEnd_ = reader.Position + _bsonSize_ - 4;
        while (reader.Position < _bsonEnd_)
        {
            var _bsonType_ = reader.ReadBsonType();
            if (_bsonType_ == BsonType.EndOfDocument)
                break;
            var _bsonField_ = reader.ReadElementHeader();
            if (_bsonField_ == "id")
            {
                P_Id = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "componentcode")
            {
                P_ComponentCode = reader.ReadInt32Coerced(_bsonType_);
            }
            else if (_bsonField_ == "changekind")
            {
                P_ChangeKind = reader.ReadInt32Coerced(_bsonType_);
            }
            else if (_bsonField_ == "changedat")
            {
                P_ChangedAt = reader.ReadDateTime();
            }
            else if (_bsonField_ == "changedby")
            {
                P_ChangedBy = reader.ReadGuid();
            }
            else if (_bsonField_ == "previoussnapshotjson")
            {
                // The snapshot is returned as the raw stored string; nothing here parses it as
                // JSON.
                P_PreviousSnapshotJson = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else if (_bsonField_ == "notes")
            {
                P_Notes = _bsonType_ == BsonType.Null ? null : reader.ReadString();
            }
            else
            {
                reader.SkipValue(_bsonType_);
            }
        }
        return new ComponentUpdateRecordDocument()
        {
            Id = P_Id!,
            ComponentCode = P_ComponentCode ?? default,
            ChangeKind = P_ChangeKind ?? default,
            ChangedAt = P_ChangedAt ?? default,
            ChangedBy = P_ChangedBy ?? default,
            PreviousSnapshotJson = P_PreviousSnapshotJson!,
            Notes = P_Notes!,
        };
    }
    /// <summary>
    /// Each entry pairs a property name with the BSON key written above, "changedat" and
    /// "previoussnapshotjson". Renaming either key in SerializeFields, Serialize and Deserialize
    /// therefore means updating it here as well. The property initializer builds the list once,
    /// unlike the expression-bodied empty lists elsewhere.
    /// </summary>
    public static IReadOnlyList<PersonalDataField> PersonalDataFields { get; } = new PersonalDataField[] { new PersonalDataField("ChangedAt", DataSensitivity.Normal, true, "changedat"), new PersonalDataField("PreviousSnapshotJson", DataSensitivity.Identifying, false, "previoussnapshotjson") };
    /// <summary>
    /// Names ChangedAt, a property also declared in the list above, as the record's timestamp
    /// field.
    /// </summary>
    public static string? PersonalDataTimestampField => "ChangedAt";
}
