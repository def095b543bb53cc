public sealed partial class TableArchive {
    private int columnCount;
    /// <summary>
    /// The stream that every save and load method works on; each save method closes it when done,
    /// and each load disposes it through its reader or decoder, so one stream serves a single save
    /// or load.
    /// </summary>
    public System.IO.Stream DataStream;
    public bool IsEnabled;
    /// <summary>
    /// The names written by the save methods, one per row; GetRowCount counts this list, so it must
    /// be set before any save.
    /// </summary>
    private System.Collections.Generic.List<string> seriesNames;
    /// <summary>
    /// Filled by both load methods with the names read back, in row order.
    /// </summary>
    private string[] seriesLabels;
    /// <summary>
    /// Filled by both load methods with each row's factor, kept as float just as it was stored.
    /// </summary>
    private float[] seriesFactors;
    /// <summary>
    /// Static, so one level applies to every instance; SetCompressionPreset sets it and both
    /// compressed save methods read it when they open their encoder.
    /// </summary>
    public static K4os.Compression.LZ4.LZ4Level CompressionLevel;
    /// <summary>
    /// Multicast handler raised once per row by the load methods; only AddReadProgress and
    /// RemoveReadProgress change it, through a compare-and-swap loop.
    /// </summary>
    private System.EventHandler readProgress;
    private System.EventHandler writeProgress;
    private int version;
    private int flags;

    /// <summary>
    /// The row count is the count of series names, not the length of the values array passed to a
    /// save method, so the names list decides how many rows are written.
    /// </summary>
    public int GetRowCount() {
        return GetSeriesNames().Count;
    }

    public int GetColumnCount() {
        return columnCount;
    }

    private void SetColumnCount(int columnCount) {
        this.columnCount = columnCount;
    }

    public System.Collections.Generic.List<string> GetSeriesNames() {
        return seriesNames;
    }

    public void SetSeriesNames(System.Collections.Generic.List<string> seriesNames) {
        this.seriesNames = seriesNames;
    }

    public string[] GetSeriesLabels() {
        return seriesLabels;
    }

    public void SetSeriesLabels(string[] seriesLabels) {
        this.seriesLabels = seriesLabels;
    }

    public float[] GetSeriesFactors() {
        return seriesFactors;
    }

    public void SetSeriesFactors(float[] seriesFactors) {
        this.seriesFactors = seriesFactors;
    }

    /// <summary>
    /// Builds a new combined delegate from a snapshot and stores it only if the field still holds
    /// that snapshot. If another thread changed it in between, CompareExchange returns the newer
    /// value, which becomes the next snapshot, so neither change is lost. For example, with A and B
    /// added at once, one swap may fail and retry, leaving A+B.
    /// </summary>
    public void AddReadProgress(System.EventHandler value) {
        System.EventHandler current = readProgress;
        while (true) {
            System.EventHandler expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref readProgress, updated, expected);
            if (current != expected) {
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Same loop as adding. Delegate.Remove returns null once the last handler is gone, so the
    /// field returns to null, which GetListeners turns into an empty array. Removing a handler that
    /// is not present leaves the list as it was.
    /// </summary>
    public void RemoveReadProgress(System.EventHandler value) {
        System.EventHandler current = readProgress;
        while (true) {
            System.EventHandler expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref readProgress, updated, expected);
            if (current == expected) {
                break;
            }
        }
    }

    /// <summary>
    /// Same lock-free combine and retry as AddReadProgress, applied to the write handler.
    /// </summary>
    public void AddWriteProgress(System.EventHandler value) {
        System.EventHandler current = writeProgress;
        while (true) {
            System.EventHandler expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Combine(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref writeProgress, updated, expected);
            if (current != expected) {
                continue;
            }
            break;
        }
    }

    /// <summary>
    /// Same lock-free removal as RemoveReadProgress, for the write handler.
    /// </summary>
    public void RemoveWriteProgress(System.EventHandler value) {
        System.EventHandler current = writeProgress;
        while (true) {
            System.EventHandler expected = current;
            System.EventHandler updated = (System.EventHandler)System.Delegate.Remove(expected, value);
            current = System.Threading.Interlocked.CompareExchange(ref writeProgress, updated, expected);
            if (current == expected) {
                break;
            }
        }
    }

    public int GetVersion() {
        return version;
    }

    public void SetVersion(int version) {
        this.version = version;
    }

    public int GetFlags() {
        return flags;
    }

    public void SetFlags(int flags) {
        this.flags = flags;
    }

    /// <summary>
    /// Any value other than High or Maximum, Fast included, selects the fastest level. Because the
    /// field is static, the choice affects later compressed saves on every instance.
    /// </summary>
    public static void SetCompressionPreset(CompressionPreset preset) {
        switch (preset)
        {
            case CompressionPreset.Fast:
                CompressionLevel = K4os.Compression.LZ4.LZ4Level.L00_FAST;
                break;
            case CompressionPreset.High:
                CompressionLevel = K4os.Compression.LZ4.LZ4Level.L07_HC;
                break;
            case CompressionPreset.Maximum:
                CompressionLevel = K4os.Compression.LZ4.LZ4Level.L12_MAX;
                break;
            default:
                CompressionLevel = K4os.Compression.LZ4.LZ4Level.L00_FAST;
                break;
        }
    }

    /// <summary>
    /// Writes the uncompressed layout: row count and column count as int32 in BitConverter's
    /// machine byte order, then one record per row of name length (one byte), UTF-8 name and
    /// float32 factor, then every row as int16 values. For example, 2 rows of 3 columns named "a"
    /// and "bc" take 8 + 6 + 7 + 12 = 33 bytes.
    /// </summary>
    public void Save(short[][] values, double[] factors) {
        ProgressCounter progress = new ProgressCounter();
        ProgressSplash.SetProgress(StringLookup.GetString(-766065327));
        // The column count comes from the first row, so values must hold at least one row, and
        // every later row is read for that many entries.
        SetColumnCount(values[0].Length);
        progress.Maximum = GetRowCount();
        System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(DataStream);
        try {
            binaryWriter.Write(System.BitConverter.GetBytes(GetRowCount()), 0, 4);
            binaryWriter.Write(System.BitConverter.GetBytes(GetColumnCount()), 0, 4);
            for (int i = 0; i < GetRowCount(); i++)
            {
                string text = GetSeriesNames()[i];
                // Factors are narrowed from double to float and indexed by row, so factors needs
                // at least as many entries as there are names.
                float value = (float)factors[i];
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                // The name's byte length is stored in a single byte ahead of the name bytes.
                binaryWriter.Write(new byte[1] { (byte)bytes.Length }, 0, 1);
                binaryWriter.Write(bytes, 0, bytes.Length);
                byte[] valueBytes = System.BitConverter.GetBytes(value);
                binaryWriter.Write(valueBytes, 0, 4);
                // The shared cancel flag is checked after each name record, which ends the loop
                // early.
                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }
            GetRowCount();
            GetRowCount();
            // Both buffers are allocated once and reused for every row; each short takes two
            // bytes, so 3 columns need 6 bytes.
            byte[] rowBytes = new byte[GetColumnCount() * 2];
            short[] rowValues = new short[GetColumnCount()];
            for (int j = 0; j < GetRowCount(); j++)
            {
                for (int k = 0; k < GetColumnCount(); k++)
                {
                    rowValues[k] = values[j][k];
                }
                // BlockCopy copies the raw bytes of the shorts, so values land in machine byte
                // order, matching what the loads copy back.
                System.Buffer.BlockCopy(rowValues, 0, rowBytes, 0, rowBytes.Length);
                binaryWriter.Write(rowBytes, 0, rowBytes.Length);
                // The value is the zero-based row index, so for 10 rows the last value reported is
                // 9 while Maximum is 10.
                progress.Value = j;
                // With no write listener added, the invocation list is empty.
                System.Delegate[] invocationList = GetListeners(writeProgress);
                // Each listener runs asynchronously through BeginInvoke, with OnProgressInvoked
                // ending the call. The same counter object is passed every time, so a listener may
                // read a Value already moved on past its own row.
                for (int l = 0; l < System.Linq.Enumerable.Count(invocationList); l++)
                {
                    ((System.EventHandler)invocationList[l]).BeginInvoke(progress, System.EventArgs.Empty, OnProgressInvoked, null);
                }
                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }
        }
        finally
        {
            // Disposing the writer flushes and closes DataStream; the later Close on an already
            // closed stream has no effect.
            binaryWriter.Dispose();
        }
        DataStream.Close();
    }

    /// <summary>
    /// Reads the layout that Save writes and returns the rows. Names go to the series labels and
    /// factors to the series factors, not to the names list, and the elapsed time is printed at the
    /// end.
    /// </summary>
    public async System.Threading.Tasks.Task<short[][]> LoadAsync(System.Threading.CancellationToken cancellation)
    {
        System.Diagnostics.Stopwatch stopwatch = System.Diagnostics.Stopwatch.StartNew();
        ProgressCounter progress = new ProgressCounter();
        using (System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(DataStream))
        {
            int rowCount = System.BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
            int columns = System.BitConverter.ToInt32(binaryReader.ReadBytes(4), 0);
            // A column count above int.MaxValue / 2 is refused because a row's byte length is
            // columns * 2. For example, 1,100,000,000 columns would need 2,200,000,000 bytes, more
            // than an int can hold.
            if (rowCount < 0 || columns < 0 || columns > int.MaxValue / 2)
            {
                throw new System.IO.InvalidDataException("Table header is not valid.");
            }
            System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<float> rowFactors = new System.Collections.Generic.List<float>();
            for (int i = 0; i < rowCount; i++)
            {
                // BinaryReader.ReadByte throws EndOfStreamException when the stream ends before a
                // name's length byte.
                int count = binaryReader.ReadByte();
                labels.Add(System.Text.Encoding.UTF8.GetString(binaryReader.ReadBytes(count)));
                rowFactors.Add(System.BitConverter.ToSingle(binaryReader.ReadBytes(4), 0));
            }

            SetSeriesLabels(labels.ToArray());
            SetSeriesFactors(rowFactors.ToArray());
            progress.Maximum = rowCount;
            System.Collections.Generic.List<short[]> rows = new System.Collections.Generic.List<short[]>();

            for (int j = 0; j < rowCount; j++)
            {
                // Cancellation is checked only before each row, not while the names are read, and
                // throws OperationCanceledException.
                cancellation.ThrowIfCancellationRequested();
                // Each row is exactly columns * 2 bytes; a short stream throws
                // EndOfStreamException instead of returning a partial row.
                byte[] rowBytes = await ReadBlockAsync(binaryReader.BaseStream, columns * 2);
                short[] row = new short[columns];
                System.Buffer.BlockCopy(rowBytes, 0, row, 0, rowBytes.Length);
                rows.Add(row);

                progress.Value = j;
                // As in saving, the invocation list is empty if no read listener was added.
                System.Delegate[] invocationList = GetListeners(readProgress);
                for (int l = 0; l < System.Linq.Enumerable.Count(invocationList); l++)
                {
                    ((System.EventHandler)invocationList[l]).BeginInvoke(progress, System.EventArgs.Empty, OnProgressInvoked, null);
                }
            }

            stopwatch.Stop();
            // The elapsed milliseconds are formatted into the looked-up string and written to the
            // console.
            System.Console.WriteLine(string.Format(StringLookup.GetString(-766065493), stopwatch.ElapsedMilliseconds));
            return rows.ToArray();
        }
    }

    /// <summary>
    /// Writes the same byte layout as Save, but through an LZ4 encoder over DataStream at the
    /// static CompressionLevel; LoadCompressedAsync reads it back.
    /// </summary>
    public void SaveCompressed(short[][] values, double[] factors)
    {
        int i = default(int);
        ProgressCounter progress = new ProgressCounter();
        ProgressSplash.SetProgress(StringLookup.GetString(-766065327));
        SetColumnCount(values[0].Length);
        progress.Maximum = GetRowCount();
        // All header, name and row bytes pass through this encoder, so once decoded the content is
        // identical to what Save writes.
        K4os.Compression.LZ4.Streams.LZ4EncoderStream lZ4EncoderStream = K4os.Compression.LZ4.Streams.LZ4Stream.Encode(DataStream, CompressionLevel, 1048576, false);
        try
        {
            ((System.IO.Stream)lZ4EncoderStream).Write(System.BitConverter.GetBytes(GetRowCount()), 0, 4);
            ((System.IO.Stream)lZ4EncoderStream).Write(System.BitConverter.GetBytes(GetColumnCount()), 0, 4);
            for (i = 0; i < GetRowCount(); i++)
            {
                string text = GetSeriesNames()[i];
                float value = (float)factors[i];
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                ((System.IO.Stream)lZ4EncoderStream).WriteByte((byte)bytes.Length);
                ((System.IO.Stream)lZ4EncoderStream).Write(bytes, 0, bytes.Length);
                byte[] valueBytes = System.BitConverter.GetBytes(value);
                ((System.IO.Stream)lZ4EncoderStream).Write(valueBytes, 0, 4);
                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }
            GetRowCount();
            GetRowCount();
            byte[] rowBytes = new byte[GetColumnCount() * 2];
            short[] rowValues = new short[GetColumnCount()];
            for (int j = 0; j < GetRowCount(); j++)
            {
                for (int k = 0; k < GetColumnCount(); k++)
                {
                    rowValues[k] = values[j][k];
                }
                System.Buffer.BlockCopy(rowValues, 0, rowBytes, 0, rowBytes.Length);
                ((System.IO.Stream)lZ4EncoderStream).Write(rowBytes, 0, rowBytes.Length);
                progress.Value = j;
                System.Delegate[] invocationList = GetListeners(writeProgress);
                for (int l = 0; l < System.Linq.Enumerable.Count(invocationList); l++)
                {
                    ((System.EventHandler)invocationList[l]).BeginInvoke(progress, System.EventArgs.Empty, OnProgressInvoked, null);
                }
                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }
        }
        finally
        {
            // Disposing the encoder writes out its buffered data and ends the LZ4 frame; it has to
            // happen before DataStream.Close, or the end of the compressed data would never reach
            // the stream.
            if (lZ4EncoderStream != null)
            {
                lZ4EncoderStream.Dispose();
            }
        }
        DataStream.Close();
    }

    /// <summary>
    /// Asynchronous form of SaveCompressed with the same layout; the using block disposes the
    /// encoder, which finishes the frame, before DataStream is closed.
    /// </summary>
    public async System.Threading.Tasks.Task SaveCompressedAsync(short[][] values, double[] factors)
    {
        ProgressCounter progress = new ProgressCounter();
        ProgressSplash.SetProgress(StringLookup.GetString(-766065327));
        SetColumnCount(values[0].Length);
        progress.Maximum = GetRowCount();
        using (K4os.Compression.LZ4.Streams.LZ4EncoderStream encoderStream = K4os.Compression.LZ4.Streams.LZ4Stream.Encode(DataStream, CompressionLevel, 1048576, false))
        {
            await ((System.IO.Stream)encoderStream).WriteAsync(System.BitConverter.GetBytes(GetRowCount()), 0, 4);
            await ((System.IO.Stream)encoderStream).WriteAsync(System.BitConverter.GetBytes(GetColumnCount()), 0, 4);
            for (int i = 0; i < GetRowCount(); i++)
            {
                string text = GetSeriesNames()[i];
                float value = (float)factors[i];
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
                ((System.IO.Stream)encoderStream).WriteByte((byte)bytes.Length);
                await ((System.IO.Stream)encoderStream).WriteAsync(bytes, 0, bytes.Length);
                byte[] valueBytes = System.BitConverter.GetBytes(value);
                ((System.IO.Stream)encoderStream).Write(valueBytes, 0, 4);
                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }

            GetRowCount();
            GetRowCount();
            byte[] rowBytes = new byte[GetColumnCount() * 2];
            short[] rowValues = new short[GetColumnCount()];
            for (int j = 0; j < GetRowCount(); j++)
            {
                for (int k = 0; k < GetColumnCount(); k++)
                {
                    rowValues[k] = values[j][k];
                }

                System.Buffer.BlockCopy(rowValues, 0, rowBytes, 0, rowBytes.Length);
                await ((System.IO.Stream)encoderStream).WriteAsync(rowBytes, 0, rowBytes.Length);
                progress.Value = j;
                System.Delegate[] invocationList = GetListeners(writeProgress);
                for (int l = 0; l < System.Linq.Enumerable.Count(invocationList); l++)
                {
                    ((System.EventHandler)invocationList[l]).BeginInvoke(progress, System.EventArgs.Empty, OnProgressInvoked, null);
                }

                if (ProgressSplash.cancelled)
                {
                    break;
                }
            }
        }
        DataStream.Close();
    }

    /// <summary>
    /// Decodes an LZ4 stream written by either compressed save and parses the same layout as
    /// LoadAsync. Here the header and names are also read in loops, so short reads from the decoder
    /// are retried instead of being misread.
    /// </summary>
    public async System.Threading.Tasks.Task<short[][]> LoadCompressedAsync(System.Threading.CancellationToken cancellation)
    {
        ProgressCounter progress = new ProgressCounter();
        using (K4os.Compression.LZ4.Streams.LZ4DecoderStream decoderStream = K4os.Compression.LZ4.Streams.LZ4Stream.Decode(DataStream))
        {
            byte[] header = new byte[4];
            // One 4-byte buffer serves both header fields; the row count is taken out before the
            // second read overwrites it.
            await ReadExactlyAsync(decoderStream, header);
            int rowCount = System.BitConverter.ToInt32(header, 0);
            await ReadExactlyAsync(decoderStream, header);
            int columns = System.BitConverter.ToInt32(header, 0);
            if (rowCount < 0 || columns < 0 || columns > int.MaxValue / 2)
            {
                throw new System.IO.InvalidDataException("Table header is not valid.");
            }

            System.Collections.Generic.List<string> labels = new System.Collections.Generic.List<string>();
            System.Collections.Generic.List<float> rowFactors = new System.Collections.Generic.List<float>();
            for (int i = 0; i < rowCount; i++)
            {
                // Stream.ReadByte returns -1 at end of stream instead of throwing, hence the check
                // below.
                int length = ((System.IO.Stream)decoderStream).ReadByte();
                if (length < 0)
                {
                    throw new System.IO.EndOfStreamException(StringLookup.GetString(-766065487));
                }
                // A zero length gives an empty array, which ReadExactlyAsync returns at once, so
                // the label is an empty string.
                byte[] nameBytes = new byte[length];
                await ReadExactlyAsync(decoderStream, nameBytes);
                labels.Add(System.Text.Encoding.UTF8.GetString(nameBytes));
                byte[] factorBytes = new byte[4];
                await ReadExactlyAsync(decoderStream, factorBytes);
                rowFactors.Add(System.BitConverter.ToSingle(factorBytes, 0));
            }

            SetSeriesLabels(labels.ToArray());
            SetSeriesFactors(rowFactors.ToArray());
            progress.Maximum = rowCount;
            System.Collections.Generic.List<short[]> rows = new System.Collections.Generic.List<short[]>();

            for (int j = 0; j < rowCount; j++)
            {
                cancellation.ThrowIfCancellationRequested();
                // Rows come from the decoder, not from DataStream, with the same exact-length rule
                // as in LoadAsync.
                byte[] rowBytes = await ReadBlockAsync(decoderStream, columns * 2);
                short[] row = new short[columns];
                System.Buffer.BlockCopy(rowBytes, 0, row, 0, rowBytes.Length);
                rows.Add(row);

                progress.Value = j;
                System.Delegate[] invocationList = GetListeners(readProgress);
                for (int l = 0; l < System.Linq.Enumerable.Count(invocationList); l++)
                {
                    ((System.EventHandler)invocationList[l]).BeginInvoke(progress, System.EventArgs.Empty, OnProgressInvoked, null);
                }
            }

            return rows.ToArray();
        }
    }

    /// <summary>
    /// The listeners of a progress event, or none when no listener was added.
    /// </summary>
    private static System.Delegate[] GetListeners(System.EventHandler handlers)
    {
        return handlers != null ? handlers.GetInvocationList() : new System.Delegate[0];
    }

    /// <summary>
    /// Callback for every BeginInvoke on a progress handler. It recovers the handler from the
    /// AsyncResult and calls EndInvoke, which rethrows anything the handler threw. That error is
    /// caught and logged to the console, so it does not propagate from the callback.
    /// </summary>
    private void OnProgressInvoked(System.IAsyncResult ar)
    {
        System.EventHandler eventHandler = (System.EventHandler)((System.Runtime.Remoting.Messaging.AsyncResult)ar).AsyncDelegate;
        try
        {
            eventHandler.EndInvoke(ar);
        }
        catch
        {
            string value = StringLookup.GetString(-766065285);
            System.Console.WriteLine(value);
        }
    }

    /// <summary>
    /// ReadAsync may return fewer bytes than asked, so the loop keeps filling from the current
    /// offset; a zero-byte read means the stream ended early. For example, a 4-byte buffer may fill
    /// as 3 bytes, then 1.
    /// </summary>
    private async System.Threading.Tasks.Task ReadExactlyAsync(System.IO.Stream stream, byte[] buffer)
    {
        int offset = 0;
        int remaining = buffer.Length;
        while (remaining > 0)
        {
            int read = await stream.ReadAsync(buffer, offset, remaining);
            if (read == 0)
            {
                throw new System.IO.EndOfStreamException(StringLookup.GetString(-766065487));
            }

            offset += read;
            remaining -= read;
        }
    }

    /// <summary>
    /// Collects exactly length bytes in chunks of at most 81920 bytes. For example, 200,000 bytes
    /// arrive in reads of up to 81920, 81920 and 36160. A length of zero skips the loop and returns
    /// an empty array, so zero-column rows load as empty rows.
    /// </summary>
    private async System.Threading.Tasks.Task<byte[]> ReadBlockAsync(System.IO.Stream stream, int length)
    {
        using (System.IO.MemoryStream block = new System.IO.MemoryStream())
        {
            byte[] chunk = new byte[System.Math.Min(length, 81920)];
            int remaining = length;
            while (remaining > 0)
            {
                int read = await stream.ReadAsync(chunk, 0, System.Math.Min(chunk.Length, remaining));
                if (read == 0)
                {
                    throw new System.IO.EndOfStreamException(StringLookup.GetString(-766065487));
                }

                block.Write(chunk, 0, read);
                remaining -= read;
            }

            return block.ToArray();
        }
    }

    /// <summary>
    /// Holds a prefix, a name and a compression preset; the setters are private, so the values
    /// cannot change after construction.
    /// </summary>
    public sealed class SeriesDescriptor
    {
        private string name;
        private string prefix;
        private CompressionPreset compression;

        /// <summary>
        /// The prefix comes first in the arguments, before the name, though the name is stored
        /// first.
        /// </summary>
        public SeriesDescriptor(string prefix, string name, CompressionPreset compression)
        {
            SetName(name);
            SetPrefix(prefix);
            SetCompression(compression);
        }

        public string GetName()
        {
            return name;
        }

        private void SetName(string name)
        {
            this.name = name;
        }

        public string GetPrefix()
        {
            return prefix;
        }

        private void SetPrefix(string prefix)
        {
            this.prefix = prefix;
        }

        public CompressionPreset GetCompression()
        {
            return compression;
        }

        private void SetCompression(CompressionPreset compression)
        {
            this.compression = compression;
        }

        /// <summary>
        /// Joins prefix and name directly, so prefix "T_" and name "temp" give "T_temp"; a null
        /// part adds nothing to the result.
        /// </summary>
        public override string ToString()
        {
            return GetPrefix() + GetName();
        }
    }
}
