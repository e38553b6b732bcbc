/*
 * Code-behind for a patient file detail control that loads its markup and passes each sidebar list
 * selection to the view model's component-selection command.
 */
using Avalonia.Controls;
using Avalonia.Interactivity;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
 
namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;
 
public partial class PatientFileDetailView : UserControl
{
    public PatientFileDetailView()
    {
        InitializeComponent();
    }

    private void OnSidebarSelectionChanged(object? sender, SelectionChangedEventArgs e)
    {
        if (DataContext is not PatientFileDetailViewModel viewModel) return;
        if (sender is not ListBox lb) return;
        // A cleared selection gives null, which fails this type test, so the command never runs
        // with a null item.
        if (lb.SelectedItem is ComponentSidebarItemViewModel item)
        {
            viewModel.SelectComponentCommand.Execute(item);
        }
    }
}
