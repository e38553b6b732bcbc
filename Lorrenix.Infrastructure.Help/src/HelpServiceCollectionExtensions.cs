using Lorrenix.Application.Embedding;
using Lorrenix.Application.Help;
using Lorrenix.Infrastructure.Help.Embedding;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.Help;

public static class HelpServiceCollectionExtensions
{
    /// <summary>
    /// The guide search (help.blite, indexed from the shipped guide at first use), the sentence
    /// embeddings (model.onnx + vocab.txt) and the AI model choice and download. The AI model
    /// itself (ILlmGeneratorService, IAgentChatService) is registered by the platform host.
    /// </summary>
    public static IServiceCollection AddHelpSearch(
        this IServiceCollection services,
        string blitePath,
        string modelOnnxPath,
        string vocabTxtPath)
    {
        services.AddSingleton(_ => new HelpDbContext(blitePath));
        services.AddSingleton<ITextEmbeddingService>(sp => new OnnxTextEmbeddingService(
            modelOnnxPath, vocabTxtPath, sp.GetRequiredService<ILogger<OnnxTextEmbeddingService>>()));
        services.AddSingleton<IHelpSearchService, HelpSearchService>();
        services.AddSingleton<ILlmModelSelectionService, LlmModelSelectionService>();
        services.AddSingleton<IModelDownloadService>(_ => new ModelDownloadService());
        services.AddSingleton<IModelDownloadTracker, ModelDownloadTracker>();
        return services;
    }
}
