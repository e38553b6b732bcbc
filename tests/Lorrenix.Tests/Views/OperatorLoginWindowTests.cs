/*
 * Checks that the operator login window signs in the administrator with the PIN typed into it.
 * Activating the operators module with PIN 4821 must create an operator named "Amministratore".
 * The window is then shown over a login view model and loaded, and the PIN is typed into its only
 * TextBox. Running the "Accedi" button's command must raise LoginSucceeded with that operator.
 */
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.VisualTree;
using Lorrenix.Application.Operators.Commands.ActivateOperatorsModule;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Infrastructure.Presentation.Views.Operators;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using Synaptrix;
using static Lorrenix.Tests.UiWait;

namespace Lorrenix.Tests.Views;

/// <summary>The operator login window App opens after the activation PIN, on a real store.</summary>
public sealed class OperatorLoginWindowTests : IDisposable
{
    private readonly PersistenceHost _host = new();

    public void Dispose() => _host.Dispose();

    [Fact]
    public Task The_operator_login_window_signs_the_admin_in_with_the_pin_typed_on_screen() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        // The PIN given at activation is the one typed on screen below.
        Assert.False((await sender.Send(new ActivateOperatorsModuleCommand("4821"))).IsError);
        var vm = new OperatorLoginViewModel(sender);
        OperatorDto? signedIn = null;
        // The operator that signed in is captured from the event, since the test has no other way
        // to see it.
        vm.LoginSucceeded += op => signedIn = op;
        var window = new OperatorLoginWindow { DataContext = vm };
        window.Show();
        // LoadAsync runs after Show; the PIN box is then awaited until it is visible before any
        // text is typed.
        await vm.LoadAsync();

        await Until(() => window.GetVisualDescendants().OfType<TextBox>().Any(t => t.IsEffectivelyVisible));
        // Single fails if the window shows more than one TextBox, so the PIN box must be the only
        // one.
        window.GetVisualDescendants().OfType<TextBox>().Single().Text = "4821";
        window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Accedi")).Command!.Execute(null);
        await Until(() => signedIn is not null);
        Assert.Equal("Amministratore", signedIn!.Name);
        // The window must also render a frame once the login has succeeded.
        Assert.NotNull(window.CaptureRenderedFrame());
        window.Close();
        return true;
    });
}
