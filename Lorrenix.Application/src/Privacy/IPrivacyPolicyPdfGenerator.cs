using Lorrenix.Application.Privacy.DTOs;

namespace Lorrenix.Application.Privacy;

/// <summary>
/// Produces the privacy policy document from already prepared data.
/// </summary>
public interface IPrivacyPolicyPdfGenerator
{
    /// <param name="data">Owner-editable text from company settings plus the sub-item the
    /// patient chose via consent during registration; all fields are pre-sanitized by the UI.</param>
    byte[] Generate(PrivacyPolicyPdfData data);
}
