namespace Lorrenix.Infrastructure.Help;

public static class AppPaths
{
    /// <summary>The folder of the downloaded AI models (%AppData%/Lorrenix/models), created if missing.</summary>
    public static string GetModelsDirectory()
    {
        var dir = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "Lorrenix", "models");
        Directory.CreateDirectory(dir);
        return dir;
    }
}
