/*
 * Runs the operator flow end to end through the view models and the sender on a store opened by
 * PersistenceHost. The admin activates the module and signs in by PIN, then creates an operator
 * who must change his PIN, and InactivityWatchdog later clears ICurrentOperatorContext. The second
 * test shows that RegisterActivity calls keep the session alive and that it ends once they stop.
 * LoginAsync mimics the login window for every sign-in and also checks that a refused PIN is
 * emptied.
 */
using Lorrenix.Application.Operators;
using Lorrenix.Application.Operators.DTOs;
using Lorrenix.Infrastructure.Presentation.Services;
using Lorrenix.Infrastructure.Presentation.ViewModels.Operators;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Presentation;

/// <summary>
/// The operator screens driven as the windows drive them (activation, PIN login, operators page,
/// PIN change), on a real store, with the inactivity watchdog that App arms after login.
/// </summary>
public sealed class OperatorSessionTests : IDisposable
{
    /// <summary>
    /// xUnit creates one instance for each test, so every test gets its own host, and Dispose
    /// releases it.
    /// </summary>
    private readonly PersistenceHost _host = new();

    public void Dispose() => _host.Dispose();

    [Fact]
    public async Task An_operator_created_by_the_admin_logs_in_by_pin_and_the_watchdog_logs_him_out()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var current = sp.GetRequiredService<ICurrentOperatorContext>();
        using var watchdog = new InactivityWatchdog(sender);

        var setup = new OperatorActivationSetupViewModel(sender) { AdminPin = "4821", ConfirmPin = "4821" };
        var activated = false;
        setup.Activated += () => activated = true;
        // Activation needs the PIN and its confirmation to match, and the admin then signs in with
        // that PIN. ErrorMessage serves as the assertion text if Activated never fires.
        await setup.ActivateCommand.ExecuteAsync(null);
        Assert.True(activated, setup.ErrorMessage);

        Assert.True((await LoginAsync(sender, "Amministratore", "4821")).LoggedIn);

        var management = new OperatorsManagementViewModel(sender, current, Substitute.For<IOperatorDialogService>(), watchdog);
        Assert.True(management.IsCurrentOperatorAdmin);
        management.NewName = "Giulia Bianchi";
        management.NewPin = management.NewConfirmPin = "2468";
        await management.CreateOperatorCommand.ExecuteAsync(null);
        Assert.Null(management.CreateError);
        // The new operator is listed with MustChangePin set, and the login below is expected to
        // raise ChangePinRequired rather than sign in.
        Assert.True(Assert.Single(management.Operators, o => o.Name == "Giulia Bianchi").MustChangePin);

        // A new operator signs in with the PIN the admin chose and must replace it at once.
        var (_, changeRequired) = await LoginAsync(sender, "Giulia Bianchi", "2468");
        Assert.NotNull(changeRequired);
        // The view model gets both the PIN typed at login and the new one. PinChanged must fire,
        // and the operator must end up as the current one.
        var change = new ChangePinViewModel(sender, changeRequired, "2468") { NewPin = "1357", ConfirmPin = "1357" };
        OperatorDto? changed = null;
        change.PinChanged += op => changed = op;
        await change.ConfirmCommand.ExecuteAsync(null);
        Assert.NotNull(changed);
        Assert.Equal("Giulia Bianchi", current.Current?.Name);

        // RunContinuationsAsynchronously keeps the test's continuation off the thread that raises
        // OperatorChanged during the watchdog's logout.
        var loggedOut = new TaskCompletionSource<OperatorDto?>(TaskCreationOptions.RunContinuationsAsynchronously);
        current.OperatorChanged += op => loggedOut.TrySetResult(op);
        watchdog.Start(TimeSpan.FromMilliseconds(200));
        // With no activity after Start, the 200 ms timeout fires and the logout reports a null
        // operator. The ten-second wait only bounds a hang.
        Assert.Null(await loggedOut.Task.WaitAsync(TimeSpan.FromSeconds(10)));
        Assert.Null(current.Current);

        // The changed PIN is the one the store now checks.
        Assert.False((await LoginAsync(sender, "Giulia Bianchi", "2468")).LoggedIn);
        Assert.True((await LoginAsync(sender, "Giulia Bianchi", "1357")).LoggedIn);
    }

    [Fact]
    public async Task Activity_within_the_timeout_keeps_the_operator_signed_in()
    {
        await using var sp = await _host.OpenAsync();
        var sender = sp.GetRequiredService<ISender>();
        var current = sp.GetRequiredService<ICurrentOperatorContext>();
        await sender.Send(new Lorrenix.Application.Operators.Commands.ActivateOperatorsModule.ActivateOperatorsModuleCommand("4821"));
        Assert.True((await LoginAsync(sender, "Amministratore", "4821")).LoggedIn);

        using var watchdog = new InactivityWatchdog(sender);
        watchdog.Start(TimeSpan.FromSeconds(2));
        // Sixteen pauses of 200 ms span about 3.2 s, which is longer than the 2 s timeout. Each
        // RegisterActivity restarts the count, so the operator is still signed in.
        for (var i = 0; i < 16; i++)
        {
            await Task.Delay(200);
            watchdog.RegisterActivity();
        }
        Assert.NotNull(current.Current);

        // Once activity stops, the watchdog must log out after about 2 s. Polling every 50 ms up
        // to a 10 s deadline tolerates timer slack.
        var deadline = DateTime.UtcNow.AddSeconds(10);
        while (current.Current is not null && DateTime.UtcNow < deadline)
            await Task.Delay(50);
        Assert.Null(current.Current);
    }

    /// <summary>The login window: operators loaded, one picked, PIN typed, Accedi pressed.</summary>
    private static async Task<(bool LoggedIn, OperatorDto? ChangeRequired)> LoginAsync(ISender sender, string name, string pin)
    {
        var login = new OperatorLoginViewModel(sender);
        var loggedIn = false;
        OperatorDto? changeRequired = null;
        login.LoginSucceeded += _ => loggedIn = true;
        login.ChangePinRequired += (op, _) => changeRequired = op;
        await login.LoadAsync();
        // The operator is picked by display name, so Single throws unless exactly one listed
        // operator has that name.
        login.SelectOperatorCommand.Execute(login.Operators.Single(o => o.Name == name));
        login.Pin = pin;
        await login.LoginCommand.ExecuteAsync(null);
        // Only a plain refusal, with neither event raised, is expected to leave Pin empty.
        if (!loggedIn && changeRequired is null)
            Assert.Equal(string.Empty, login.Pin); // a refused PIN is cleared for retyping
        return (loggedIn, changeRequired);
    }
}
