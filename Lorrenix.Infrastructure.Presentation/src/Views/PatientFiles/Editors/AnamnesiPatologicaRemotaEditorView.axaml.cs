/*
 * Code-behind for an Avalonia user control whose constructor only loads the layout defined in its
 * markup.
 */
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles.Editors;

public partial class AnamnesiPatologicaRemotaEditorView : UserControl
{
    public AnamnesiPatologicaRemotaEditorView()
    {
        InitializeComponent();
    }
}
