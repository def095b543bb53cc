/*
 * Turns source text into ValueDescriptor tokens: ValueType holds the kind, Label the text, Index
 * the start line, Count the start column, and Scale the value of a number. Tokenize picks a
 * number, identifier or operator reader from the first character. Each reader advances the shared
 * position, line and column fields past what it consumed. Malformed input raises ParseException2
 * with the token's starting line and column.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>Expression-language lexer. Skips <c>--</c> comments and whitespace; emits a flat token list ending in <see cref="TokenKind.Eof"/>.</summary>
internal sealed class Lexer
{
    private readonly string source;

    /// <summary>
    /// Index into source of the next unread character; each reader leaves it just past its token.
    /// </summary>
    private int position;

    /// <summary>
    /// 1-based line of position; only a newline character increments it.
    /// </summary>
    private int line;

    /// <summary>
    /// 1-based column of position, advanced by one per character, so a tab counts as one column;
    /// reset to 1 after each newline.
    /// </summary>
    private int column;

    public Lexer(string text)
    {
        source = text ?? string.Empty;
        position = 0;
        line = 1;
        column = 1;
    }

    /// <summary>
    /// Ordinal comparison makes keyword matching case-sensitive; text matching no key becomes an
    /// Ident token.
    /// </summary>
    private static readonly Dictionary<string, TokenKind> Keywords = new Dictionary<string, TokenKind>(StringComparer.Ordinal)
    {
        { StringLookup.GetString(-766032249), TokenKind.KwLocal },
        { StringLookup.GetString(-766032139), TokenKind.KwIf },
        { StringLookup.GetString(-766032038), TokenKind.KwThen },
        { StringLookup.GetString(-766032322), TokenKind.KwElseIf },
        { StringLookup.GetString(-766032349), TokenKind.KwElse },
        { StringLookup.GetString(-766032181), TokenKind.KwEnd },
        { StringLookup.GetString(-766032051), TokenKind.KwReturn },
        { StringLookup.GetString(-766032380), TokenKind.KwAnd },
        { StringLookup.GetString(-766032217), TokenKind.KwOr },
        { StringLookup.GetString(-766032211), TokenKind.KwNot },
    };

    public List<ValueDescriptor> Tokenize()
    {
        List<ValueDescriptor> tokens = new List<ValueDescriptor>();
        // Each pass consumes at least one character or throws, so the loop always reaches the Eof
        // return.
        while (true)
        {
            SkipWhitespaceAndComments();
            if (position >= source.Length)
            {
                tokens.Add(MakeEofToken(TokenKind.Eof, string.Empty, 0.0));
                return tokens;
            }

            // The start is captured before reading because the readers move line and column.
            int startLine = line;
            int startColumn = column;
            char ch = source[position];
            // A dot starts a number only when a digit follows, so .5 is a number while a lone dot
            // falls through to ReadOperator, which rejects it.
            if (IsDigit(ch) || ch == '.' && position + 1 < source.Length && IsDigit(source[position + 1]))
            {
                tokens.Add(ReadNumber(startLine, startColumn));
            }
            else if (IsIdentStart(ch))
            {
                tokens.Add(ReadIdentifier(startLine, startColumn));
            }
            else
            {
                tokens.Add(ReadOperator(startLine, startColumn));
            }
        }
    }

    private void SkipWhitespaceAndComments()
    {
        while (position < source.Length)
        {
            char ch = source[position];
            if (ch == ' ' || ch == '\t' || ch == '\r')
            {
                position++;
                column++;
            }
            else if (ch == '\n')
            {
                position++;
                line++;
                column = 1;
            }
            else if (ch == '-' && position + 1 < source.Length && source[position + 1] == '-')
            {
                while (position < source.Length && source[position] != '\n')
                {
                    position++;
                    column++;
                }
            }
            else
            {
                break;
            }
        }
    }

    private ValueDescriptor ReadNumber(int startLine, int startColumn)
    {
        // Only a leading 0 followed by x, X, b or B selects a prefixed reader; any other 0 is read
        // as a decimal.
        if (source[position] == '0' && position + 1 < source.Length)
        {
            char prefix = source[position + 1];
            if (prefix == 'x' || prefix == 'X')
            {
                return ReadHexNumber(startLine, startColumn);
            }

            if (prefix == 'b' || prefix == 'B')
            {
                return ReadBinaryNumber(startLine, startColumn);
            }
        }

        return ReadDecimalNumber(startLine, startColumn);
    }

    private ValueDescriptor ReadHexNumber(int startLine, int startColumn)
    {
        int start = position;
        // Skips the two prefix characters, which still belong to the token text taken from start.
        position += 2;
        column += 2;
        int digits = 0;
        ulong value = 0uL;
        while (position < source.Length)
        {
            char ch = source[position];
            if (ch == '_')
            {
                position++;
                column++;
                continue;
            }

            int digit = HexDigitValue(ch);
            if (digit < 0)
            {
                break;
            }

            // Only digits count, not underscores; 16 hex digits fill 64 bits, so a 17th digit
            // would shift bits out of value.
            if (digits >= 16)
            {
                throw new ParseException2(StringLookup.GetString(-766293207), startLine, startColumn);
            }

            // Each digit shifts in four bits: 0x1F gives 1, then (1 << 4) | 15 = 31.
            value = (value << 4) | (uint)digit;
            digits++;
            position++;
            column++;
        }

        // A prefix with no digits, such as 0x alone or 0x_, is rejected.
        if (digits == 0)
        {
            throw new ParseException2(StringLookup.GetString(-766293032), startLine, startColumn);
        }

        // A letter that is not a hex digit right after the literal, as in 0x1G, is reported
        // instead of starting an identifier.
        if (position < source.Length && IsIdentPart(source[position]))
        {
            string prefixMessage = StringLookup.GetString(-766292995);
            char c = source[position];
            throw new ParseException2(string.Concat(prefixMessage, c.ToString(), StringLookup.GetString(-766293113)), startLine, startColumn);
        }

        // Label keeps the literal as written, prefix and underscores included, while Scale holds
        // the parsed value.
        string text = source.Substring(start, position - start);
        return new ValueDescriptor
        {
            ValueType = TokenKind.Number,
            Label = text,
            Scale = value,
            Index = startLine,
            Count = startColumn,
        };
    }

    private ValueDescriptor ReadBinaryNumber(int startLine, int startColumn)
    {
        int start = position;
        position += 2;
        column += 2;
        int digits = 0;
        ulong value = 0uL;
        while (position < source.Length)
        {
            char ch = source[position];
            if (ch == '_')
            {
                position++;
                column++;
                continue;
            }

            if (ch != '0' && ch != '1')
            {
                break;
            }

            if (digits >= 64)
            {
                throw new ParseException2(StringLookup.GetString(-766293074), startLine, startColumn);
            }

            // ch - 48 turns '0' or '1' into 0 or 1; 0b101 builds 1, then 2, then 5.
            value = ((value << 1) | (uint)(ch - 48));
            digits++;
            position++;
            column++;
        }

        if (digits == 0)
        {
            throw new ParseException2(StringLookup.GetString(-766292912), startLine, startColumn);
        }

        // 0b12 is rejected here because the 2 ends the binary digits but is an identifier
        // character.
        if (position < source.Length && IsIdentPart(source[position]))
        {
            string prefixMessage = StringLookup.GetString(-766292995);
            char c = source[position];
            throw new ParseException2(string.Concat(prefixMessage, c.ToString(), StringLookup.GetString(-766292984)), startLine, startColumn);
        }

        string text = source.Substring(start, position - start);
        return new ValueDescriptor
        {
            ValueType = TokenKind.Number,
            Label = text,
            Scale = value,
            Index = startLine,
            Count = startColumn,
        };
    }

    /// <summary>
    /// Scans digits with at most one dot and one exponent marker, and leaves checking the final
    /// shape to double.TryParse.
    /// </summary>
    private ValueDescriptor ReadDecimalNumber(int startLine, int startColumn)
    {
        int start = position;
        bool seenDot = false;
        bool seenExponent = false;
        while (position < source.Length)
        {
            char ch = source[position];
            if (IsDigit(ch))
            {
                position++;
                column++;
                continue;
            }

            // A dot after the exponent ends the scan, so 1e5.2 lexes as 1e5 followed by the number
            // .2.
            if (ch == '.' && !seenDot && !seenExponent)
            {
                seenDot = true;
                position++;
                column++;
                continue;
            }

            // A second e or E ends the scan, and the identifier check below then rejects it, as in
            // 1e5e.
            if ((ch != 'e' && ch != 'E') || seenExponent)
            {
                break;
            }

            seenExponent = true;
            position++;
            column++;
            // A sign is consumed only directly after the exponent marker; elsewhere + and - end
            // the number and become operator tokens.
            if (position < source.Length && (source[position] == '+' || source[position] == '-'))
            {
                position++;
                column++;
            }
        }

        if (position < source.Length && IsIdentPart(source[position]))
        {
            string prefixMessage = StringLookup.GetString(-766292995);
            char c = source[position];
            throw new ParseException2(string.Concat(prefixMessage, c.ToString(), StringLookup.GetString(-766292974)), startLine, startColumn);
        }

        string text = source.Substring(start, position - start);
        // Shapes the scan accepts but double cannot parse, such as 1e or 1e+, fail here;
        // InvariantCulture keeps the dot as the decimal separator.
        if (!double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
        {
            throw new ParseException2(StringLookup.GetString(-766292932) + text + StringLookup.GetString(-766025229), startLine, startColumn);
        }

        return new ValueDescriptor
        {
            ValueType = TokenKind.Number,
            Label = text,
            Scale = number,
            Index = startLine,
            Count = startColumn,
        };
    }

    /// <summary>
    /// Returns 0 to 15 for a hex digit in either case, or -1, which ends the hex scan; 'c' gives 10
    /// + 2 = 12.
    /// </summary>
    private static int HexDigitValue(char ch)
    {
        if (ch >= '0' && ch <= '9')
        {
            return ch - 48;
        }

        if (ch >= 'a' && ch <= 'f')
        {
            return 10 + (ch - 97);
        }

        if (ch >= 'A' && ch <= 'F')
        {
            return 10 + (ch - 65);
        }

        return -1;
    }

    private ValueDescriptor ReadIdentifier(int startLine, int startColumn)
    {
        int start = position;
        // Letters, digits and underscores are consumed, so a keyword followed directly by one of
        // them is read as one longer identifier.
        while (position < source.Length && IsIdentPart(source[position]))
        {
            position++;
            column++;
        }

        string text = source.Substring(start, position - start);
        // Keyword tokens keep their text in Label but take the keyword's kind; neither kind sets
        // Scale.
        if (Keywords.TryGetValue(text, out var keyword))
        {
            return new ValueDescriptor
            {
                ValueType = keyword,
                Label = text,
                Index = startLine,
                Count = startColumn,
            };
        }

        return new ValueDescriptor
        {
            ValueType = TokenKind.Ident,
            Label = text,
            Index = startLine,
            Count = startColumn,
        };
    }

    private ValueDescriptor ReadOperator(int startLine, int startColumn)
    {
        char ch = source[position];
        // At the end of input next is '\0', which matches no second character below.
        char next = ((position + 1 < source.Length) ? source[position + 1] : '\0');
        // Two-character operators are tested before the single-character switch, so a pair like **
        // or <= is not split into two tokens.
        if (ch == '*' && next == '*')
        {
            Advance(2);
            return MakeToken(TokenKind.StarStar, StringLookup.GetString(-766294158), startLine, startColumn);
        }

        if (ch == '=' && next == '=')
        {
            Advance(2);
            return MakeToken(TokenKind.Eq, StringLookup.GetString(-766294225), startLine, startColumn);
        }

        if (ch == '!' && next == '=')
        {
            Advance(2);
            return MakeToken(TokenKind.Ne, StringLookup.GetString(-766294216), startLine, startColumn);
        }

        if (ch == '<' && next == '<')
        {
            Advance(2);
            return MakeToken(TokenKind.Shl, StringLookup.GetString(-766294268), startLine, startColumn);
        }

        if (ch == '>' && next == '>')
        {
            Advance(2);
            return MakeToken(TokenKind.Shr, StringLookup.GetString(-766294250), startLine, startColumn);
        }

        if (ch == '<' && next == '=')
        {
            Advance(2);
            return MakeToken(TokenKind.Le, StringLookup.GetString(-766294261), startLine, startColumn);
        }

        if (ch == '>' && next == '=')
        {
            Advance(2);
            return MakeToken(TokenKind.Ge, StringLookup.GetString(-766294243), startLine, startColumn);
        }

        switch (ch)
        {
            case '+':
                Advance(1);
                return MakeToken(TokenKind.Plus, StringLookup.GetString(-766292773), startLine, startColumn);
            case '-':
                Advance(1);
                return MakeToken(TokenKind.Minus, StringLookup.GetString(-765988582), startLine, startColumn);
            case '*':
                Advance(1);
                return MakeToken(TokenKind.Star, StringLookup.GetString(-766023305), startLine, startColumn);
            case '/':
                Advance(1);
                return MakeToken(TokenKind.Slash, StringLookup.GetString(-766295115), startLine, startColumn);
            case '%':
                Advance(1);
                return MakeToken(TokenKind.Percent, StringLookup.GetString(-766000775), startLine, startColumn);
            case '^':
                Advance(1);
                return MakeToken(TokenKind.Caret, StringLookup.GetString(-766292781), startLine, startColumn);
            case '&':
                Advance(1);
                return MakeToken(TokenKind.Amp, StringLookup.GetString(-766023297), startLine, startColumn);
            case '|':
                Advance(1);
                return MakeToken(TokenKind.Pipe, StringLookup.GetString(-766118860), startLine, startColumn);
            case '~':
                Advance(1);
                return MakeToken(TokenKind.Tilde, StringLookup.GetString(-766294191), startLine, startColumn);
            case '(':
                Advance(1);
                return MakeToken(TokenKind.LParen, StringLookup.GetString(-766025085), startLine, startColumn);
            case ')':
                Advance(1);
                return MakeToken(TokenKind.RParen, StringLookup.GetString(-766025061), startLine, startColumn);
            case ',':
                Advance(1);
                return MakeToken(TokenKind.Comma, StringLookup.GetString(-765997539), startLine, startColumn);
            case ';':
                Advance(1);
                return MakeToken(TokenKind.Semicolon, StringLookup.GetString(-766295159), startLine, startColumn);
            case '=':
                Advance(1);
                return MakeToken(TokenKind.Assign, StringLookup.GetString(-766021745), startLine, startColumn);
            case '<':
                Advance(1);
                return MakeToken(TokenKind.Lt, StringLookup.GetString(-766295125), startLine, startColumn);
            case '>':
                Advance(1);
                return MakeToken(TokenKind.Gt, StringLookup.GetString(-766295107), startLine, startColumn);
        }

        // Any other character, such as a dot with no following digit, is an error, and nothing is
        // consumed before the throw.
        throw new ParseException2(string.Concat(StringLookup.GetString(-766292757), ch.ToString(), StringLookup.GetString(-766025229)), startLine, startColumn);
    }

    private void Advance(int count)
    {
        position += count;
        column += count;
    }

    private static ValueDescriptor MakeToken(
        TokenKind kind,
        string text,
        int tokenLine,
        int tokenColumn)
    {
        return new ValueDescriptor
        {
            ValueType = kind,
            Label = text,
            Index = tokenLine,
            Count = tokenColumn,
        };
    }

    /// <summary>
    /// Eof takes the lexer's current line and column, just past the last skipped character, rather
    /// than a captured start.
    /// </summary>
    private ValueDescriptor MakeEofToken(
        TokenKind kind,
        string text,
        double value)
    {
        return new ValueDescriptor
        {
            ValueType = kind,
            Label = text,
            Scale = value,
            Index = line,
            Count = column,
        };
    }

    private static bool IsDigit(char ch)
    {
        return ch >= '0' && ch <= '9';
    }

    private static bool IsIdentStart(char ch)
    {
        return (ch >= 'A' && ch <= 'Z')
               || (ch >= 'a' && ch <= 'z')
               || ch == '_';
    }

    /// <summary>
    /// Digits may continue an identifier but not start one, because Tokenize sends a leading digit
    /// to ReadNumber.
    /// </summary>
    private static bool IsIdentPart(char ch)
    {
        if (!IsIdentStart(ch))
        {
            return IsDigit(ch);
        }

        return true;
    }
}
