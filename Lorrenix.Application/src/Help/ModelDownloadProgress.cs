namespace Lorrenix.Application.Help;

/// <summary>
/// Snapshot of a model download progress event.
/// </summary>
public sealed record ModelDownloadProgress(
    long BytesReceived,
    long? TotalBytes,
    double? Percent,
    double? BytesPerSecond,
    DownloadPhase Phase);
