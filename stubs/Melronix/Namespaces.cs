// Stands in for the Melronix UI library: Lorrenix imports these namespaces (C# usings and XAML
// xmlns) but uses none of their types, so each namespace holds one marker type.

namespace Melronix.Core.Abstractions
{
    public static class MelronixCoreAbstractionsMarker { }
}

namespace Melronix.Locale.Avalonia
{
    public static class MelronixLocaleAvaloniaMarker { }
}

namespace Melronix.UI.Avalonia
{
    public static class MelronixUIAvaloniaMarker { }
}

namespace Melronix.UI.Avalonia.Controls
{
    public static class MelronixUIAvaloniaControlsMarker { }
}

namespace Melronix.UI.Avalonia.Controls.Input
{
    public static class MelronixUIAvaloniaControlsInputMarker { }
}

namespace Melronix.UI.ViewModels
{
    public static class MelronixUIViewModelsMarker { }
}

namespace Melronix.UI.ViewModels.Services.Timeout
{
    public static class MelronixUIViewModelsServicesTimeoutMarker { }
}
