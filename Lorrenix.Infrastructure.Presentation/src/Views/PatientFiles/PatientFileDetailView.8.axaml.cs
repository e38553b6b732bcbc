using Avalonia.Controls;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using Semi.Avalonia;
using Melronix.UI.Avalonia;
using Melronix.UI.ViewModels;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

/// <summary>
/// Detail view for creating/editing an anagraphic entry.
/// </summary>
public partial class PatientFileDetailView : UserControl
{
}
