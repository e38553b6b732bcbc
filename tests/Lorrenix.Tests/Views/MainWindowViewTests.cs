/*
 * Tests MainWindow over a real PersistenceHost store: the shell, the page view chosen for each
 * navigation command, the customer list, and the invoice detail's forms. MainViewModel builds the
 * view model by reflection, Open shows the window, and Until from UiWait polls until a condition
 * holds. PageView returns whatever UserControl sits inside the CurrentPageHost content control.
 * The invoice tests share OpenNewInvoiceAsync, which saves supplier data, creates a draft through
 * the new-invoice form and returns its detail. Named and Click then find controls by name or by
 * button text.
 */
using System.Reflection;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Lorrenix.Application.Companies.Commands;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Application.Invoices.Queries;
using Lorrenix.Domain.Modules;
using Lorrenix.Infrastructure.Presentation.Generated;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Invoices;
using Lorrenix.Infrastructure.Presentation.ViewModels.Support;
using Lorrenix.Infrastructure.Presentation.Views;
using Lorrenix.Infrastructure.Presentation.Views.Dashboard;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;
using static Lorrenix.Tests.UiWait;

namespace Lorrenix.Tests.Views;

/// <summary>
/// The main window on a real store: the shell, the page views the view locator picks for the
/// navigation commands, and two screens driven through their controls.
/// </summary>
public sealed class MainWindowViewTests : IDisposable
{
    private readonly PersistenceHost _host = new() { Register = sc => sc.AddSynaptrixHandlers() };

    public void Dispose() => _host.Dispose();

    /// <summary>
    /// MainViewModel as the post-login container builds it: services of the store, and stand-in
    /// substitutes for the outside ones (licence, model download, LAN pairing, support server...).
    /// The other optional ones stay null.
    /// </summary>
    private static MainViewModel MainViewModel(IServiceProvider sp)
    {
        var ctor = typeof(MainViewModel).GetConstructors().Single();
        // An optional parameter missing from the provider normally gets null. ISupportServerClient
        // is the exception: it always gets a substitute.
        var args = ctor.GetParameters().Select(p =>
            sp.GetService(p.ParameterType)
            ?? (p.HasDefaultValue && p.ParameterType != typeof(ISupportServerClient) ? null : Substitute.For([p.ParameterType], []))).ToArray();
        return (MainViewModel)ctor.Invoke(args);
    }

    /// <summary>
    /// Single throws unless exactly one CurrentPageHost exists. FirstOrDefault returns null while
    /// no page view has been built yet, which the callers' waits allow for.
    /// </summary>
    private static Control? PageView(Window window) =>
        window.GetVisualDescendants().OfType<ContentControl>().Single(c => c.Name == "CurrentPageHost")
            .GetVisualDescendants().OfType<UserControl>().FirstOrDefault();

    private static MainWindow Open(MainViewModel vm)
    {
        var window = new MainWindow { DataContext = vm, WindowState = WindowState.Normal, Width = 1280, Height = 800 };
        window.Show();
        // Running pending dispatcher jobs lets the first layout pass happen before the window is
        // returned.
        Dispatcher.UIThread.RunJobs();
        return window;
    }

    [Fact]
    public Task The_main_window_opens_on_the_dashboard_beside_the_sidebar() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var vm = MainViewModel(sp);
        var window = Open(vm);

        await Until(() => PageView(window) is DashboardView);
        // The view in the host must be bound to the very object in CurrentPage, not just to a view
        // model of the same type.
        Assert.Same(vm.CurrentPage, PageView(window)!.DataContext);
        // The sidebar labels are read from each button's Content; a button whose Content is not a
        // string contributes null.
        var sidebar = window.GetVisualDescendants().OfType<Button>().Select(b => b.Content as string).ToList();
        Assert.Contains("Clienti", sidebar);
        Assert.Contains("Fatture", sidebar);

        // The headless platform renders the frame. It is saved as a PNG only when
        // LORRENIX_SCREENSHOT_DIR is set and non-empty.
        var frame = window.CaptureRenderedFrame();
        Assert.NotNull(frame);
        var shots = Environment.GetEnvironmentVariable("LORRENIX_SCREENSHOT_DIR");
        if (!string.IsNullOrEmpty(shots))
            frame!.Save(Path.Combine(shots, "main-window.png"));
        window.Close();
        return true;
    });

    [Fact]
    public Task Each_navigation_command_shows_its_page_view_with_its_view_model() => ViewsTestApp.Run(async () =>
    {
        // Every LorrenixModule value is passed to the host, so the pages of all modules can open.
        await using var sp = await _host.OpenAsync(null, Enum.GetValues<LorrenixModule>());
        var vm = MainViewModel(sp);
        var window = Open(vm);
        // Operators and the agent chat need the operator dialogs and a chat service: without them
        // their commands leave the page as it is.
        string[] noPage = ["NavigateToOperatorsCommand", "NavigateToAgentChatCommand"];

        // The commands are found by reflection as properties starting with "NavigateTo", using
        // ordinal comparison.
        var commands = typeof(MainViewModel).GetProperties()
            .Where(p => p.Name.StartsWith("NavigateTo", StringComparison.Ordinal) && !noPage.Contains(p.Name))
            .ToList();
        // A lower bound of 20 stops a lookup that finds no commands from passing the test.
        Assert.True(commands.Count >= 20);
        foreach (var command in commands)
        {
            ((CommunityToolkit.Mvvm.Input.IRelayCommand)command.GetValue(vm)!).Execute(null);
            var page = vm.CurrentPage;
            // This waits until the hosted view is bound to the new page. A view left over from the
            // previous command would still match a plain type check.
            await Until(() => PageView(window)?.DataContext == page);
            var view = PageView(window)!;
            // The view must be named after its view model minus the trailing "Model". For example,
            // CustomersViewModel needs a CustomersView.
            Assert.Equal(page.GetType().Name[..^"Model".Length], view.GetType().Name);
        }
        window.Close();
        return true;
    });

    [Fact]
    public Task The_customer_list_shows_a_saved_customer() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var saved = await sp.GetRequiredService<ISender>().Send(new CreatePersonCustomerCommand("Giulia", "Neri"));
        Assert.False(saved.IsError);
        var vm = MainViewModel(sp);
        var window = Open(vm);

        vm.NavigateToCustomersCommand.Execute(null);
        // The test waits until the list named CustomerList exists and a TextBlock shows the
        // display name returned when the customer was created.
        await Until(() => window.GetVisualDescendants().OfType<ListBox>().Any(l => l.Name == "CustomerList")
            && window.GetVisualDescendants().OfType<TextBlock>().Any(t => t.Text == saved.Value.DisplayName));
        window.Close();
        return true;
    });

    /// <summary>
    /// Single throws when no control or more than one control of that type has the name.
    /// </summary>
    private static T Named<T>(Window window, string name) where T : Control =>
        window.GetVisualDescendants().OfType<T>().Single(c => c.Name == name);

    /// <summary>
    /// Clicking runs the Command of the one button whose Content equals the text; no pointer input
    /// is simulated. A button with a null Command throws.
    /// </summary>
    private static void Click(Window window, string content) =>
        window.GetVisualDescendants().OfType<Button>().Single(b => Equals(b.Content, content)).Command!.Execute(null);

    /// <summary>
    /// The main window on the invoices page, showing the detail of a draft saved through the
    /// new-invoice form.
    /// </summary>
    private async Task<(MainWindow Window, InvoiceDetailViewModel Detail)> OpenNewInvoiceAsync(IServiceProvider sp)
    {
        var sender = sp.GetRequiredService<ISender>();
        // Supplier data for the host's company is saved first; the draft invoice created below
        // belongs to this company.
        Assert.False((await sender.Send(new SaveSupplierInfoCommand(
            _host.CompanyId.ToString(), "IT", "01234567897", "01234567897", "Studio Bianchi", "", "", "Ordinary",
            "Via Roma", "1", "20121", "Milano", "MI", "IT"))).IsError);
        var vm = MainViewModel(sp);
        var window = Open(vm);
        // The selected company is loaded asynchronously, so the test waits for it before
        // navigating.
        await Until(() => vm.SelectedCompany is not null);

        vm.NavigateToInvoicesCommand.Execute(null);
        var invoices = (InvoicesViewModel)vm.CurrentPage;
        // The test waits until the invoice list has finished loading before it opens the
        // new-invoice form.
        await Until(() => !invoices.IsLoading);
        invoices.NewInvoiceCommand.Execute(null);
        // NewInvoiceCommand sets CreateForm. The Temp* fields enter the customer directly in the
        // form.
        var form = invoices.CreateForm!;
        form.Number = "7/2025";
        form.TempFirstName = "Anna";
        form.TempLastName = "Verdi";
        form.TempFiscalCode = "VRDNNA85C41H501Q";
        form.TempStreet = "Via Po";
        form.TempPostalCode = "00198";
        form.TempCity = "Roma";
        await form.SaveCommand.ExecuteAsync(null);
        var detail = invoices.InvoiceDetail!;
        // After saving, the invoices page shows the draft's detail. The test waits until that
        // detail carries the number 7/2025.
        await Until(() => detail.Number == "7/2025");
        return (window, detail);
    }

    [Fact]
    public Task The_invoice_detail_shows_a_line_added_through_its_form() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var (window, detail) = await OpenNewInvoiceAsync(sp);

        // The line is entered through the detail's controls, as a user does.
        Click(window, "Aggiungi riga");
        // Clicking opens the line form asynchronously, so the test waits for its description box
        // before filling it.
        await Until(() => window.GetVisualDescendants().OfType<TextBox>().Any(c => c.Name == "LineDescriptionBox"));
        Named<TextBox>(window, "LineDescriptionBox").Text = "Seduta di osteopatia";
        // The line is 2 units at 45.
        Named<NumericUpDown>(window, "LineQuantityBox").Value = 2;
        Named<NumericUpDown>(window, "LineUnitPriceBox").Value = 45;
        Named<Button>(window, "SaveLineButton").Command!.Execute(null);

        // The line must appear in the rendered InvoiceLines list and also as the only entry in the
        // detail's Lines.
        await Until(() => Named<ItemsControl>(window, "InvoiceLines").GetVisualDescendants().OfType<TextBlock>()
            .Any(t => t.Text == "Seduta di osteopatia"));
        Assert.Equal("Seduta di osteopatia", Assert.Single(detail.Lines).Description);
        window.Close();
        return true;
    });

    [Fact]
    public Task The_invoice_detail_saves_a_stamp_and_a_payment_set_through_its_controls() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        var (window, detail) = await OpenNewInvoiceAsync(sp);

        Click(window, "Bollo e ritenuta");
        // IsEffectivelyVisible also accounts for hidden ancestors, so this waits until the stamp
        // editor is actually shown.
        await Until(() => Named<CheckBox>(window, "ApplyStampBox").IsEffectivelyVisible);
        Named<CheckBox>(window, "ApplyStampBox").IsChecked = true;
        Named<Button>(window, "SaveBolloRitenutaButton").Command!.Execute(null);
        // Both conditions are needed: the stamp is applied and the stamp-and-withholding editor
        // has closed.
        await Until(() => detail.HasStamp && !detail.IsEditingBolloRitenuta);

        Click(window, "Aggiungi pagamento");
        await Until(() => Named<TextBox>(window, "PaymentAmountBox").IsEffectivelyVisible);
        // Only the amount is typed. The saved row is recognised by the text "Bonifico" that it
        // shows.
        Named<TextBox>(window, "PaymentAmountBox").Text = "90";
        Named<Button>(window, "SavePaymentButton").Command!.Execute(null);
        await Until(() => Named<ItemsControl>(window, "PaymentRows").GetVisualDescendants().OfType<TextBlock>()
            .Any(t => t.Text == "Bonifico"));

        // The invoice is read back through a query, so the assertions check what was stored rather
        // than the view model.
        var saved = (await sp.GetRequiredService<ISender>().Send(new GetInvoiceByIdQuery(detail.Id))).Value;
        // No amount was typed for the stamp: the 2.00 follows from ticking ApplyStampBox alone.
        Assert.Equal(2.00m, saved.Stamp.Amount);
        Assert.Equal(90m, Assert.Single(saved.Payments).Amount.Amount);
        window.Close();
        return true;
    });
}
