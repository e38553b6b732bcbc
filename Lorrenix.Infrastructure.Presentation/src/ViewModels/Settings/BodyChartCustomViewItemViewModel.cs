/*
 * Holds one custom body-chart view's id, name and image file name; the full image path is resolved
 * through BodyChartViewsStorage once, at construction, and stored.
 */
using Lorrenix.Infrastructure.Presentation.Services;

namespace Lorrenix.Infrastructure.Presentation.ViewModels.Settings;

public sealed class BodyChartCustomViewItemViewModel
{
    public string Id { get; }
    public string Name { get; }
    public string ImageFileName { get; }
    public string FullImagePath { get; }

    public BodyChartCustomViewItemViewModel(string id, string name, string imageFileName)
    {
        Id = id;
        Name = name;
        ImageFileName = imageFileName;
        FullImagePath = BodyChartViewsStorage.GetFullImagePath(imageFileName);
    }
}
