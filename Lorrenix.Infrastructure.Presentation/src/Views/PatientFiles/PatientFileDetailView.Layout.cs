/*
 * Builds the patient file detail view in code as a four-row grid: a header with title and action
 * buttons, a strip of alert banners, a body and a status footer. Every value is bound by property
 * path to the view's data context. The body pairs a sidebar list with a content host that shows
 * the context's ActiveEditor. Each editor view-model type is mapped to its own builder through
 * data templates registered on the view, so changing ActiveEditor swaps the form shown. Theme
 * brushes come from resource observables rather than fixed colours.
 */
using System;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles;
using Lorrenix.Infrastructure.Presentation.ViewModels.PatientFiles.Editors;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Styling;
using FluentIcons.Avalonia;
using FluentIcons.Common;

namespace Lorrenix.Infrastructure.Presentation.Views.PatientFiles;

public partial class PatientFileDetailView : UserControl
{
    /// <summary>
    /// The converter resource and editor templates are registered before any control is created, so
    /// they are already in place when the view's content is built and bound. Rows
    /// "Auto,Auto,*,Auto" let header, alerts and footer size to their content while the body takes
    /// all remaining height. Each Create method sets its own Grid.Row, so the order of the Add
    /// calls does not decide where a part appears.
    /// </summary>
    private void InitializeComponent()
    {
        Resources.Add("EnumConverter", EmergencyContactsLayout.BuildEnumConverter());
        AddEditorTemplates();

        var root = new Grid { RowDefinitions = new RowDefinitions("Auto,Auto,*,Auto") };
        root.Children.Add(CreateHeader());
        root.Children.Add(CreateAlerts());
        root.Children.Add(CreateBody());
        root.Children.Add(CreateFooter());
        Content = root;
    }

    /// <summary>
    /// Avalonia picks a data template by the type of the content, so each editor view-model type
    /// below gets exactly one builder. An editor view model with no line here would have no builder
    /// to match it in the editor host.
    /// </summary>
    private void AddEditorTemplates()
    {
        AddEditorTemplate<ContattiEmergenzaEditorViewModel>(BuildContattiEmergenzaEditor);
        AddEditorTemplate<MedicoCuranteEditorViewModel>(BuildMedicoCuranteEditor);
        AddEditorTemplate<MotivoConsultoEditorViewModel>(BuildMotivoConsultoEditor);
        AddEditorTemplate<CaratteristicheDoloreEditorViewModel>(BuildCaratteristicheDoloreEditor);
        AddEditorTemplate<BodyChartEditorViewModel>(BuildBodyChartEditor);
        AddEditorTemplate<SintomiAssociatiEditorViewModel>(BuildSintomiAssociatiEditor);
        AddEditorTemplate<LimitazioniFunzionaliEditorViewModel>(BuildLimitazioniFunzionaliEditor);
        AddEditorTemplate<StileDiVitaEditorViewModel>(BuildStileDiVitaEditor);
        AddEditorTemplate<AnamnesiPatologicaRemotaEditorViewModel>(BuildAnamnesiPatologicaRemotaEditor);
        AddEditorTemplate<AnamnesiPatologicaProssimaEditorViewModel>(BuildAnamnesiPatologicaProssimaEditor);
        AddEditorTemplate<AnamnesiFamiliareEditorViewModel>(BuildAnamnesiFamiliareEditor);
        AddEditorTemplate<AllergieIntolleranzeEditorViewModel>(BuildAllergieIntolleranzeEditor);
        AddEditorTemplate<TerapiaFarmacologicaEditorViewModel>(BuildTerapiaFarmacologicaEditor);
        AddEditorTemplate<RevisioneSistemiOsteopaticaEditorViewModel>(BuildRevisioneSistemiOsteopaticaEditor);
        AddEditorTemplate<ValutazioneBiomeccanicaEditorViewModel>(BuildValutazioneBiomeccanicaEditor);
        AddEditorTemplate<RedFlagsEditorViewModel>(BuildRedFlagsEditor);
        AddEditorTemplate<AnamnesiLocomotoreEditorViewModel>(BuildAnamnesiLocomotoreEditor);
        AddEditorTemplate<AnamnesiPatologicaRemotaMedicaEditorViewModel>(BuildAnamnesiPatologicaRemotaMedicaEditor);
        AddEditorTemplate<AnamnesiPatologicaProssimaMedicaEditorViewModel>(BuildAnamnesiPatologicaProssimaMedicaEditor);
        AddEditorTemplate<AnamnesiFisiologicaMedicaEditorViewModel>(BuildAnamnesiFisiologicaMedicaEditor);
        AddEditorTemplate<RevisioneSistemiMedicaEditorViewModel>(BuildRevisioneSistemiMedicaEditor);
        AddEditorTemplate<AnamnesiGinecologicaEditorViewModel>(BuildAnamnesiGinecologicaEditor);
        AddEditorTemplate<AnamnesiLavorativaEditorViewModel>(BuildAnamnesiLavorativaEditor);
        AddEditorTemplate<MotivoConsultazionePsicologicaEditorViewModel>(BuildMotivoConsultazionePsicologicaEditor);
        AddEditorTemplate<StoriaProblemaPsicologicoEditorViewModel>(BuildStoriaProblemaPsicologicoEditor);
        AddEditorTemplate<StoriaPersonaleSviluppoEditorViewModel>(BuildStoriaPersonaleSviluppoEditor);
        AddEditorTemplate<ProfiloPersonalitaEditorViewModel>(BuildProfiloPersonalitaEditor);
        AddEditorTemplate<AnamnesiPsichiatricaEditorViewModel>(BuildAnamnesiPsichiatricaEditor);
        AddEditorTemplate<RischioClinicoEditorViewModel>(BuildRischioClinicoEditor);
    }

    /// <summary>
    /// Both template arguments, the data item and the name scope, are ignored and build takes no
    /// parameters. The control it returns therefore receives its data only through the DataContext
    /// of the presenter that hosts it. A new control is built each time the template is applied.
    /// </summary>
    private void AddEditorTemplate<TEditor>(Func<Control> build)
    {
        DataTemplates.Add(new FuncDataTemplate<TEditor>((_, _) => build()));
    }

    /// <summary>
    /// Column "*" gives the title block all spare width and pushes the "Auto" action column to the
    /// right edge.
    /// </summary>
    private Control CreateHeader()
    {
        var titleRow = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        titleRow.Children.Add(new SymbolIcon { Symbol = Symbol.Person, FontSize = 20 });

        var title = new TextBlock
        {
            FontSize = 18,
            FontWeight = FontWeight.SemiBold,
            VerticalAlignment = VerticalAlignment.Center
        };
        title.Bind(TextBlock.TextProperty, new Binding("PatientDisplayName"));
        titleRow.Children.Add(title);
        titleRow.Children.Add(CreateBadge("AccentFillColorSubtleBrush", "Profile"));
        titleRow.Children.Add(CreateBadge("SystemFillColorSuccessBackgroundBrush", "Status"));

        var updatedAt = new TextBlock { FontSize = 11 };
        BindResource(updatedAt, TextBlock.ForegroundProperty, "TextFillColorSecondaryBrush");
        // The format shows day/month/year followed by 24-hour time after the Italian label. OneWay
        // is set explicitly because the value is only displayed.
        updatedAt.Bind(TextBlock.TextProperty, new Binding("LastUpdatedAt")
        {
            StringFormat = "Ultimo aggiornamento: {0:dd/MM/yyyy HH:mm}",
            Mode = BindingMode.OneWay
        });

        var info = new StackPanel { Spacing = 3 };
        Grid.SetColumn(info, 0);
        info.Children.Add(titleRow);
        info.Children.Add(updatedAt);

        var exportButton = CreateActionButton(Symbol.DocumentPdf, "Esporta PDF", "ExportClinicalProfileCommand");
        // The leading "!" negates the bound flag, so this button is disabled while IsExporting is
        // true. The access-log button shares the same flag, so neither export can start while
        // another export runs.
        exportButton.Bind(IsEnabledProperty, new Binding("!IsExporting"));

        var accessLogButton = CreateActionButton(Symbol.ShieldCheckmark, "Log accessi", "ExportAuditLogCommand");
        accessLogButton.Bind(IsEnabledProperty, new Binding("!IsExporting"));

        // Reload and save have no IsEnabled binding of their own; only the IsSaving bar placed
        // before them signals a save in progress.
        var reloadButton = CreateActionButton(Symbol.ArrowSync, "Ricarica", "ReloadCommand");

        var saveButton = CreateActionButton(Symbol.Save, "Salva", "SaveCommand");
        // The "accent" style class makes this button use the theme's accent button style.
        saveButton.Classes.Add("accent");

        var actions = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        Grid.SetColumn(actions, 1);
        actions.Children.Add(CreateBusyIndicator("IsExporting"));
        actions.Children.Add(exportButton);
        actions.Children.Add(accessLogButton);
        actions.Children.Add(CreateBusyIndicator("IsSaving"));
        actions.Children.Add(reloadButton);
        actions.Children.Add(saveButton);

        var headerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
        headerGrid.Children.Add(info);
        headerGrid.Children.Add(actions);

        var header = new Border
        {
            BorderThickness = new Thickness(0, 0, 0, 1),
            Padding = new Thickness(16, 10),
            Child = headerGrid
        };
        Grid.SetRow(header, 0);
        BindResource(header, Border.BackgroundProperty, "SubtleFillColorTransparentBrush");
        BindResource(header, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");
        return header;
    }

    /// <summary>
    /// Each banner is hidden unless its Has… flag is true. Because row 1 is "Auto", the strip takes
    /// no height when all three flags are false.
    /// </summary>
    private Control CreateAlerts()
    {
        var alerts = new StackPanel { Spacing = 2 };
        Grid.SetRow(alerts, 1);
        alerts.Children.Add(CreateAlert("HasRedFlagsAlert", "RedFlagsAlert"));
        alerts.Children.Add(CreateAlert("HasAllergiesAlert", "AllergiesAlert"));
        alerts.Children.Add(CreateAlert("HasClinicalRiskAlert", "ClinicalRiskAlert"));
        return alerts;
    }

    private Control CreateBody()
    {
        // The item template ignores the item it is given; BuildComponentItem's controls bind
        // through the DataContext each list item receives. Selection is not bound to the view
        // model here; changes go to OnSidebarSelectionChanged.
        var sidebar = new ListBox
        {
            ItemTemplate = new FuncDataTemplate<ComponentSidebarItemViewModel>((_, _) => BuildComponentItem())
        };
        sidebar.Bind(ItemsControl.ItemsSourceProperty, new Binding("Sidebar"));
        sidebar.SelectionChanged += OnSidebarSelectionChanged;

        var sidebarBorder = new Border
        {
            BorderThickness = new Thickness(0, 0, 1, 0),
            Child = sidebar
        };
        Grid.SetColumn(sidebarBorder, 0);
        BindResource(sidebarBorder, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");

        var editorHost = new ContentControl();
        editorHost.Bind(ContentControl.ContentProperty, new Binding("ActiveEditor"));
        // While the host has the ":empty" pseudo-class, its whole template is replaced by the
        // BuildEmptySelection placeholder. Once ActiveEditor gives it content, the style stops
        // matching and the normal template, and with it the editor data templates, applies again.
        editorHost.Styles.Add(new Style(x => x.OfType<ContentControl>().Class(":empty"))
        {
            Setters =
            {
                new Setter(TemplatedControl.TemplateProperty,
                    new FuncControlTemplate<ContentControl>((_, _) => BuildEmptySelection()))
            }
        });

        // The ScrollViewer lets a tall editor scroll inside the star-sized body row instead of
        // growing the window.
        var editorBorder = new Border
        {
            Padding = new Thickness(20),
            Child = new ScrollViewer { Content = editorHost }
        };
        Grid.SetColumn(editorBorder, 1);

        // The sidebar column is fixed at 260 pixels and the editor column takes the rest.
        var body = new Grid { ColumnDefinitions = new ColumnDefinitions("260,*") };
        Grid.SetRow(body, 2);
        body.Children.Add(sidebarBorder);
        body.Children.Add(editorBorder);
        return body;
    }

    /// <summary>
    /// Status and error each get half the width ("*,*"). Each is hidden when its text is null or
    /// empty, so either, both or neither can show at once.
    /// </summary>
    private Control CreateFooter()
    {
        var status = new TextBlock();
        Grid.SetColumn(status, 0);
        status.Bind(TextBlock.TextProperty, new Binding("StatusMessage"));
        BindResource(status, TextBlock.ForegroundProperty, "SystemFillColorSuccessBrush");
        status.Bind(IsVisibleProperty, new Binding("StatusMessage") { Converter = StringConverters.IsNotNullOrEmpty });

        var error = new TextBlock { HorizontalAlignment = HorizontalAlignment.Right };
        Grid.SetColumn(error, 1);
        error.Bind(TextBlock.TextProperty, new Binding("ErrorMessage"));
        BindResource(error, TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");
        error.Bind(IsVisibleProperty, new Binding("ErrorMessage") { Converter = StringConverters.IsNotNullOrEmpty });

        var footerGrid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,*") };
        footerGrid.Children.Add(status);
        footerGrid.Children.Add(error);

        var footer = new Border
        {
            BorderThickness = new Thickness(0, 1, 0, 0),
            Padding = new Thickness(12, 6),
            Child = footerGrid
        };
        Grid.SetRow(footer, 3);
        BindResource(footer, Border.BorderBrushProperty, "CardStrokeColorDefaultBrush");
        return footer;
    }

    /// <summary>
    /// Shared by the header badges: the background comes from the given theme resource key and the
    /// text is bound to the given property path.
    /// </summary>
    private static Border CreateBadge(string backgroundKey, string textPath)
    {
        var text = new TextBlock { FontSize = 11 };
        text.Bind(TextBlock.TextProperty, new Binding(textPath));

        var badge = new Border
        {
            CornerRadius = new CornerRadius(3),
            Padding = new Thickness(6, 2),
            VerticalAlignment = VerticalAlignment.Center,
            Child = text
        };
        BindResource(badge, Border.BackgroundProperty, backgroundKey);
        return badge;
    }

    /// <summary>
    /// The bar animates continuously and is shown only while the boolean at visiblePath is true.
    /// </summary>
    private static ProgressBar CreateBusyIndicator(string visiblePath)
    {
        var progress = new ProgressBar
        {
            IsIndeterminate = true,
            Width = 100,
            Height = 3,
            VerticalAlignment = VerticalAlignment.Center
        };
        progress.Bind(IsVisibleProperty, new Binding(visiblePath));
        return progress;
    }

    /// <summary>
    /// Only the command is bound. The label text is fixed, and any enabling beyond the command's
    /// own state comes from bindings added by the caller.
    /// </summary>
    private static Button CreateActionButton(Symbol symbol, string text, string commandPath)
    {
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        content.Children.Add(new SymbolIcon { Symbol = symbol, FontSize = 14 });
        content.Children.Add(new TextBlock { Text = text });

        var button = new Button
        {
            Padding = new Thickness(10, 6),
            Content = content
        };
        button.Bind(Button.CommandProperty, new Binding(commandPath));
        return button;
    }

    /// <summary>
    /// The banner is hidden unless the boolean at visiblePath is true, and its message is bound to
    /// textPath. It always uses the critical colours from the theme.
    /// </summary>
    private static Border CreateAlert(string visiblePath, string textPath)
    {
        var text = new TextBlock { FontWeight = FontWeight.Medium };
        text.Bind(TextBlock.TextProperty, new Binding(textPath));
        BindResource(text, TextBlock.ForegroundProperty, "SystemFillColorCriticalBrush");

        var alert = new Border
        {
            Padding = new Thickness(12, 6),
            Child = text
        };
        BindResource(alert, Border.BackgroundProperty, "SystemFillColorCriticalBackgroundBrush");
        alert.Bind(IsVisibleProperty, new Binding(visiblePath));
        return alert;
    }

    /// <summary>
    /// GetResourceObservable looks the key up through the control's resource chain and pushes a new
    /// value whenever that resource changes, such as on a theme switch. That lets brushes update
    /// without rebuilding the controls. It is static so the static helpers above can use it too.
    /// </summary>
    private static void BindResource(Control target, AvaloniaProperty property, string key)
    {
        target.Bind(property, target.GetResourceObservable(key));
    }
}
