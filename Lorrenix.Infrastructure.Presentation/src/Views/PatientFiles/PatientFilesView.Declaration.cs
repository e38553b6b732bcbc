using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
}
