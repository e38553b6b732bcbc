using LLama;
using LLama.Common;
using LLama.Sampling;
using Microsoft.Extensions.Logging;

namespace Lorrenix.Infrastructure.Help;

/// <summary>
/// A GGUF model loaded with LLamaSharp (CPU). Kept apart from LlamaHelpGeneratorService so that the
/// native libraries are touched only once a model file is actually loaded.
/// </summary>
internal sealed class LlamaModel : IDisposable
{
    private const uint ContextSize = 4096;
    private const int MaxAnswerTokens = 1024;
    private readonly LLamaWeights _weights;
    private readonly ModelParams _params;
    private readonly ILogger _logger;

    private LlamaModel(LLamaWeights weights, ModelParams parameters, ILogger logger)
    {
        _weights = weights;
        _params = parameters;
        _logger = logger;
    }

    public static async Task<LlamaModel> LoadAsync(string modelPath, ILogger logger, CancellationToken ct)
    {
        var parameters = new ModelParams(modelPath) { ContextSize = ContextSize, GpuLayerCount = 0 };
        var weights = await LLamaWeights.LoadFromFileAsync(parameters, ct);
        return new LlamaModel(weights, parameters, logger);
    }

    /// <summary>Streams the continuation of a prompt already laid out in the model's chat format.</summary>
    public IAsyncEnumerable<string> InferAsync(string prompt, string stopText, CancellationToken ct)
    {
        var executor = new StatelessExecutor(_weights, _params, _logger) { ApplyTemplate = false };
        var inference = new InferenceParams
        {
            MaxTokens = MaxAnswerTokens,
            AntiPrompts = [stopText],
            SamplingPipeline = new DefaultSamplingPipeline { Temperature = 0.3f },
        };
        return executor.InferAsync(prompt, inference, ct);
    }

    public void Dispose() => _weights.Dispose();
}
