// Stands in for QuestPDF's text element: spans with their own style, wrapped at spaces (a word
// wider than the line is cut), '\n' as a line break, page number spans resolved at layout time,
// and a block that continues on the next page line by line.
using PdfSharp.Drawing;
using QuestPDF.Infrastructure;

namespace QuestPDF.Layout;

internal enum SpanKind { Text, PageNumber, TotalPages }

internal sealed class TextSpan(string text, SpanKind kind = SpanKind.Text)
{
    public string Text { get; } = text;
    public SpanKind Kind { get; } = kind;
    public TextStyle Style { get; set; } = TextStyle.Empty;
}

internal enum TokenKind { Word, Space, Newline }

internal sealed record Token(TokenKind Kind, string Text, XFont Font, string Color, float Spacing, float Width, float Ascent, float Descent);

internal sealed class TextLine
{
    public readonly List<(Token Token, string Text, float Width)> Items = [];
    public float Width;
    public float Ascent;
    public float Descent;
    public float Height => Ascent + Descent;
}

internal sealed class TextBlock : Element
{
    public readonly List<TextSpan> Spans = [];
    /// <summary>
    /// Only left, centre and right are offered here, while QuestPDF text can also be justified.
    /// </summary>
    public HAlign Align = HAlign.Left;

    private (int Token, int Char) _position;
    private bool _drawn;
    private List<Token>? _tokens;
    private (int Page, int Total, TextStyle Style) _tokensKey;

    public override bool Completed => _drawn && _position.Token >= (_tokens?.Count ?? 0);

    public override void Reset()
    {
        _position = (0, 0);
        _drawn = false;
    }

    private List<Token> Tokens(LayoutContext ctx)
    {
        var key = (ctx.PageNumber, ctx.TotalPages, ctx.DefaultStyle);
        if (_tokens is not null && _tokensKey == key) return _tokens;

        var tokens = new List<Token>();
        foreach (var span in Spans)
        {
            var style = span.Style.Over(ctx.DefaultStyle);
            var font = ctx.Font(style);
            var color = style.Color ?? "#000000";
            var spacing = (style.Spacing ?? 0) * (style.Size ?? 12);
            var (ascent, descent) = LayoutContext.Metrics(font);
            var text = span.Kind switch
            {
                SpanKind.PageNumber => ctx.PageNumber.ToString(),
                SpanKind.TotalPages => ctx.TotalPages > 0 ? ctx.TotalPages.ToString() : "999",
                _ => span.Text
            };

            var i = 0;
            while (i < text.Length)
            {
                var c = text[i];
                if (c == '\r') { i++; continue; }
                if (c == '\n')
                {
                    tokens.Add(new Token(TokenKind.Newline, "", font, color, spacing, 0, ascent, descent));
                    i++;
                    continue;
                }
                var space = c == ' ';
                var start = i;
                while (i < text.Length && text[i] != '\n' && text[i] != '\r' && (text[i] == ' ') == space) i++;
                var piece = text[start..i];
                tokens.Add(new Token(space ? TokenKind.Space : TokenKind.Word, piece, font, color, spacing,
                    ctx.TextWidth(piece, font, spacing), ascent, descent));
            }
        }

        _tokens = tokens;
        _tokensKey = key;
        return tokens;
    }

    /// <summary>Lays out the next line from <paramref name="position"/>; null when no text is left.</summary>
    private static TextLine? NextLine(LayoutContext ctx, List<Token> tokens, ref (int Token, int Char) position, float maxWidth)
    {
        var afterWrap = position != (0, 0) && !(position.Char == 0 && tokens[position.Token - 1].Kind == TokenKind.Newline);
        if (afterWrap)
            while (position.Token < tokens.Count && position.Char == 0 && tokens[position.Token].Kind == TokenKind.Space)
                position = (position.Token + 1, 0);
        if (position.Token >= tokens.Count) return null;

        var line = new TextLine();
        Token? metricsSource = tokens[position.Token];
        float x = 0;
        var hasWord = false;
        while (position.Token < tokens.Count)
        {
            var token = tokens[position.Token];
            if (token.Kind == TokenKind.Newline)
            {
                position = (position.Token + 1, 0);
                break;
            }

            var text = position.Char == 0 ? token.Text : token.Text[position.Char..];
            var width = position.Char == 0 ? token.Width : ctx.TextWidth(text, token.Font, token.Spacing);
            if (x + width <= maxWidth + Epsilon)
            {
                line.Items.Add((token, text, width));
                x += width;
                hasWord |= token.Kind == TokenKind.Word;
                position = (position.Token + 1, 0);
                continue;
            }
            if (token.Kind == TokenKind.Space)
            {
                position = (position.Token + 1, 0);
                break;
            }
            if (!hasWord)
            {
                // A word wider than the whole line is cut where the line ends (at least one character).
                var count = 1;
                while (count < text.Length && x + ctx.TextWidth(text[..(count + 1)], token.Font, token.Spacing) <= maxWidth + Epsilon)
                    count++;
                var part = text[..count];
                line.Items.Add((token, part, ctx.TextWidth(part, token.Font, token.Spacing)));
                position = count < text.Length ? (position.Token, position.Char + count) : (position.Token + 1, 0);
            }
            break;
        }

        // Trailing spaces take no width.
        while (line.Items.Count > 0 && line.Items[^1].Token.Kind == TokenKind.Space)
            line.Items.RemoveAt(line.Items.Count - 1);
        line.Width = line.Items.Sum(i => i.Width);
        if (line.Items.Count > 0)
        {
            line.Ascent = line.Items.Max(i => i.Token.Ascent);
            line.Descent = line.Items.Max(i => i.Token.Descent);
        }
        else
        {
            line.Ascent = metricsSource.Ascent;
            line.Descent = metricsSource.Descent;
        }
        return line;
    }

    public override Space Measure(LayoutContext ctx, Area available)
    {
        if (Completed) return Space.Full(0, 0);
        var tokens = Tokens(ctx);
        var position = _position;
        float y = 0, width = 0;
        var lines = 0;
        while (NextLine(ctx, tokens, ref position, available.Width) is { } line)
        {
            if (y + line.Height > available.Height + Epsilon)
                return lines == 0 ? Space.Wrap : Space.Partial(width, y);
            y += line.Height;
            width = Math.Max(width, line.Width);
            lines++;
        }
        return Space.Full(width, y);
    }

    public override void Draw(LayoutContext ctx, Area size)
    {
        _drawn = true;
        var tokens = Tokens(ctx);
        float y = 0;
        while (true)
        {
            var position = _position;
            var line = NextLine(ctx, tokens, ref position, size.Width);
            if (line is null)
            {
                _position = position;
                break;
            }
            if (y + line.Height > size.Height + Epsilon) break;

            var x = Align switch
            {
                HAlign.Right => size.Width - line.Width,
                HAlign.Center => (size.Width - line.Width) / 2,
                _ => 0
            };
            foreach (var (token, text, width) in line.Items)
            {
                if (token.Kind == TokenKind.Word)
                    ctx.DrawText(text, token.Font, token.Color, token.Spacing, x, y + line.Ascent);
                x += width;
            }
            y += line.Height;
            _position = position;
        }
    }
}
