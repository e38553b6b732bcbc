using Avalonia;
using Avalonia.Headless;
using FluentAvalonia.Styling;
using Lorrenix.Infrastructure.Presentation.Views;

[assembly: AvaloniaTestApplication(typeof(Lorrenix.Tests.Views.ViewsTestApp))]

namespace Lorrenix.Tests.Views;

/// <summary>
/// The application the headless view tests run in: the theme and the page view locator that
/// App.axaml declares, drawn with Skia so that a frame can be captured. One session per test assembly
/// (HeadlessUnitTestSession.GetOrStartForAssembly), shared by every headless test.
/// </summary>
public sealed class ViewsTestApp : Avalonia.Application
{
    public override void Initialize()
    {
        // The art of the program (avares://Lorrenix/...) is in the Lorrenix assembly.
        _ = typeof(Lorrenix.App).Assembly;
        Styles.Add(new FluentAvaloniaTheme());
        DataTemplates.Add(new ViewLocator());
    }

    public static AppBuilder BuildAvaloniaApp() => AppBuilder.Configure<ViewsTestApp>()
        .UseSkia()
        .WithInterFont()
        .UseHeadless(new AvaloniaHeadlessPlatformOptions { UseHeadlessDrawing = false });

    public static Task<T> Run<T>(Func<Task<T>> test) =>
        HeadlessUnitTestSession.GetOrStartForAssembly(typeof(ViewsTestApp).Assembly).Dispatch(test, CancellationToken.None);
}
