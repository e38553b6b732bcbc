namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// Folder that holds the images of the custom body-chart views, under the user's application
/// data (Lorrenix/bodychart-views). The database stores only the file name.
/// </summary>
public static class BodyChartViewsStorage
{
    public static string DirectoryPath { get; } = Path.Combine(
        Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
        "Lorrenix", "bodychart-views");

    public static void EnsureDirectoryExists() => Directory.CreateDirectory(DirectoryPath);

    public static string GetFullImagePath(string imageFileName) => Path.Combine(DirectoryPath, imageFileName);
}
