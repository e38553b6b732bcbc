using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles.Editors;

public partial class InstrumentalExamRowView : UserControl
{
}
