using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
}
