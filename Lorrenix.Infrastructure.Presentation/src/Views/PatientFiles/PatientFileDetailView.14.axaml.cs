/*
 * Declares an empty Avalonia user control that adds no behavior beyond UserControl.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public class PatientFileDetailView : UserControl
{
}
