using Avalonia.Controls;
using ErrorOr;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Base;

namespace Lorrenix.Infrastructure.Presentation.Views;

public partial class MainView : UserControl
{
}
