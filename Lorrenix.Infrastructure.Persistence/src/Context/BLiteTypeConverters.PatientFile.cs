/*
 * Two BLite converters turn patient clinical profile ids and data subject request ids into strings
 * for storage, then parse them back when documents are read.
 */
using BLite.Core.Metadata;
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Domain.Privacy.DataSubjectRequests;

namespace Lorrenix.Infrastructure.Persistence.Context;

internal sealed class PatientClinicalProfileIdConverter : ValueConverter<PatientClinicalProfileId, string>
{
    public override string ConvertToProvider(PatientClinicalProfileId model) => model.Value.ToString();
    /// <summary>
    /// Expects the string written by ConvertToProvider above.
    /// </summary>
    public override PatientClinicalProfileId ConvertFromProvider(string provider) => PatientClinicalProfileId.Parse(provider);
}

internal sealed class DataSubjectRequestIdConverter : ValueConverter<DataSubjectRequestId, string>
{
    public override string ConvertToProvider(DataSubjectRequestId model) => model.Value.ToString();
    /// <summary>
    /// Same pattern: Parse must accept the Value.ToString() output.
    /// </summary>
    public override DataSubjectRequestId ConvertFromProvider(string provider) => DataSubjectRequestId.Parse(provider);
}
