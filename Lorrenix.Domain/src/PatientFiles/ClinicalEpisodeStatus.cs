/*
 * Open is 1 and Closed is 2; the default zero matches neither.
 */
namespace Lorrenix.Domain.PatientFiles;

public enum ClinicalEpisodeStatus
{
    Open = 1,
    Closed = 2
}
