using Avalonia;
using Avalonia.Logging;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Lorrenix.Application.Agent;
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Help;
using Serilog.Extensions.Logging;
using System;

namespace Lorrenix.Desktop;

sealed class Program
{
    // Initialization code. Don't use any Avalonia, third-party APIs or any
    // SynchronizationContext-reliant code before AppMain is called: things aren't initialized
    // yet and stuff might break.
    [STAThread]
    public static void Main(string[] args)
    {
        App.PlatformExtraServices = services =>
        {
            // Resolve model catalog + models dir at composition time so the
            // (also synchronous) DI factory doesn't need to perform IO.
            var modelsDir = AppPaths.GetModelsDirectory();
            var pref = LlmModelPreferenceStore.Load();
            // A saved model choice takes precedence; the RAM-based suggestion is used only when no
            // preference was stored.
            var variant = pref is not null
                ? LlmModelCatalog.FindById(pref)
                : LlmModelCatalog.SuggestForAvailableRam();

            services.AddSingleton<LlamaHelpGeneratorService>(sp =>
            {
                // Falls back to a Serilog factory when the container has no ILoggerFactory
                // registered.
                var loggerFactory = sp.GetService<ILoggerFactory>()
                    ?? new SerilogLoggerFactory();
                return new LlamaHelpGeneratorService(variant, modelsDir,
                    loggerFactory.CreateLogger<LlamaHelpGeneratorService>());
            });

            // Both interfaces forward to the one LlamaHelpGeneratorService singleton, so help and
            // agent chat share a single loaded model instead of each getting its own instance.
            services.AddSingleton<ILlmGeneratorService>(sp =>
                sp.GetRequiredService<LlamaHelpGeneratorService>());

            services.AddSingleton<IAgentChatService>(sp =>
                sp.GetRequiredService<LlamaHelpGeneratorService>());
        };
        BuildAvaloniaApp()
            .StartWithClassicDesktopLifetime(args);
    }

    // Avalonia configuration, don't remove; also used by visual designer.
    public static AppBuilder BuildAvaloniaApp()
        => AppBuilder.Configure<App>()
            .UsePlatformDetect()
            .WithInterFont()
            .LogToTrace(LogEventLevel.Warning);
}
