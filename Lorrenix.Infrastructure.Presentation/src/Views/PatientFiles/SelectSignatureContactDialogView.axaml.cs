/*
 * Avalonia user control whose constructor builds its content from the paired markup file.
 */
using Avalonia.Controls;
namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class SelectSignatureContactDialogView : UserControl
{
    public SelectSignatureContactDialogView()
    {
        InitializeComponent();
    }
}
