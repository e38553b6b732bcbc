// Stands in for the BLite library: personal-data metadata emitted by the generated mappers.
namespace BLite.Core.GDPR;

public enum DataSensitivity
{
    Normal,
    Personal,
    PersonalData,
    PII,
    Identifying,
    Indirect,
    Sensitive,
    Confidential,
    Restricted,
}

/// <summary>Marks a stored field as personal data.</summary>
public sealed class PersonalDataField
{
    public PersonalDataField(string propertyName, DataSensitivity sensitivity, bool isTimestamp, string bsonFieldName)
    {
        PropertyName = propertyName;
        Sensitivity = sensitivity;
        IsTimestamp = isTimestamp;
        BsonFieldName = bsonFieldName;
    }

    /// <summary>The same, for callers that name the stored field <c>bsonName</c>.</summary>
    public PersonalDataField(string propertyName, DataSensitivity sensitivity, bool isTimestamp, string bsonName, int reserved = 0)
        : this(propertyName, sensitivity, isTimestamp, bsonFieldName: bsonName)
    {
    }

    public string PropertyName { get; }
    public DataSensitivity Sensitivity { get; }
    public bool IsTimestamp { get; }
    public string BsonFieldName { get; }
}
