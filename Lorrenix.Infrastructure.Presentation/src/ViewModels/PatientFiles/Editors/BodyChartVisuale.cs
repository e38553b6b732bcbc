/*
 * Lists three chart visual options; an unset field defaults to Sistemica.
 */
namespace Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;

public enum BodyChartVisuale
{
    Sistemica,
    Funzionale,
    Custom
}
