/*
 * Backs a user control with two bindable styled properties, a save command and a pending-changes
 * flag, which a hosting view sets through bindings; the CLR properties only wrap GetValue and
 * SetValue, so bindings, styles and code all read one shared value.
 */
using System.Windows.Input;
using Avalonia;
using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Components;

public partial class SaveSectionBar : UserControl
{
    public static readonly StyledProperty<ICommand?> SaveCommandProperty =
        AvaloniaProperty.Register<SaveSectionBar, ICommand?>(nameof(SaveCommand));

    /// <summary>
    /// Left unset, the flag reads false.
    /// </summary>
    public static readonly StyledProperty<bool> HasChangesProperty =
        AvaloniaProperty.Register<SaveSectionBar, bool>(nameof(HasChanges));

    public SaveSectionBar()
    {
        this.InitializeComponent();
    }

    public ICommand? SaveCommand
    {
        get => this.GetValue(SaveCommandProperty);
        set => this.SetValue(SaveCommandProperty, value);
    }

    public bool HasChanges
    {
        get => this.GetValue(HasChangesProperty);
        set => this.SetValue(HasChangesProperty, value);
    }
}
