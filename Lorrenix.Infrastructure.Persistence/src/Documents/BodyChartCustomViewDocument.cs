namespace Lorrenix.Infrastructure.Persistence.Documents;

/// <summary>
/// A custom body-chart view; the id is the view id's string form.
/// </summary>
public class BodyChartCustomViewDocument
{
    public string Id { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    public string ImageFileName { get; set; } = string.Empty;
}
