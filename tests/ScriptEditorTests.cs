using System;
using System.Linq;
using System.Reflection;
using Xunit;

/// <summary>
/// Tests in one xUnit collection do not run in parallel with each other.
/// </summary>
[Collection("Windows Forms")]
public class ScriptEditorTests
{
    // Keywords of the script language are hidden strings; the tests ask the program for them.
    internal static string Keyword(int id)
    {
        return HiddenStringsTests.HiddenString(id);
    }

    internal static string Local => Keyword(-766032249);
    internal static string If => Keyword(-766032139);
    internal static string Then => Keyword(-766032038);
    internal static string Else => Keyword(-766032349);
    internal static string End => Keyword(-766032181);
    internal static string Return => Keyword(-766032051);

    private static byte[] Code(byte[] image)
    {
        // Byte 8 holds the constant count. Each constant takes 4 bytes after the 10-byte header,
        // so with one constant the code starts at byte 14.
        int constants = image[8];
        return image.Skip(10 + constants * 4).ToArray();
    }

    [Fact]
    public void ExpressionScriptCompilesToAnImage()
    {
        LintResult result = new LintRunner(new TokenCounter(), null).RunAnalysis("A + 2 * B", 3);

        Assert.True(result.IsSuccess());
        Assert.Empty(result.GetErrors());
        byte[] image = result.GetImage();
        // Byte 5 holds the second argument given to RunAnalysis.
        Assert.Equal(3, image[5]);
        // Bytes 6 and 7 hold the code length, low byte first. Here that is the 9 code bytes.
        Assert.Equal(9, image[6] | (image[7] << 8));
        Assert.Equal(1, image[8]);
        // The first constant is a 4-byte float at byte 10.
        Assert.Equal(2f, BitConverter.ToSingle(image, 10));
        // load A, constant 0 (2), load B, multiply, add, return
        Assert.Equal(new byte[] { 2, 0, 1, 0, 2, 1, 0x22, 0x20, 4 }, Code(image));
    }

    [Fact]
    public void CompileErrorIsReportedWithItsLine()
    {
        string script = Local + " x = 1\n" + Return + " x + y";

        LintResult result = new LintRunner(new TokenCounter(), null).RunAnalysis(script, 1);

        Assert.False(result.IsSuccess());
        Assert.Null(result.GetImage());
        ChannelDescriptor2 error = Assert.Single(result.GetErrors());
        // y is never declared, and the error is on the second line, so its number is 2.
        Assert.Equal(2, error.GetNumber());
    }

    [Fact]
    public void IfChainJumpsArePatchedPastEachBranch()
    {
        string script = If + " A > 1 " + Then + " " + Return + " 1 " + Else + " " + Return + " 2 " + End;

        LintResult result = new LintRunner(new TokenCounter(), null).RunAnalysis(script, 1);

        Assert.True(result.IsSuccess());
        // A > 1, jump-if-false +6 to the else branch; return 1; jump +3 to the end; return 2
        Assert.Equal(new byte[] { 2, 0, 1, 0, 0x32, 0x41, 6, 0, 1, 0, 4, 0x40, 3, 0, 1, 1, 4 }, Code(result.GetImage()));
    }

    [Fact]
    public void DisassemblerListsEveryInstructionOfAnImage()
    {
        byte[] image = new LintRunner(new TokenCounter(), null).RunAnalysis(If + " A > 1 " + Then + " " + Return + " 1 " + Else + " " + Return + " 2 " + End, 1).GetImage();
        MethodInfo disassemble = typeof(LintRunner).Assembly.GetType("BytecodeDisassembler").GetMethod("Disassemble", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);

        string listing = (string)disassemble.Invoke(null, new object[] { image });

        // 4 header lines, 2 constants, the code title, 9 instructions and the size line
        string[] lines = listing.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        Assert.Equal(4 + 2 + 1 + 9 + 1, lines.Length);
        // A 3-byte buffer is shorter than the header and gives one line only.
        Assert.Single(((string)disassemble.Invoke(null, new object[] { new byte[3] })).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
    }

    [Fact]
    public void MemberListOpensAfterACountedGroupName()
    {
        ScintillaNET.Scintilla editor = new ScintillaNET.Scintilla();
        TokenCounter counter = new TokenCounter();
        // Recording "engine.rpm" makes "engine" a counted group, while "other" has no recorded
        // name.
        counter.Record("engine.rpm", 5);
        CompletionProvider completion = new CompletionProvider(editor, counter);

        editor.Text = "other.";
        editor.GotoPosition(editor.TextLength);
        completion.OnCharTyped('.');
        Assert.False(editor.AutoCActive);

        editor.Text = "engine.";
        editor.GotoPosition(editor.TextLength);
        completion.OnCharTyped('.');
        Assert.True(editor.AutoCActive);
        editor.Dispose();
    }
}
