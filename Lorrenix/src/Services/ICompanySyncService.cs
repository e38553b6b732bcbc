namespace Lorrenix.Services;

/// <summary>Brings the user's cloud companies into the local company register.</summary>
public interface ICompanySyncService
{
    Task SyncAsync(CancellationToken ct = default);
}
