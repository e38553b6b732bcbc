using System.Globalization;
using System.Text;

namespace Lorrenix.Infrastructure.Help.Embedding;

/// <summary>
/// BERT uncased tokenization from a vocab.txt (one token per line, the line number is its id):
/// basic tokenization (clean, lowercase, strip accents, split on whitespace and punctuation) and
/// greedy longest-match WordPiece with "##" continuations, wrapped in [CLS] ... [SEP].
/// </summary>
public sealed class WordPieceTokenizer
{
    private const int MaxCharsPerWord = 100;
    private readonly Dictionary<string, long> _vocab;
    private readonly long _unk, _cls, _sep;

    public WordPieceTokenizer(string vocabTxtPath)
    {
        _vocab = new Dictionary<string, long>(StringComparer.Ordinal);
        long id = 0;
        foreach (var line in File.ReadLines(vocabTxtPath))
            _vocab.TryAdd(line.TrimEnd('\r'), id++);
        _unk = _vocab["[UNK]"];
        _cls = _vocab["[CLS]"];
        _sep = _vocab["[SEP]"];
    }

    /// <summary>Token ids with [CLS] first and [SEP] last, at most maxLength in all.</summary>
    public long[] Encode(string text, int maxLength)
    {
        var ids = new List<long> { _cls };
        foreach (var word in BasicTokenize(text))
        {
            WordPiece(word, ids);
            if (ids.Count >= maxLength - 1) break;
        }
        if (ids.Count > maxLength - 1) ids.RemoveRange(maxLength - 1, ids.Count - (maxLength - 1));
        ids.Add(_sep);
        return ids.ToArray();
    }

    private static IEnumerable<string> BasicTokenize(string text)
    {
        var sb = new StringBuilder();
        foreach (var ch in text.Normalize(NormalizationForm.FormD))
        {
            if (ch == 0 || ch == 0xFFFD || (char.IsControl(ch) && !char.IsWhiteSpace(ch))) continue;
            if (CharUnicodeInfo.GetUnicodeCategory(ch) == UnicodeCategory.NonSpacingMark) continue;
            if (IsCjk(ch) || IsPunctuation(ch)) sb.Append(' ').Append(ch).Append(' ');
            else sb.Append(char.IsWhiteSpace(ch) ? ' ' : char.ToLowerInvariant(ch));
        }
        return sb.ToString().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    }

    private void WordPiece(string word, List<long> ids)
    {
        if (word.Length > MaxCharsPerWord)
        {
            ids.Add(_unk);
            return;
        }
        var pieces = new List<long>();
        var start = 0;
        while (start < word.Length)
        {
            long? found = null;
            var end = word.Length;
            for (; end > start; end--)
            {
                var piece = start > 0 ? "##" + word[start..end] : word[start..end];
                if (_vocab.TryGetValue(piece, out var pieceId))
                {
                    found = pieceId;
                    break;
                }
            }
            // A word with a part that no vocabulary piece matches becomes one [UNK].
            if (found is null)
            {
                ids.Add(_unk);
                return;
            }
            pieces.Add(found.Value);
            start = end;
        }
        ids.AddRange(pieces);
    }

    private static bool IsPunctuation(char ch) =>
        (ch >= 33 && ch <= 47) || (ch >= 58 && ch <= 64) || (ch >= 91 && ch <= 96) || (ch >= 123 && ch <= 126)
        || char.IsPunctuation(ch);

    private static bool IsCjk(char ch) =>
        (ch >= 0x4E00 && ch <= 0x9FFF) || (ch >= 0x3400 && ch <= 0x4DBF) || (ch >= 0xF900 && ch <= 0xFAFF);
}
