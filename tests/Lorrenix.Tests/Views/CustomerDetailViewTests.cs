/*
 * Opens MainWindow headless over a PersistenceHost store that holds one person customer. It
 * navigates to the customer list, selects that customer, and checks that the detail's invoice
 * preview is hidden both in the view model and in the rendered AppointmentInvoicePreviewView. Both
 * waits pump the UI dispatcher in bounded loops of up to 2000 tries 10 ms apart, about 20 seconds
 * each.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Lorrenix.Application.Customers.Commands;
using Lorrenix.Infrastructure.Presentation.Generated;
using Lorrenix.Infrastructure.Presentation.ViewModels;
using Lorrenix.Infrastructure.Presentation.ViewModels.Customers;
using Lorrenix.Infrastructure.Presentation.Views;
using Lorrenix.Infrastructure.Presentation.Views.Customers;
using Lorrenix.Tests.Persistence;
using Microsoft.Extensions.DependencyInjection;
using NSubstitute;
using Synaptrix;

namespace Lorrenix.Tests.Views;

/// <summary>The customer detail in the main window, on a real store.</summary>
public sealed class CustomerDetailViewTests : IDisposable
{
    /// <summary>
    /// The host registers the generated Synaptrix handlers of the presentation infrastructure, so
    /// the commands sent here are handled.
    /// </summary>
    private readonly PersistenceHost _host = new() { Register = sc => sc.AddSynaptrixHandlers() };

    public void Dispose() => _host.Dispose();

    [Fact]
    public Task A_customer_detail_without_an_invoice_preview_hides_the_invoice_panel() => ViewsTestApp.Run(async () =>
    {
        await using var sp = await _host.OpenAsync();
        Assert.False((await sp.GetRequiredService<ISender>().Send(new CreatePersonCustomerCommand("Giulia", "Neri"))).IsError);
        var ctor = typeof(MainViewModel).GetConstructors().Single();
        // MainViewModel is built through its only constructor. Each parameter comes from the
        // provider; if the provider has none, an optional parameter gets null and a required one
        // gets an NSubstitute substitute.
        var vm = (MainViewModel)ctor.Invoke(ctor.GetParameters()
            .Select(p => sp.GetService(p.ParameterType) ?? (p.HasDefaultValue ? null : Substitute.For([p.ParameterType], []))).ToArray());
        var window = new MainWindow { DataContext = vm, Width = 1280, Height = 800 };
        window.Show();

        vm.NavigateToCustomersCommand.Execute(null);
        var customers = (CustomersViewModel)vm.CurrentPage;
        // The customer list loads asynchronously, so the loop runs dispatcher jobs until an entry
        // appears. If it never does, the Single below throws.
        for (var i = 0; i < 2000 && customers.Customers.Count == 0; i++) { Dispatcher.UIThread.RunJobs(); await Task.Delay(10); }
        customers.SelectedCustomer = customers.Customers.Single();
        // This waits until the preview view exists in the visual tree, so the Single lookup below
        // can find it.
        for (var i = 0; i < 2000 && !window.GetVisualDescendants().OfType<AppointmentInvoicePreviewView>().Any(); i++)
        {
            Dispatcher.UIThread.RunJobs();
            await Task.Delay(10);
        }

        // The panel is shown only while the detail holds a preview.
        Assert.False(customers.CustomerDetail!.ShowInvoicePanel);
        Assert.False(window.GetVisualDescendants().OfType<AppointmentInvoicePreviewView>().Single().IsVisible);
        window.Close();
        return true;
    });
}
