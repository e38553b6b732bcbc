/*
 * Code-behind for an Avalonia user control defined in markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
    public PatientFilesView()
    {
        // Builds the child controls declared in the paired markup file.
        InitializeComponent();
    }
}
