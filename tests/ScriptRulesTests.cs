using System;
using System.Linq;
using System.Reflection;
using Xunit;
using static ScriptEditorTests;

// The script editor's compiler as its Compile button runs it: LintRunner.RunAnalysis on the text.
// Keywords and function names are hidden strings; the tests ask the program for them.
public class ScriptRulesTests
{
    private static string ElseIf => Keyword(-766032322);
    // Function id 12, two arguments.
    private static string TwoArgumentFunction => Keyword(-766294783);

    private static LintResult Compile(string script)
    {
        return new LintRunner(new TokenCounter(), null).RunAnalysis(script, 1);
    }

    private static byte[] Code(string script)
    {
        LintResult result = Compile(script);
        Assert.True(result.IsSuccess(), script);
        byte[] image = result.GetImage();
        return image.Skip(10 + image[8] * 4).ToArray();
    }

    // The line of the one error, for a script that does not compile.
    private static int ErrorLine(string script)
    {
        LintResult result = Compile(script);
        Assert.False(result.IsSuccess(), script);
        Assert.Null(result.GetImage());
        return Assert.Single(result.GetErrors()).GetNumber();
    }

    [Fact]
    public void OperatorsBindByPrecedenceAndGroupLeftToRight()
    {
        // (A - B) - C
        Assert.Equal(new byte[] { 2, 0, 2, 1, 0x21, 2, 2, 0x21, 4 }, Code("A - B - C"));
        // A < (B | ((C & D) ^ E))
        Assert.Equal(new byte[] { 2, 0, 2, 1, 2, 2, 2, 3, 0x38, 2, 4, 0x3A, 0x39, 0x30, 4 }, Code("A < B | C & D ^ E"));
        Assert.Equal(new byte[] { 2, 0, 2, 1, 0x20, 2, 2, 0x24, 4 }, Code("(A + B) % C"));
    }

    [Fact]
    public void LocalsTakeTheSlotsAfterTheFiveInputsAndAreRefusedOverAnInputTwiceOrPastEight()
    {
        byte[] image = Compile(Local + " x = A\n" + Local + " y = 2\ny = x + y\n" + Return + " y").GetImage();

        // Two locals; x in slot 5, y in slot 6: load A, store x; constant 2, store y; x + y, store
        // y; return y
        Assert.Equal(2, image[9]);
        Assert.Equal(new byte[] { 2, 0, 3, 5, 1, 0, 3, 6, 2, 5, 2, 6, 0x20, 3, 6, 2, 6, 4 }, image.Skip(14));

        Assert.Equal(2, ErrorLine(Local + " x = 1\nB = x\n" + Return + " x"));
        Assert.Equal(2, ErrorLine(Local + " x = 1\n" + Local + " x = 2\n" + Return + " x"));
        Assert.Equal(2, ErrorLine(Local + " x = 1\nz = 2\n" + Return + " x"));
        string nine = string.Concat(Enumerable.Range(0, 9).Select(i => Local + " v" + i + " = " + i + "\n"));
        Assert.Equal(9, ErrorLine(nine + Return + " v0"));
    }

    [Fact]
    public void EveryPathMustReturnAndTheScriptEndsAtItsFirstTopLevelReturn()
    {
        Assert.Equal(1, ErrorLine(If + " A > 1 " + Then + " " + Return + " 1 " + End));
        // The elseif arm only stores; the error stands at the last top-level statement.
        Assert.Equal(2, ErrorLine(Local + " x = 1\n" + If + " A > 1 " + Then + " " + Return + " 1 " + ElseIf + " A < 0 " + Then + " x = 2 " + Else + " " + Return + " 3 " + End));

        // A > 1, jump-if-false +3 past "return 1", then return 2
        Assert.Equal(new byte[] { 2, 0, 1, 0, 0x32, 0x41, 3, 0, 1, 0, 4, 1, 1, 4 }, Code(If + " A > 1 " + Then + " " + Return + " 1 " + End + "\n" + Return + " 2"));
        // No code, constant or local for what follows the return.
        byte[] image = Compile(Return + " A\n" + Local + " x = 1").GetImage();
        Assert.Equal(new byte[] { 0, 0, 2, 0, 4 }, image.Skip(8));
    }

    [Fact]
    public void CallPushesItsArgumentsThenTheFunctionIdAndMustMatchItsArgumentCount()
    {
        Assert.Equal(new byte[] { 2, 0, 1, 0, 0x50, 12, 4 }, Code(TwoArgumentFunction + "(A, 2)"));
        // Names are found in any case. A call standing as a statement drops its value.
        Assert.Equal(new byte[] { 2, 0, 1, 0, 0x50, 12, 5, 1, 1, 4 }, Code(TwoArgumentFunction.ToUpperInvariant() + "(A, 2)\n" + Return + " 0"));

        Assert.Equal(2, ErrorLine(Local + " x = 1\n" + Return + " " + TwoArgumentFunction + "(x)"));
        Assert.Equal(1, ErrorLine("nosuch(A, 2)"));
    }

    [Fact]
    public void HexBinaryAndExponentNumbersBecomeConstantsStoredOnceAndAMalformedOneIsAnErrorOnItsLine()
    {
        LintResult result = Compile("0x1F + 0b1_01 + 1.5e1 + 0x1F -- 31 + 5 + 15 + 31");

        byte[] image = result.GetImage();
        Assert.Equal(3, image[8]);
        Assert.Equal(new[] { 31f, 5f, 15f }, Enumerable.Range(0, 3).Select(i => BitConverter.ToSingle(image, 10 + i * 4)));
        Assert.Equal(new byte[] { 1, 0, 1, 1, 0x20, 1, 2, 0x20, 1, 0, 0x20, 4 }, Code("0x1F + 0b1_01 + 1.5e1 + 0x1F"));

        Assert.Equal(2, ErrorLine(Local + " x = 1\n" + Return + " 12abc"));
        Assert.Equal(3, ErrorLine(Local + " x = 1\n-- 0x\n" + Return + " 0x"));
    }

    [Fact]
    public void ParseErrorsAreReportedOnTheLineWhereTheScriptBreaks()
    {
        Assert.Equal(2, ErrorLine(If + " A > 1 " + Then + "\n" + Return + " 1"));
        Assert.Equal(2, ErrorLine(Local + " x = 1\nx\n" + Return + " x"));
        Assert.Equal(3, ErrorLine(Local + " x = 1\n\n" + Return + " x +"));
        // Nothing but empty statements: no statement to end the script, line unknown.
        Assert.Equal(0, ErrorLine(";;"));
        // The error is the compiler's own for a script that never returns.
        Assert.Equal(Assert.Single(Compile(Local + " x = 1").GetErrors()).GetName(), Assert.Single(Compile(";;").GetErrors()).GetName());
    }

    [Fact]
    public void EveryConstantOfAnImageIsCountedInItsHeader()
    {
        Func<int, string> sumOf = count => string.Join(" + ", Enumerable.Range(0, count));

        byte[] image = Compile(sumOf(255)).GetImage();
        Assert.Equal(255, image[8]);
        Assert.Equal(254f, BitConverter.ToSingle(image, 10 + 254 * 4));
        // A 256th constant would make the one-byte count 0 and the code be read from the constants.
        Assert.Equal(1, ErrorLine(sumOf(256)));
    }
}
