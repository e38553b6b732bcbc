/*
 * Avalonia user control whose constructor builds its visual tree from the paired XAML markup.
 */
using Avalonia.Controls;
using Avalonia.Markup.Xaml;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
    public PatientFilesView() => AvaloniaXamlLoader.Load(this);
}
