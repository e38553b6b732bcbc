/*
 * Settings store whose read is synchronous while its save is asynchronous.
 */
namespace Lorrenix.Application.Settings;

public interface IFatturaElettronicaApiSettingsStore
{
    FatturaElettronicaApiSettingsDto GetSettings();
    Task SaveSettingsAsync(FatturaElettronicaApiSettingsDto settings, CancellationToken ct = default);
}
