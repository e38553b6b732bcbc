/*
 * Maps a custom body chart view to its document and back; the Id goes out with ToString and comes
 * back through BodyChartCustomViewId.Parse, so those two formats must stay in step.
 */
using Lorrenix.Domain.PatientFiles;
using Lorrenix.Infrastructure.Persistence.Documents;

namespace Lorrenix.Infrastructure.Persistence.Mapping;

internal static class BodyChartCustomViewDocumentMapper
{
    internal static BodyChartCustomViewDocument ToDocument(BodyChartCustomView view) => new()
    {
        Id = view.Id.ToString(),
        Name = view.Name,
        ImageFileName = view.ImageFileName
    };

    internal static BodyChartCustomView ToDomain(BodyChartCustomViewDocument doc) =>
        BodyChartCustomView.Rehydrate(BodyChartCustomViewId.Parse(doc.Id), doc.Name, doc.ImageFileName);
}
