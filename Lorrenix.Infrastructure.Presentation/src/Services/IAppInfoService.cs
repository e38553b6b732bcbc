namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Exposes non-sensitive application information that the presentation layer
/// is allowed to read but cannot compute itself (it has no dependencies).
/// </summary>
public interface IAppInfoService
{
    /// <summary>Absolute path of the SQLite database file.</summary>
    string DatabasePath { get; }
}
