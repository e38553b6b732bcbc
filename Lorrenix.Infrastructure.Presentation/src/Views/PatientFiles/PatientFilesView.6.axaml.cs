/*
 * Runs the view model's OpenMainCommand whenever a pointer is released anywhere on the view,
 * except inside a button.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.VisualTree;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFilesView : UserControl
{
    public PatientFilesView()
    {
        InitializeComponent();

        PointerReleased += PatientFilesView_PointerReleased;
    }

    private void PatientFilesView_PointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        // A release inside any Button is skipped, so that button's own command runs alone and
        // OpenMainCommand does not also fire.
        if (e.Source is Visual v && v.FindAncestorOfType<Button>() != null) return;
        if (DataContext is PatientFilesViewModel vm && vm.OpenMainCommand.CanExecute(null))
            vm.OpenMainCommand.Execute(null);
    }
}
