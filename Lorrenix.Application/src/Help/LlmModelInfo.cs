namespace Lorrenix.Application.Help;

/// <summary>Singolo modello scaricabile.</summary>
public sealed record LlmModelInfo(
    Uri DownloadUrl,
    string DestinationPath,
    string? ExpectedSha256,
    long ExpectedSizeBytes);
