/*
 * Builds the control's markup-defined content, then binds it to a resource management view model
 * taken from the application's service container.
 */
using Avalonia.Controls;
using Microsoft.Extensions.DependencyInjection;
using Lorrenix.Infrastructure.Presentation.ViewModels.Appointments;

namespace Lorrenix.Infrastructure.Presentation.Views.Appointments;

public partial class ResourceManagementView : UserControl
{
    public ResourceManagementView()
    {
        InitializeComponent();
        // GetRequiredService throws if the view model type is not registered, so the view cannot
        // open without it.
        DataContext = App.Services!.GetRequiredService<ResourceManagementViewModel>();
    }
}
