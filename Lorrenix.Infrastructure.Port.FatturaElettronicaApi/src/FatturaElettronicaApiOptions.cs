/*
 * Settings bound from the configuration section named SectionName: a base URL and credentials,
 * each empty until set.
 */
namespace Lorrenix.Infrastructure.Port.FatturaElettronicaApi;

public sealed class FatturaElettronicaApiOptions
{
    public const string SectionName = "FatturaElettronicaApi";

    public string BaseUrl { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
}
