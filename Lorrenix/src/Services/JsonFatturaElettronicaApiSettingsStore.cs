/*
 * Stores the FatturaElettronica API settings DTO as indented JSON in a fixed file under the user's
 * application-data folder, and creates that folder at construction.
 */
using Lorrenix.Application.Settings;
using System.Text.Json;

namespace Lorrenix.Services;

/// <summary>
/// Legge/scrive le impostazioni FaTTo API da file JSON locale in %AppData%/Lorrenix.
/// </summary>
internal sealed class JsonFatturaElettronicaApiSettingsStore : IFatturaElettronicaApiSettingsStore
{
    private readonly string _filePath;
    private static readonly JsonSerializerOptions _jsonOptions = new() { WriteIndented = true };

    public JsonFatturaElettronicaApiSettingsStore()
    {
        var dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Lorrenix");
        Directory.CreateDirectory(dir);
        _filePath = Path.Combine(dir, "api_settings.json");
    }

    public FatturaElettronicaApiSettingsDto? GetSettings()
    {
        // A missing file and an unreadable or malformed one both return null, so callers cannot
        // tell them apart.
        if (!File.Exists(_filePath)) return null;
        try
        {
            var json = File.ReadAllText(_filePath);
            return JsonSerializer.Deserialize<FatturaElettronicaApiSettingsDto>(json);
        }
        catch { return null; }
    }

    public async Task SaveSettingsAsync(FatturaElettronicaApiSettingsDto settings, CancellationToken ct = default)
    {
        var json = JsonSerializer.Serialize(settings, _jsonOptions);
        // Each save overwrites the whole file and relies on the directory the constructor created.
        await File.WriteAllTextAsync(_filePath, json, ct);
    }
}
