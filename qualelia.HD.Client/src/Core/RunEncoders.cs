using System;
using System.Collections.Generic;
using System.Text;

namespace qualelia.HD.Core
{
    /// <summary>
    /// A run of equal values: Count (1..255) times Value.
    /// </summary>
    public interface IRun<T>
    {
        byte Count { get; }
        T Value { get; }
    }

    public struct RunBool : IRun<bool>
    {
        public const byte MaxRunCount = 255;
        public byte Count;
        public bool Value;

        public RunBool(byte count, bool value)
        {
            Count = count;
            Value = value;
        }

        byte IRun<bool>.Count => Count;
        bool IRun<bool>.Value => Value;
    }

    public struct RunFloat : IRun<float>
    {
        public byte Count;
        public float Value;

        public RunFloat(byte count, float value)
        {
            Count = count;
            Value = value;
        }

        byte IRun<float>.Count => Count;
        float IRun<float>.Value => Value;
    }

    public struct RunString : IRun<string>
    {
        public byte Count;
        public string Value;

        public RunString(byte count, string value)
        {
            Count = count;
            Value = value;
        }

        byte IRun<string>.Count => Count;
        string IRun<string>.Value => Value;
    }

    [Flags]
    public enum RLEncoderOptions { None = 0, Reusable = 1, Strings = 2 }

    public interface IRLEncoder
    {
        int ByteSize { get; }

        void Serialize(byte[] buffer, int offset, out bool overflow, out int written);
    }

    /// <summary>
    /// Run-length encoding of a value sequence. The encoded form is one record per run: a count byte
    /// (1..255) and the value (bool: 1 byte, numbers: little-endian, string: int32 byte length and
    /// UTF-8 bytes).
    /// </summary>
    public abstract class RunEncoder<T> : IRLEncoder
    {
        private readonly List<KeyValuePair<byte, T>> m_runs;
        private readonly Func<T, byte[]> m_bytes;

        protected RunEncoder(int capacity = 16)
        {
            m_runs = new List<KeyValuePair<byte, T>>(capacity);
            m_bytes = ValueBytes();
        }

        public int ByteSize { get; private set; }

        public int Count => m_runs.Count;

        private static Func<T, byte[]> ValueBytes()
        {
            object f;
            if (typeof(T) == typeof(bool)) f = (Func<bool, byte[]>)(v => new[] { (byte)(v ? 1 : 0) });
            else if (typeof(T) == typeof(short)) f = (Func<short, byte[]>)BitConverter.GetBytes;
            else if (typeof(T) == typeof(int)) f = (Func<int, byte[]>)BitConverter.GetBytes;
            else if (typeof(T) == typeof(long)) f = (Func<long, byte[]>)BitConverter.GetBytes;
            else if (typeof(T) == typeof(float)) f = (Func<float, byte[]>)BitConverter.GetBytes;
            else if (typeof(T) == typeof(double)) f = (Func<double, byte[]>)BitConverter.GetBytes;
            else if (typeof(T) == typeof(string))
                f = (Func<string, byte[]>)(v =>
                {
                    byte[] s = Encoding.UTF8.GetBytes(v ?? string.Empty), r = new byte[4 + s.Length];
                    BitConverter.GetBytes(s.Length).CopyTo(r, 0);
                    s.CopyTo(r, 4);
                    return r;
                });
            else
                throw new NotSupportedException(typeof(T).Name);
            return (Func<T, byte[]>)f;
        }

        /// <summary>
        /// Adds count values; equal values join the last run up to 255.
        /// </summary>
        protected void AddRun(int count, T value)
        {
            while (count > 0)
            {
                int last = m_runs.Count - 1;
                if (last >= 0 && m_runs[last].Key < 255 && EqualityComparer<T>.Default.Equals(m_runs[last].Value, value))
                {
                    int n = Math.Min(count, 255 - m_runs[last].Key);
                    m_runs[last] = new KeyValuePair<byte, T>((byte)(m_runs[last].Key + n), value);
                    count -= n;
                    continue;
                }
                int c = Math.Min(count, 255);
                m_runs.Add(new KeyValuePair<byte, T>((byte)c, value));
                ByteSize += 1 + m_bytes(value).Length;
                count -= c;
            }
        }

        public void Add(T value) => AddRun(1, value);

        public void Clear()
        {
            m_runs.Clear();
            ByteSize = 0;
        }

        public void Serialize(byte[] buffer, int offset, out bool overflow, out int written)
        {
            written = 0;
            overflow = false;
            foreach (var run in m_runs)
            {
                byte[] v = m_bytes(run.Value);
                if (offset + written + 1 + v.Length > buffer.Length)
                {
                    overflow = true;
                    return;
                }
                buffer[offset + written] = run.Key;
                v.CopyTo(buffer, offset + written + 1);
                written += 1 + v.Length;
            }
        }

        public unsafe void Serialize(ref byte* target, ref bool overflow)
        {
            byte[] bytes = new byte[ByteSize];
            Serialize(bytes, 0, out overflow, out int written);
            for (int i = 0; i < written; i++)
                *target++ = bytes[i];
        }
    }

    public class RLEncoder<TRun, T> : RunEncoder<T> where TRun : struct, IRun<T>
    {
        private RLEncoder(RLEncoderOptions options)
        {
            Options = options;
        }

        public RLEncoderOptions Options { get; }

        public static RLEncoder<TRun, T> Create(RLEncoderOptions options) => new RLEncoder<TRun, T>(options);

        public void Add(TRun run) => AddRun(run.Count, run.Value);
    }

    /// <summary>
    /// Encoders of the values of non-equidistant samples (their times go apart).
    /// </summary>
    public class Rle3Encoder_bool : RunEncoder<bool> { public Rle3Encoder_bool(int capacity) : base(capacity) { } }
    public class Rle3Encoder_short : RunEncoder<short> { public Rle3Encoder_short(int capacity) : base(capacity) { } }
    public class Rle3Encoder_int : RunEncoder<int> { public Rle3Encoder_int(int capacity) : base(capacity) { } }
    public class Rle3Encoder_float : RunEncoder<float> { public Rle3Encoder_float(int capacity) : base(capacity) { } }
    public class Rle3Encoder_double : RunEncoder<double> { public Rle3Encoder_double(int capacity) : base(capacity) { } }
}
