/*
 * Turns a token list into a Block syntax tree by recursive descent. Each method handles one
 * precedence level and calls the next tighter one, folding repeated operators left to right.
 * ParseChunk first asks IsSingleExpression, which does a trial parse and then rewinds, whether the
 * whole input is one expression; if not, it loops over statements. The only state is the token
 * list and the cursor pos, and tokens are read only through Peek and Advance. Failures throw
 * ErrorCodeException with the offending token's Index and Count, which the tree nodes also store
 * as Line and Column.
 */
using System;
using System.Collections.Generic;

// ============================================================
// PARSER — recursive descent, produces AST
// Grammar:
//   Chunk      → EOF | Expr ';'* EOF | (';'* Statement)* EOF
//   Statement  → LocalDecl | IfStmt | ReturnStmt | ExprStmt | Assignment
//   ExprStmt   → FuncCall  (standalone expression statement)
//   LocalDecl  → 'local' Ident '=' Expr
//   Assignment → Ident '=' Expr
//   IfStmt     → 'if' Expr 'then' Statement* ('elseif' Expr 'then' Statement*)* ('else' Statement*)? 'end'
//   ReturnStmt → 'return' Expr
//   Expr       → Or
//   Or         → And ('or' And)*
//   And        → Comparison ('and' Comparison)*
//   Comparison → BitOr (('<' | '<=' | '>' | '>=' | '==' | '!=') BitOr)*
//   BitOr      → BitXor ('|' BitXor)*
//   BitXor     → BitAnd ('^' BitAnd)*
//   BitAnd     → Shift ('&' Shift)*
//   Shift      → Additive (('<<' | '>>') Additive)*
//   Additive   → Multiplicative (('+' | '-') Multiplicative)*
//   Multiplicative → Unary (('*' | '/' | '%') Unary)*
//   Unary      → ('-' | '~' | 'not') Unary | Power
//   Power      → Primary ('**' Unary)?
//   Primary    → Number | Ident FuncCall? | '(' Expr ')'
//   FuncCall   → '(' (Expr (',' Expr)*)? ')'
// ============================================================

internal sealed class TokenParser
{
    /// <summary>
    /// The list must end with an Eof token: every loop stops on Eof, and Peek does no bounds check,
    /// so running past the end would throw from the list indexer.
    /// </summary>
    private readonly List<ValueDescriptor> tokens;
    /// <summary>
    /// Index of the next unconsumed token; IsSingleExpression saves and restores it to backtrack.
    /// </summary>
    private int pos;

    public TokenParser(List<ValueDescriptor> tokens)
    {
        this.tokens = tokens;
        pos = 0;
    }

    /// <summary>
    /// Offset 1 gives the one-token lookahead used to tell `x = ...` and `f(...)` apart from other
    /// forms.
    /// </summary>
    private ValueDescriptor Peek(int offset = 0)
    {
        int idx = pos + offset;
        return tokens[idx];
    }

    private ValueDescriptor Advance()
    {
        ValueDescriptor t = tokens[pos];
        pos++;
        return t;
    }

    /// <summary>
    /// On a mismatch it throws without consuming, so the error points at the unexpected token.
    /// </summary>
    private ValueDescriptor Expect(TokenKind type, string context)
    {
        ValueDescriptor t = Peek();
        if (t.ValueType != type)
            throw new ErrorCodeException("Expected " + context + " but found '" + t.Label + "'", t.Index, t.Count);
        return Advance();
    }

    // --- Chunk ---

    public Block ParseChunk()
    {
        // The result is one of three shapes: empty input, a single expression, or a list of
        // statements. IsExpression is set to true only in the empty case.
        Block block = new Block
        {
            Statements = new List<Statement>(),
            IsExpression = false
        };

        if (Peek().ValueType == TokenKind.Eof)
        {
            block.IsExpression = true;
            block.Statements.Add(new ExpressionStatement
            {
                Value = new NumberLiteral { Value = 0d, Line = 1, Column = 1 },
                Line = 1,
                Column = 1
            });
            return block;
        }

        if (IsSingleExpression())
        {
            ValueDescriptor start = Peek();
            // The trial parse in IsSingleExpression rewound pos, so the expression is parsed again
            // here for real.
            Expression expr = ParseExpr();
            while (Peek().ValueType == TokenKind.Semicolon) Advance();
            if (Peek().ValueType != TokenKind.Eof)
            {
                ValueDescriptor t = Peek();
                throw new ErrorCodeException("Unexpected token '" + t.Label + StringLookup.GetString(-766292669), t.Index, t.Count);
            }
            // A token's Index and Count are carried into the node's Line and Column, here taken
            // from the expression's first token.
            block.Statements.Add(new ExpressionStatement { Value = expr, Line = start.Index, Column = start.Count });
            return block;
        }

        while (Peek().ValueType != TokenKind.Eof)
        {
            // Skip empty statements
            while (Peek().ValueType == TokenKind.Semicolon) Advance();

            // This check handles trailing semicolons: after skipping them the input may already be
            // at Eof, and ParseStatement would reject that token.
            if (Peek().ValueType == TokenKind.Eof)
                break;

            block.Statements.Add(ParseStatement());
        }
        return block;
    }

    /// <summary>
    /// Returns true only if one expression, optionally followed by semicolons, consumes all input.
    /// For example, `f(1)` is true, so a lone call becomes an expression chunk rather than a
    /// CallStatement. For `f(1) g(2)`, Ident follows the first call instead of Eof, giving false
    /// and the statement path.
    /// </summary>
    private bool IsSingleExpression()
    {
        TokenKind kind = Peek().ValueType;
        // Statement keywords and `Ident =` are ruled out by lookahead alone, without a trial
        // parse.
        if (kind == TokenKind.KwLocal || kind == TokenKind.KwIf || kind == TokenKind.KwReturn)
            return false;
        if (kind == TokenKind.Ident && Peek(1).ValueType == TokenKind.Assign)
            return false;

        int start = pos;
        try
        {
            ParseExpr();
            while (Peek().ValueType == TokenKind.Semicolon) Advance();
            bool atEnd = Peek().ValueType == TokenKind.Eof;
            // pos is restored on success too, since ParseChunk reparses from the start.
            pos = start;
            return atEnd;
        }
        catch (ErrorCodeException)
        {
            // Only parse errors mean "not an expression"; any other exception propagates with pos
            // left where it failed.
            pos = start;
            return false;
        }
    }

    private Statement ParseStatement()
    {
        ValueDescriptor t = Peek();
        switch (t.ValueType)
        {
            case TokenKind.KwLocal:
                return ParseLocalDecl();
            case TokenKind.KwIf:
                return ParseIfStmt();
            case TokenKind.KwReturn:
                return ParseReturnStmt();
            // A bare identifier is only a statement when followed by `=` or `(`; for example, `x`
            // on its own here throws Unexpected identifier.
            case TokenKind.Ident:
                if (Peek(1).ValueType == TokenKind.Assign)
                    return ParseAssignment();
                else if (Peek(1).ValueType == TokenKind.LParen)
                    return ParseExprStmt();
                else
                    throw new ErrorCodeException("Unexpected identifier '" + t.Label + "'", t.Index, t.Count);
            default:
                throw new ErrorCodeException("Unexpected token '" + t.Label + "'", t.Index, t.Count);
        }
    }

    /// <summary>
    /// The declaration's position comes from the `local` keyword, not from the name.
    /// </summary>
    private Statement ParseLocalDecl()
    {
        ValueDescriptor kw = Advance();
        ValueDescriptor name = Expect(TokenKind.Ident, "variable name");
        Expect(TokenKind.Assign, "'='");
        Expression value = ParseExpr();
        return new LocalDeclaration
        {
            Name = name.Label,
            Value = value,
            Line = kw.Index,
            Column = kw.Count
        };
    }

    /// <summary>
    /// The second Advance skips the `=` without checking it; this relies on ParseStatement having
    /// already seen Ident followed by Assign.
    /// </summary>
    private Statement ParseAssignment()
    {
        ValueDescriptor name = Advance();
        Advance();
        Expression value = ParseExpr();
        return new AssignStatement
        {
            Name = name.Label,
            Value = value,
            Line = name.Index,
            Column = name.Count
        };
    }

    /// <summary>
    /// The call is parsed as a full expression and then checked. For example, `f(1) + 2` yields a
    /// BinaryExpression and is rejected, even though it starts with a call.
    /// </summary>
    private Statement ParseExprStmt()
    {
        ValueDescriptor start = Peek();
        Expression expr = ParseExpr();
        // Only a CallExpression is allowed as a standalone expression statement
        if (!(expr is CallExpression))
            throw new ErrorCodeException("Expression statements must be function calls", start.Index, start.Count);
        return new CallStatement { Expr = expr, Line = start.Index, Column = start.Count };
    }

    /// <summary>
    /// A return becomes an ExpressionStatement, the same node type used for a bare expression
    /// chunk, positioned at the `return` keyword.
    /// </summary>
    private Statement ParseReturnStmt()
    {
        ValueDescriptor kw = Advance();
        Expression value = ParseExpr();
        return new ExpressionStatement { Value = value, Line = kw.Index, Column = kw.Count };
    }

    /// <summary>
    /// Builds one IfChain whose branches are in source order, with the else branch marked by a null
    /// Condition. For example, `if a then f() elseif b then g() else h() end` gives three branches,
    /// the last with no condition.
    /// </summary>
    private Statement ParseIfStmt()
    {
        ValueDescriptor kw = Advance();
        Expression condition = ParseExpr();
        Expect(TokenKind.KwThen, "'then'");
        // The body stops at any of the three keywords but leaves it unconsumed, so the checks
        // below can see which one ended it.
        List<Statement> thenBody = ParseBlock(TokenKind.KwElseIf, TokenKind.KwElse, TokenKind.KwEnd);

        IfChain ifStmt = new IfChain
        {
            Branches = new List<IfBranch>(),
            Line = kw.Index,
            Column = kw.Count
        };
        ifStmt.Branches.Add(new IfBranch { Condition = condition, Body = thenBody });

        while (Peek().ValueType == TokenKind.KwElseIf)
        {
            Advance();
            Expression elseIfCond = ParseExpr();
            Expect(TokenKind.KwThen, "'then'");
            List<Statement> elseIfBody = ParseBlock(TokenKind.KwElseIf, TokenKind.KwElse, TokenKind.KwEnd);
            ifStmt.Branches.Add(new IfBranch { Condition = elseIfCond, Body = elseIfBody });
        }

        if (Peek().ValueType == TokenKind.KwElse)
        {
            Advance();
            // Only `end` closes an else body, so an `elseif` after `else` reaches ParseStatement
            // and throws Unexpected token.
            List<Statement> elseBody = ParseBlock(TokenKind.KwEnd);
            ifStmt.Branches.Add(new IfBranch { Condition = null, Body = elseBody });
        }

        Expect(TokenKind.KwEnd, "'end'");
        return ifStmt;
    }

    /// <summary>
    /// A terminator is returned to the caller unconsumed; reaching Eof first is an error because
    /// every block here must be closed by a keyword. Nested ifs recurse through ParseStatement.
    /// </summary>
    private List<Statement> ParseBlock(params TokenKind[] terminators)
    {
        List<Statement> statements = new List<Statement>();
        while (true)
        {
            // Skip empty statements
            while (Peek().ValueType == TokenKind.Semicolon) Advance();

            TokenKind tt = Peek().ValueType;
            if (tt == TokenKind.Eof)
                throw new ErrorCodeException("Unexpected end of script; expected 'end'", Peek().Index, Peek().Count);

            foreach (TokenKind term in terminators)
                if (tt == term)
                    return statements;

            statements.Add(ParseStatement());
        }
    }

    // --- Expressions ---

    private Expression ParseExpr()
    {
        return ParseOr();
    }

    /// <summary>
    /// Left-associative by looping: `a or b or c` becomes `(a or b) or c`. The binary parsers below
    /// follow the same pattern at tighter levels.
    /// </summary>
    private Expression ParseOr()
    {
        Expression left = ParseAnd();
        while (Peek().ValueType == TokenKind.KwOr)
        {
            ValueDescriptor op = Advance();
            Expression right = ParseAnd();
            left = new BinaryExpression { Op = "or", Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    private Expression ParseAnd()
    {
        Expression left = ParseComparison();
        while (Peek().ValueType == TokenKind.KwAnd)
        {
            ValueDescriptor op = Advance();
            Expression right = ParseComparison();
            left = new BinaryExpression { Op = "and", Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    /// <summary>
    /// Comparisons also fold left rather than chain: `a &lt; b &lt; c` becomes `(a &lt; b) &lt; c`,
    /// comparing the first result against c.
    /// </summary>
    private Expression ParseComparison()
    {
        Expression left = ParseBitOr();
        while (true)
        {
            ValueDescriptor t = Peek();
            string op = null;
            switch (t.ValueType)
            {
                case TokenKind.Lt: op = "<"; break;
                case TokenKind.Le: op = "<="; break;
                case TokenKind.Gt: op = ">"; break;
                case TokenKind.Ge: op = ">="; break;
                case TokenKind.Eq: op = "=="; break;
                case TokenKind.Ne: op = "!="; break;
            }
            // Any token that is not a comparison operator ends the loop without being consumed.
            if (op == null)
                return left;
            Advance();
            Expression right = ParseBitOr();
            left = new BinaryExpression { Op = op, Left = left, Right = right, Line = t.Index, Column = t.Count };
        }
    }

    private Expression ParseBitOr()
    {
        Expression left = ParseBitXor();
        while (Peek().ValueType == TokenKind.Pipe)
        {
            ValueDescriptor op = Advance();
            Expression right = ParseBitXor();
            left = new BinaryExpression { Op = "|", Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    private Expression ParseBitXor()
    {
        Expression left = ParseBitAnd();
        while (Peek().ValueType == TokenKind.Caret)
        {
            ValueDescriptor op = Advance();
            Expression right = ParseBitAnd();
            left = new BinaryExpression { Op = "^", Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    /// <summary>
    /// Because BitAnd sits below BitOr, `1 | 2 &amp; 3` groups as `1 | (2 &amp; 3)`.
    /// </summary>
    private Expression ParseBitAnd()
    {
        Expression left = ParseShift();
        while (Peek().ValueType == TokenKind.Amp)
        {
            ValueDescriptor op = Advance();
            Expression right = ParseShift();
            left = new BinaryExpression { Op = "&", Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    /// <summary>
    /// Shifts bind looser than addition, so `1 &lt;&lt; 2 + 3` groups as `1 &lt;&lt; (2 + 3)`.
    /// </summary>
    private Expression ParseShift()
    {
        Expression left = ParseAdditive();
        while (Peek().ValueType == TokenKind.Shl || Peek().ValueType == TokenKind.Shr)
        {
            ValueDescriptor op = Advance();
            string opStr = op.ValueType == TokenKind.Shl ? "<<" : ">>";
            Expression right = ParseAdditive();
            left = new BinaryExpression { Op = opStr, Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    /// <summary>
    /// Example: `8 - 3 - 2` folds to `(8 - 3) - 2`, which is 3, not 7.
    /// </summary>
    private Expression ParseAdditive()
    {
        Expression left = ParseMultiplicative();
        while (Peek().ValueType == TokenKind.Plus || Peek().ValueType == TokenKind.Minus)
        {
            ValueDescriptor op = Advance();
            string opStr = op.ValueType == TokenKind.Plus ? "+" : "-";
            Expression right = ParseMultiplicative();
            left = new BinaryExpression { Op = opStr, Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    private Expression ParseMultiplicative()
    {
        Expression left = ParseUnary();
        while (Peek().ValueType == TokenKind.Star || Peek().ValueType == TokenKind.Slash || Peek().ValueType == TokenKind.Percent)
        {
            ValueDescriptor op = Advance();
            string opStr = op.ValueType == TokenKind.Star ? "*" : op.ValueType == TokenKind.Slash ? "/" : "%";
            Expression right = ParseUnary();
            left = new BinaryExpression { Op = opStr, Left = left, Right = right, Line = op.Index, Column = op.Count };
        }
        return left;
    }

    /// <summary>
    /// Prefix operators recurse, so `- - x` nests two UnaryExpressions. Because unary sits above
    /// power, `-2 ** 2` parses as `-(2 ** 2)`.
    /// </summary>
    private Expression ParseUnary()
    {
        if (Peek().ValueType == TokenKind.Tilde)
        {
            ValueDescriptor op = Advance();
            Expression operand = ParseUnary();
            return new UnaryExpression { Op = "~", Operand = operand, Line = op.Index, Column = op.Count };
        }
        if (Peek().ValueType == TokenKind.Minus)
        {
            ValueDescriptor op = Advance();
            Expression operand = ParseUnary();
            return new UnaryExpression { Op = "-", Operand = operand, Line = op.Index, Column = op.Count };
        }
        if (Peek().ValueType == TokenKind.KwNot)
        {
            ValueDescriptor op = Advance();
            Expression operand = ParseUnary();
            return new UnaryExpression { Op = "not", Operand = operand, Line = op.Index, Column = op.Count };
        }
        return ParsePower();
    }

    private Expression ParsePower()
    {
        Expression baseExpr = ParsePrimary();
        if (Peek().ValueType == TokenKind.StarStar)
        {
            ValueDescriptor op = Advance();
            // Using ParseUnary for the exponent makes `**` right-associative and allows a signed
            // exponent. For example, `2 ** 3 ** 2` becomes `2 ** (3 ** 2)`, which is 512, and `2
            // ** -1` is accepted.
            Expression exp = ParseUnary(); // Right-associative
            return new BinaryExpression { Op = "**", Left = baseExpr, Right = exp, Line = op.Index, Column = op.Count };
        }
        return baseExpr;
    }

    private Expression ParsePrimary()
    {
        ValueDescriptor t = Peek();
        switch (t.ValueType)
        {
            case TokenKind.Number:
                Advance();
                // A number literal's value is taken from the token's Scale field.
                return new NumberLiteral { Value = t.Scale, Line = t.Index, Column = t.Count };

            case TokenKind.Ident:
                Advance();
                // An identifier directly followed by `(` becomes a call; `f()` gives an empty
                // argument list, and `f(1,)` throws when ParseExpr meets the `)`.
                if (Peek().ValueType == TokenKind.LParen)
                {
                    Advance(); // consume '('
                    List<Expression> args = new List<Expression>();
                    if (Peek().ValueType != TokenKind.RParen)
                    {
                        args.Add(ParseExpr());
                        while (Peek().ValueType == TokenKind.Comma)
                        {
                            Advance();
                            args.Add(ParseExpr());
                        }
                    }
                    Expect(TokenKind.RParen, "')'");
                    return new CallExpression { FunctionName = t.Label, Arguments = args, Line = t.Index, Column = t.Count };
                }
                return new IdentifierExpression { Name = t.Label, Line = t.Index, Column = t.Count };

            case TokenKind.LParen:
                Advance();
                Expression expr = ParseExpr();
                Expect(TokenKind.RParen, "')'");
                // Parentheses only steer grouping; no node is made for them, and the inner
                // expression is returned as is.
                return expr;

            // Any token that cannot start an operand ends up here, including Eof when an
            // expression is cut short, such as `1 +` at the end of input.
            default:
                throw new ErrorCodeException("Unexpected token '" + t.Label + "'", t.Index, t.Count);
        }
    }
}
