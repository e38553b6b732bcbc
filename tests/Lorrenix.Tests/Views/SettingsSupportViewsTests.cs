/*
 * Opens the real main window over a persistence store and drives two screens through their
 * controls. One is the Tessera Sanitaria settings form, whose saved values are read back with a
 * query. The other is the notification bell, fed by a substituted support client. The
 * MainViewModel is built by reflection, so each constructor parameter comes from the test, from
 * the store's provider or from a fresh substitute. Every wait pumps UI jobs while polling for
 * visible text or controls.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Lorrenix.Application.TesseraSanitaria.Queries.GetTesseraSanitariaSettings;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.Generated;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;
using Lorrenix.Infrastructure.Presentation.Views;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.UiWait;

namespace Lorrenix.Tests.Views;

/// <summary>
/// Settings and support screens in the main window on a real store, used through their controls.
/// </summary>
public sealed class SettingsSupportViewsTests : IDisposable
{
    private readonly PersistenceHost _host = new() { Register = sc => sc.AddSynaptrixHandlers() };

    public void Dispose() => _host.Dispose();

    /// <summary>MainViewModel with the store's services; the given ones and substitutes for the rest.</summary>
    private static MainViewModel MainViewModel(IServiceProvider sp, params object[] given)
    {
        var ctor = typeof(MainViewModel).GetConstructors().Single();
        // For each parameter the first match wins: a given object assignable to its type, then a
        // registered service, then a substitute created with no constructor arguments. In the bell
        // test the support substitute fills the ISupportServerClient parameter.
        var args = ctor.GetParameters().Select(p => given.FirstOrDefault(p.ParameterType.IsInstanceOfType)
            ?? sp.GetService(p.ParameterType) ?? Substitute.For([p.ParameterType], [])).ToArray();
        return (MainViewModel)ctor.Invoke(args);
    }

    private static MainWindow Open(MainViewModel vm)
    {
        var window = new MainWindow { DataContext = vm, WindowState = WindowState.Normal, Width = 1280, Height = 800 };
        window.Show();
        // Runs queued UI work so the window's first layout and bindings are done before the test
        // looks for controls.
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    /// <summary>
    /// Controls are found by watermark text, and Single throws if no box or several boxes have it.
    /// </summary>
    private static TextBox Box(Window window, string watermark) =>
        window.GetVisualDescendants().OfType<TextBox>().Single(t => t.Watermark == watermark);

    [Fact]
    public Task The_Tessera_Sanitaria_settings_save_the_Entratel_field_typed_on_screen() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync(null, LorrenixModule.TesseraSanitaria);
        var vm = MainViewModel(sp);
        var window = Open(vm);

        vm.NavigateToTesseraSanitariaSettingsCommand.Execute(null);
        // Navigation swaps the page in through queued work, so the test waits for the Entratel box
        // before it fills any field.
        await Until(() => window.GetVisualDescendants().OfType<TextBox>().Any(t => t.Watermark == "Opzionale Entratel"));
        Box(window, "Utente").Text = "MTTSTD80A01H501X";
        Box(window, "Password").Text = "Segreta.1";
        Box(window, "Codice PIN").Text = "1234567890";
        Box(window, "Opzionale Entratel").Text = "ENT123";
        var save = window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, "Salva"));
        // The command is run directly, but only after the button shows as enabled.
        await Until(() => save.IsEffectivelyEnabled);
        save.Command!.Execute(null);

        await Until(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Impostazioni salvate."));
        // Reading back through the same provider checks what the store holds, not just the message
        // on screen.
        var saved = (await sp.GetRequiredService<ISender>().Send(new GetTesseraSanitariaSettingsQuery())).Value;
        Assert.Equal(("MTTSTD80A01H501X", "ENT123"), (saved.Username, saved.OpzionaleEntratel));
        window.Close();
        return true;
    });

    [Fact]
    public Task A_notification_in_the_bell_list_opens_its_ticket() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var ticketId = Guid.NewGuid();
        var notification = new SupportNotificationDto(Guid.NewGuid(), ticketId, "Nuova risposta", "Il supporto ha risposto.", false, DateTimeOffset.Now);
        var support = Substitute.For<ISupportServerClient>();
        support.GetNotificationsAsync(Arg.Any<bool>(), Arg.Any<CancellationToken>()).Returns(new List<SupportNotificationDto> { notification });
        support.GetTicketAsync(ticketId, Arg.Any<CancellationToken>()).Returns(new SupportTicketDetailDto(
            ticketId, "Invio bloccato", "Support", "Open", DateTimeOffset.Now, DateTimeOffset.Now, []));
        var vm = MainViewModel(sp, support);
        var window = Open(vm);

        // The bell shows the unread count once it has polled the support server.
        await Until(() => window.GetVisualDescendants().OfType<Button>().Any(b => Equals(b.Content, 1)));
        // The bell's content is the unread count, here 1 for the single notification the
        // substitute returns.
        window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, 1)).Command!.Execute(null);
        var list = window.GetVisualDescendants().OfType<Border>().Single(b => b.Name == "NotificationList");
        await Until(() => list.IsEffectivelyVisible && list.GetVisualDescendants().OfType<Button>().Any());
        var item = list.GetVisualDescendants().OfType<Button>().Single();
        // Runs the item's command with its own parameter, as a click would.
        item.Command!.Execute(item.CommandParameter);

        await Until(() => window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == "Invio bloccato"));
        // Opening the ticket must also close the list and mark that notification as read on the
        // support client.
        Assert.False(list.IsEffectivelyVisible);
        await support.Received().MarkReadAsync(notification.Id, Arg.Any<CancellationToken>());
        window.Close();
        return true;
    });
}
