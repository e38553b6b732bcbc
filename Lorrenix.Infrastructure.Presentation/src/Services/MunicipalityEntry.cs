namespace Lorrenix.Infrastructure.Presentation.Services;

/// <summary>
/// One Italian municipality: name, province code (sigla), postcode (CAP) and cadastral (Belfiore)
/// code used by the fiscal code.
/// </summary>
public sealed record MunicipalityEntry(string Nome, string Provincia, string Cap, string Belfiore)
{
    public string DisplayName => $"{Nome} ({Provincia})";

    public override string ToString() => DisplayName;
}
