using Avalonia.Controls;
using ErrorOr;
using Lorrenix.Infrastructure.Presentation.ViewModels;

namespace Lorrenix.Infrastructure.Presentation.Views;

public partial class MainView : UserControl
{
}
