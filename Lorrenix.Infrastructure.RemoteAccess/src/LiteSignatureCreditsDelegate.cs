namespace Lorrenix.Infrastructure.RemoteAccess;

/// <summary>
/// Reads the signature credit balance of a cloud company; null when it is not available.
/// </summary>
public delegate Task<int?> LiteSignatureCreditsDelegate(string? cloudCompanyId, CancellationToken ct = default);
