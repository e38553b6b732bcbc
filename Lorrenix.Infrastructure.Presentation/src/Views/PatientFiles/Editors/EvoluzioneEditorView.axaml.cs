/*
 * Avalonia user control code-behind; its constructor builds the control from its markup and adds
 * no logic.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles.Editors;

public partial class EvoluzioneEditorView : UserControl
{
    public EvoluzioneEditorView()
    {
        InitializeComponent();
    }
}
