using System;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Controls;
using Avalonia.Input;
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Help;
using Lorrenix.Infrastructure.Presentation.Views.Help;

namespace Lorrenix.Infrastructure.Presentation.Views;

public partial class MainView : UserControl
{
    private MainViewModel? _subscribedVm;

    public MainView()
    {
        InitializeComponent();
        DataContextChanged += OnDataContextChanged;
    }

    private void OnDataContextChanged(object? sender, EventArgs e)
    {
        if (_subscribedVm is not null)
        {
            _subscribedVm.OpenHelpDocumentRequested -= OnOpenHelpDocumentRequested;
        }

        _subscribedVm = DataContext as MainViewModel;

        if (_subscribedVm is not null)
        {
            _subscribedVm.OpenHelpDocumentRequested += OnOpenHelpDocumentRequested;
        }
    }

    private void OnOpenHelpDocumentRequested(IHelpSearchService svc, string path, string anchor)
    {
        var vm = new HelpDocumentViewerViewModel(svc, path, anchor);
        var win = new HelpDocumentViewerWindow { DataContext = vm };
        if (TopLevel.GetTopLevel(this) is Window owner)
        {
            win.Show(owner);
        }
        else
        {
            win.Show();
        }
    }

    private void OnHelpDrawerScrimPressed(object? sender, PointerPressedEventArgs e)
    {
        if (DataContext is MainViewModel vm)
        {
            vm.IsHelpDrawerOpen = false;
        }
    }
}
