namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Holds the application information computed at start-up by the composition root.
/// </summary>
public sealed class AppInfoService : IAppInfoService
{
    public AppInfoService(string databasePath)
    {
        DatabasePath = databasePath;
    }

    public string DatabasePath { get; }
}
