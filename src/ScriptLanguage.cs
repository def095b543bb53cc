using System.Collections.Generic;

// The script language's own types: the token kinds the Lexer emits, the syntax tree TokenParser
// builds and BytecodeCompiler walks, the function table entry and the compiler's error codes.

/// <summary>Kind of one token read by the Lexer.</summary>
internal enum TokenKind
{
    Eof,
    Number,
    Ident,
    KwLocal,
    KwIf,
    KwThen,
    KwElseIf,
    KwElse,
    KwEnd,
    KwReturn,
    KwAnd,
    KwOr,
    KwNot,
    Plus,
    Minus,
    Star,
    Slash,
    Percent,
    StarStar,
    Caret,
    Amp,
    Pipe,
    Tilde,
    Shl,
    Shr,
    Eq,
    Ne,
    Lt,
    Le,
    Gt,
    Ge,
    Assign,
    LParen,
    RParen,
    Comma,
    Semicolon,
}

/// <summary>What went wrong while compiling a script; carried by ParseException.</summary>
internal enum ErrorCode
{
    ParseError = 1,
    UnknownIdentifier = 2,
    UnknownFunction = 3,
    AssignToInput = 4,
    ArgumentCountMismatch = 5,
    TooManyLocals = 6,
    TooManyConstants = 7,
    CodeTooLong = 8,
    JumpOutOfRange = 9,
    DuplicateLocal = 10,
    InternalError = 11,
}

/// <summary>
/// One built-in function of the script language. Id is the one-byte number the call opcode
/// carries; Category is the number of arguments the function takes.
/// </summary>
internal sealed class FunctionInfo
{
    public string Name;
    public byte Id;
    public int Category;
}

/// <summary>A parsed script: its top-level statements, and whether it was one bare expression.</summary>
internal sealed class Block
{
    public List<Statement> Statements;
    public bool IsExpression;
}

/// <summary>Every statement keeps the 1-based line and column where it starts.</summary>
internal abstract class Statement
{
    public int Line;
    public int Column;
}

/// <summary>A value the script returns: a bare expression or a return statement.</summary>
internal sealed class ExpressionStatement : Statement
{
    public Expression Value;
}

internal sealed class LocalDeclaration : Statement
{
    public string Name;
    public Expression Value;
}

internal sealed class AssignStatement : Statement
{
    public string Name;
    public Expression Value;
}

/// <summary>A function call standing alone; its value is discarded.</summary>
internal sealed class CallStatement : Statement
{
    public Expression Expr;
}

/// <summary>An if / elseif / else chain; an else branch has a null Condition and comes last.</summary>
internal sealed class IfChain : Statement
{
    public List<IfBranch> Branches;
}

internal sealed class IfBranch
{
    public Expression Condition;
    public List<Statement> Body;
}

/// <summary>Every expression keeps the 1-based line and column of its first token or operator.</summary>
internal abstract class Expression
{
    public int Line;
    public int Column;
}

internal sealed class NumberLiteral : Expression
{
    public double Value;
}

internal sealed class IdentifierExpression : Expression
{
    public string Name;
}

internal sealed class UnaryExpression : Expression
{
    public string Op;
    public Expression Operand;
}

internal sealed class BinaryExpression : Expression
{
    public string Op;
    public Expression Left;
    public Expression Right;
}

internal sealed class CallExpression : Expression
{
    public string FunctionName;
    public List<Expression> Arguments;
}
