/*
 * Builds a custom body chart view that pairs a display name with an image file name. New views
 * come from Create, which checks both values and returns validation errors instead of throwing;
 * stored ones come back through Rehydrate, which checks nothing.
 */
using ErrorOr;
using Lorrenix.Domain.Primitives;

namespace Lorrenix.Domain.PatientFiles;

/// <summary>
/// Persisted custom body chart view, with a name and an image file.
/// </summary>
public sealed class BodyChartCustomView : Entity<BodyChartCustomViewId>
{
    public string Name { get; private set; } = string.Empty;
    public string ImageFileName { get; private set; } = string.Empty;

    private BodyChartCustomView(BodyChartCustomViewId id) : base(id) { }

    public static ErrorOr<BodyChartCustomView> Create(
        BodyChartCustomViewId id,
        string name,
        string imageFileName)
    {
        // The name is checked before the image file, so input with both blank reports only the
        // name error.
        if (string.IsNullOrWhiteSpace(name))
            return Error.Validation("BodyChartCustomView.Name.Empty", "Il nome della vista è obbligatorio.");

        if (string.IsNullOrWhiteSpace(imageFileName))
            return Error.Validation("BodyChartCustomView.ImageFileName.Empty", "Il file immagine è obbligatorio.");

        // Only the name is trimmed; the image file name is stored exactly as passed, spaces
        // included.
        return new BodyChartCustomView(id)
        {
            Name = name.Trim(),
            ImageFileName = imageFileName,
        };
    }

    public static BodyChartCustomView Rehydrate(
        BodyChartCustomViewId id,
        string name,
        string imageFileName) => new(id)
    {
        Name = name,
        ImageFileName = imageFileName,
    };
}
