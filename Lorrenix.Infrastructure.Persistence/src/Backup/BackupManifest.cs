/*
 * Describes a backup: its format version, whether it is a company or full backup, the owning user,
 * the creation time, the companies it holds and the manifest's file name.
 */
namespace Lorrenix.Infrastructure.Persistence.Backup;

public sealed class BackupManifest
{
    public const int CurrentVersion = 2;
    public const string KindCompany = "company";
    public const string KindFull = "full";
    public const string ManifestFileName = "manifest.json";

    public int Version { get; set; } = CurrentVersion;
    public string Kind { get; set; } = KindCompany;
    public string UserId { get; set; } = string.Empty;
    public DateTimeOffset CreatedAt { get; set; }
    public List<CompanyEntry> Companies { get; set; } = new();

    public sealed class CompanyEntry
    {
        public string Id { get; set; } = string.Empty;
        public string? DisplayName { get; set; }
    }
}
