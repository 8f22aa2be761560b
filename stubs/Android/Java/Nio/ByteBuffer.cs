// Stand-in for java.nio.Buffer / ByteBuffer (Mono.Android's Java.Nio): a byte buffer with a position; a direct buffer
// lives in a pinned array, so GetDirectBufferAddress gives a pointer that stays valid for the buffer's life.
using System;
using System.Runtime.InteropServices;

namespace Java.Nio
{
	public abstract class Buffer : Java.Lang.Object
	{
		internal byte[] Array;
		internal int Pos;
		internal int Lim;

		protected Buffer(byte[] array, bool isDirect)
		{
			Array = array;
			Lim = array.Length;
			IsDirect = isDirect;
		}

		public bool IsDirect { get; }

		public int Capacity()
		{
			return Array.Length;
		}

		public Buffer Position(int newPosition)
		{
			if (newPosition < 0 || newPosition > Lim)
				throw new ArgumentException("newPosition > limit: (" + newPosition + " > " + Lim + ")");
			Pos = newPosition;
			return this;
		}

		public Buffer Rewind()
		{
			Pos = 0;
			return this;
		}

		public Buffer Flip()
		{
			Lim = Pos;
			Pos = 0;
			return this;
		}

		// The bytes between position and limit.
		internal Span<byte> Remaining()
		{
			return Array.AsSpan(Pos, Lim - Pos);
		}

		internal void Advance(int count)
		{
			if (count > Lim - Pos)
				throw new InvalidOperationException("Buffer overflow");
			Pos += count;
		}
	}

	public class ByteBuffer : Buffer
	{
		ByteBuffer(byte[] array, bool isDirect) : base(array, isDirect)
		{
		}

		public static ByteBuffer AllocateDirect(int capacity)
		{
			return new ByteBuffer(GC.AllocateArray<byte>(capacity, pinned: true), true);
		}

		public static ByteBuffer Wrap(byte[] array)
		{
			return new ByteBuffer(array, false);
		}

		public IntPtr GetDirectBufferAddress()
		{
			return IsDirect ? Marshal.UnsafeAddrOfPinnedArrayElement(Array, 0) : IntPtr.Zero;
		}

		public ByteBuffer Get(byte[] dst, int dstOffset, int length)
		{
			// Java throws BufferUnderflowException here; this stub throws
			// InvalidOperationException instead.
			if (length > Lim - Pos)
				throw new InvalidOperationException("Buffer underflow");
			Array.AsSpan(Pos, length).CopyTo(dst.AsSpan(dstOffset, length));
			Pos += length;
			return this;
		}

		public ByteBuffer Put(ByteBuffer src)
		{
			var bytes = src.Remaining();
			// Java throws BufferOverflowException here; this stub throws InvalidOperationException
			// instead.
			if (bytes.Length > Lim - Pos)
				throw new InvalidOperationException("Buffer overflow");
			bytes.CopyTo(Array.AsSpan(Pos));
			Pos += bytes.Length;
			src.Pos = src.Lim;
			return this;
		}
	}
}
