using Lorrenix.Application.Embedding;
using Microsoft.Extensions.Logging;
using Microsoft.ML.OnnxRuntime;
using Microsoft.ML.OnnxRuntime.Tensors;

namespace Lorrenix.Infrastructure.Help.Embedding;

/// <summary>
/// Sentence vectors from a BERT-style ONNX encoder (all-MiniLM-L6-v2: 384 values): WordPiece
/// tokens in, mean of the token states over the attention mask, scaled to unit length. The model
/// is loaded on first use; when model.onnx or vocab.txt is missing or does not load, IsReady is
/// false.
/// </summary>
public sealed class OnnxTextEmbeddingService : ITextEmbeddingService, IDisposable
{
    private const int MaxTokens = 256;
    private readonly Lazy<(InferenceSession Session, WordPieceTokenizer Tokenizer)?> _model;
    private readonly ILogger<OnnxTextEmbeddingService> _logger;

    public OnnxTextEmbeddingService(string modelOnnxPath, string vocabTxtPath, ILogger<OnnxTextEmbeddingService> logger)
    {
        _logger = logger;
        _model = new(() => Load(modelOnnxPath, vocabTxtPath), LazyThreadSafetyMode.ExecutionAndPublication);
    }

    public bool IsReady => _model.Value is not null;

    public float[] GenerateEmbedding(string text)
    {
        var (session, tokenizer) = _model.Value
            ?? throw new InvalidOperationException("Il modello di embedding non è disponibile.");

        var ids = tokenizer.Encode(text ?? string.Empty, MaxTokens);
        var shape = new[] { 1, ids.Length };
        var inputs = new List<NamedOnnxValue>();
        foreach (var name in session.InputMetadata.Keys)
        {
            var values = name switch
            {
                "input_ids" => ids,
                "attention_mask" => Enumerable.Repeat(1L, ids.Length).ToArray(),
                "token_type_ids" => new long[ids.Length],
                _ => throw new InvalidOperationException($"Input del modello non previsto: {name}."),
            };
            inputs.Add(NamedOnnxValue.CreateFromTensor(name, new DenseTensor<long>(values, shape)));
        }

        using var results = session.Run(inputs);
        // Token states [1, tokens, hidden]: every token is real (no padding), so the masked mean is
        // the plain mean.
        var states = results.First().AsTensor<float>();
        var hidden = states.Dimensions[2];
        var vector = new float[hidden];
        for (var t = 0; t < ids.Length; t++)
            for (var h = 0; h < hidden; h++)
                vector[h] += states[0, t, h];
        double norm = 0;
        for (var h = 0; h < hidden; h++)
        {
            vector[h] /= ids.Length;
            norm += vector[h] * vector[h];
        }
        norm = Math.Max(Math.Sqrt(norm), 1e-12);
        for (var h = 0; h < hidden; h++)
            vector[h] = (float)(vector[h] / norm);
        return vector;
    }

    private (InferenceSession, WordPieceTokenizer)? Load(string modelOnnxPath, string vocabTxtPath)
    {
        if (!File.Exists(modelOnnxPath) || !File.Exists(vocabTxtPath))
        {
            _logger.LogWarning("Modello di embedding assente: {Model}, {Vocab}.", modelOnnxPath, vocabTxtPath);
            return null;
        }
        try
        {
            return (new InferenceSession(modelOnnxPath), new WordPieceTokenizer(vocabTxtPath));
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Impossibile caricare il modello di embedding {Model}.", modelOnnxPath);
            return null;
        }
    }

    public void Dispose()
    {
        if (_model.IsValueCreated) _model.Value?.Session.Dispose();
    }
}
