using Avalonia.Controls;

namespace Lorrenix.Infrastructure.Presentation.Views.Operators;

/// <summary>
/// Finestra modale di attivazione del modulo Operatori.
/// L'utente inserisce il PIN una seconda volta per conferma.
/// </summary>
public partial class OperatorActivationSetupWindow : Window
{
    /// <summary>
    /// The caller sets DataContext; compiled bindings expect an OperatorActivationSetupViewModel.
    /// </summary>
    public OperatorActivationSetupWindow()
    {
        InitializeComponent();
    }
}
