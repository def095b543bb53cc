using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Checks and compiles a script with the project's own compiler: named constants from the token
/// counter are replaced by their numbers, then the Lexer, TokenParser and BytecodeCompiler run.
/// RunAnalysis does it at once; StartAnalysis does it in the background after typing pauses and
/// hands the errors to the result handlers.
/// </summary>
public sealed class LintRunner : IDisposable
{
    /// <summary>
    /// Leading bytes of a compiled script image: a four-character tag and the image format version,
    /// followed by the script slot, the code length, the constant and local counts, the constants
    /// and the code (the layout BytecodeDisassembler reads).
    /// </summary>
    private static readonly byte[] ImageTag = Encoding.ASCII.GetBytes("FLSC");
    private const byte ImageVersion = 1;
    private const int AnalysisDelayMilliseconds = 300;

    private readonly TokenCounter tokenCounter;
    private readonly object gate = new object();
    private string toolPath;
    private Action beforeRunHandler;
    private Action<List<ChannelDescriptor2>> resultHandler;
    private CancellationTokenSource pending;
    private bool disposed;

    public LintRunner(TokenCounter tokenCounter, string toolPath)
    {
        this.tokenCounter = tokenCounter;
        this.toolPath = toolPath;
    }

    public string GetToolPath() => toolPath;

    public void SetToolPath(string value)
    {
        toolPath = value;
    }

    public void AddBeforeRunHandler(Action handler)
    {
        lock (gate) beforeRunHandler += handler;
    }

    public void AddResultHandler(Action<List<ChannelDescriptor2>> handler)
    {
        lock (gate) resultHandler += handler;
    }

    /// <summary>
    /// Analyses the text on a worker thread once no newer text has arrived for a short while; a
    /// newer call cancels the older one. Handlers run on the worker thread.
    /// </summary>
    public void StartAnalysis(string text)
    {
        CancellationTokenSource source;
        lock (gate)
        {
            if (disposed) return;
            pending?.Cancel();
            source = new CancellationTokenSource();
            pending = source;
        }

        CancellationToken token = source.Token;
        Task.Delay(AnalysisDelayMilliseconds, token).ContinueWith(delay =>
        {
            if (delay.IsCanceled || token.IsCancellationRequested) return;
            Action before;
            Action<List<ChannelDescriptor2>> after;
            lock (gate)
            {
                before = beforeRunHandler;
                after = resultHandler;
            }
            before?.Invoke();
            LintResult result = RunAnalysis(text, 0);
            if (!token.IsCancellationRequested) after?.Invoke(result.GetErrors());
        }, TaskScheduler.Default);
    }

    /// <summary>
    /// Compiles the text for one script slot. On success the result holds the compiled image and no
    /// errors; on failure it holds the first error, with its 1-based line (0 when unknown).
    /// </summary>
    public LintResult RunAnalysis(string text, int scriptIndex)
    {
        string source = text ?? string.Empty;
        if (tokenCounter != null) source = tokenCounter.ReplaceTokens(source);

        try
        {
            List<ValueDescriptor> tokens = new Lexer(source).Tokenize();
            Block block = new TokenParser(tokens).ParseChunk();
            BytecodeCompiler compiler = new BytecodeCompiler();
            compiler.CompileScript(block);
            return new LintResult(new List<ChannelDescriptor2>(), true, BuildImage(compiler, scriptIndex));
        }
        catch (ParseException2 ex)
        {
            return Failure(ex.Line, ex.Message);
        }
        catch (ErrorCodeException ex)
        {
            return Failure(ex.PrimaryCode, ex.Message);
        }
        catch (ParseException ex)
        {
            return Failure(ex.Line, ex.Message);
        }
        catch (ArgumentOutOfRangeException ex)
        {
            // An index fault inside the lexer, parser or compiler is reported at line 0.
            return Failure(0, ex.Message);
        }
    }

    private static LintResult Failure(int line, string message)
    {
        ChannelDescriptor2 error = new ChannelDescriptor2();
        error.SetNumber(line);
        error.SetName(message);
        return new LintResult(new List<ChannelDescriptor2> { error }, false, null);
    }

    private static byte[] BuildImage(BytecodeCompiler compiler, int scriptIndex)
    {
        byte[] code = compiler.GetBytecode();
        List<float> constants = compiler.GetConstants();
        using (MemoryStream image = new MemoryStream())
        {
            image.Write(ImageTag, 0, ImageTag.Length);
            image.WriteByte(ImageVersion);
            image.WriteByte((byte)scriptIndex);
            image.WriteByte((byte)code.Length);
            image.WriteByte((byte)(code.Length >> 8));
            image.WriteByte((byte)constants.Count);
            image.WriteByte((byte)compiler.GetLocalCount());
            foreach (float constant in constants)
            {
                byte[] bytes = BitConverter.GetBytes(constant);
                if (!BitConverter.IsLittleEndian) Array.Reverse(bytes);
                image.Write(bytes, 0, bytes.Length);
            }
            image.Write(code, 0, code.Length);
            return image.ToArray();
        }
    }

    public void Dispose()
    {
        lock (gate)
        {
            disposed = true;
            pending?.Cancel();
            pending = null;
        }
    }
}

/// <summary>Outcome of one analysis: the errors found, whether it compiled, and the compiled image.</summary>
public sealed class LintResult
{
    private readonly List<ChannelDescriptor2> errors;
    private readonly bool success;
    private readonly byte[] image;

    public LintResult(List<ChannelDescriptor2> errors, bool success, byte[] image)
    {
        this.errors = errors;
        this.success = success;
        this.image = image;
    }

    public List<ChannelDescriptor2> GetErrors() => errors;

    public bool IsSuccess() => success;

    public byte[] GetImage() => image;
}
