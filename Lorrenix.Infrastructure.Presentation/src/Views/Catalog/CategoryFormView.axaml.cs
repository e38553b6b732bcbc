/*
 * Avalonia code-behind whose only work is loading the control's markup-defined layout.
 */
using Avalonia.Controls;
using Avalonia.Input;
using Lorrenix.Infrastructure.Presentation.ViewModels.Catalog;

namespace Lorrenix.Infrastructure.Presentation.Views.Catalog;

public partial class CategoryFormView : UserControl
{
    public CategoryFormView()
    {
        // Builds the child controls declared in the paired axaml markup.
        InitializeComponent();
    }
}
