namespace Lorrenix.Domain.TesseraSanitaria;

/// <summary>
/// State of an invoice queued for the Tessera Sanitaria: it waits for a decision, is confirmed or
/// excluded by the user, and is then sent or fails.
/// </summary>
public enum StsSubmissionStatus
{
    Pending,
    ReadyToSend,
    Sent,
    Failed,
    Excluded
}
