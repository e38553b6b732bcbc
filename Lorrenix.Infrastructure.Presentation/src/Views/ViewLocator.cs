using Avalonia.Controls;
using Avalonia.Controls.Templates;
using Lorrenix.Infrastructure.Presentation.ViewModels;

namespace Lorrenix.Infrastructure.Presentation.Views;

/// <summary>
/// Maps a page view model to its view by name: ViewModels.X.FooViewModel is shown by Views.X.FooView,
/// with the view model as its DataContext. A view model with no such view is left to other templates.
/// </summary>
public sealed class ViewLocator : IDataTemplate
{
    public Control? Build(object? param)
    {
        var viewType = param is null ? null : ViewTypeFor(param.GetType());
        return viewType is null ? null : (Control?)Activator.CreateInstance(viewType);
    }

    public bool Match(object? data) => data is ViewModelBase && ViewTypeFor(data.GetType()) is not null;

    private static Type? ViewTypeFor(Type viewModelType)
    {
        var name = viewModelType.FullName!.Replace(".ViewModels.", ".Views.");
        if (!name.EndsWith("ViewModel", StringComparison.Ordinal))
            return null;
        var viewType = viewModelType.Assembly.GetType(name[..^"Model".Length]);
        return viewType is not null && typeof(Control).IsAssignableFrom(viewType) ? viewType : null;
    }
}
