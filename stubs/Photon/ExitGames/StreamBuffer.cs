// Stand-in for ExitGames.Client.Photon.StreamBuffer: the growable byte buffer that custom-type serialisers write to and read from.
using System;

namespace ExitGames.Client.Photon
{
    public class StreamBuffer
    {
        byte[] buf;
        int pos, len;

        public StreamBuffer(int size = 0) { buf = new byte[Math.Max(size, 0)]; }
        public StreamBuffer(byte[] buf) { this.buf = buf ?? new byte[0]; len = this.buf.Length; }

        public int Length => len;
        public int Position
        {
            get => pos;
            set { if (value < 0) throw new ArgumentOutOfRangeException(nameof(value)); pos = value; if (pos > len) { Ensure(pos); len = pos; } }
        }

        public byte[] ToArray()
        {
            var copy = new byte[len];
            Buffer.BlockCopy(buf, 0, copy, 0, len);
            return copy;
        }

        public void Write(byte[] buffer, int srcOffset, int count)
        {
            Ensure(pos + count);
            Buffer.BlockCopy(buffer, srcOffset, buf, pos, count);
            pos += count;
            if (pos > len) len = pos;
        }

        public int Read(byte[] buffer, int dstOffset, int count)
        {
            int n = Math.Min(count, len - pos);
            if (n <= 0) return 0;
            Buffer.BlockCopy(buf, pos, buffer, dstOffset, n);
            pos += n;
            return n;
        }

        void Ensure(int size)
        {
            if (size <= buf.Length) return;
            Array.Resize(ref buf, Math.Max(size, buf.Length * 2));
        }
    }
}
