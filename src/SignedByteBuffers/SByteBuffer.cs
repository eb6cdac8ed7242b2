/*
 * Holds a growable signed-byte array with a separate count of used entries, and reads entries back
 * as unsigned values from 0 to 255. Append grows storage and writes at the count. SetByte and
 * GetUnsignedByte index the backing array directly, regardless of the count.
 */
using AsnLicensing;
using LicenseSupport;
using Startup;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace SignedByteBuffers
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal sealed class SByteBuffer
	{
		private sbyte[] bytes;

		private int size;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal bool IsEmpty()
		{
			return size == 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SByteBuffer()
		{
			LicenseManager.Validate(typeof(SByteBuffer));
			Bootstrapper.Initialize();
			bytes = null;
			size = 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SByteBuffer(int count)
		{
			LicenseManager.Validate(typeof(SByteBuffer));
			Bootstrapper.Initialize();
			bytes = new sbyte[count];
			size = count;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal SByteBuffer(sbyte[] data)
		{
			LicenseManager.Validate(typeof(SByteBuffer));
			Bootstrapper.Initialize();
			bytes = data;
			// Wraps the given array without copying, and counts its whole length as used.
			size = bytes.Length;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetUnsignedByte(int index)
		{
			// Masking with 0xFF maps -1 to 255 and leaves 127 as 127.
			return bytes[index] & 0xFF;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetByte(int index, int value)
		{
			// In an unchecked context the cast keeps the low 8 bits, so 200 is stored as -56.
			bytes[index] = (sbyte)value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetCount()
		{
			return size;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Append(int value)
		{
			// An empty buffer asks for at least 32 entries; a full one doubles, for example from
			// 32 to 64.
			if (size == 0 || size >= bytes.Length)
			{
				EnsureCapacity(Math.Max(32, size << 1));
			}
			bytes[size] = (sbyte)value;
			size++;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void EnsureCapacity(int capacity)
		{
			if (bytes == null || bytes.Length < capacity)
			{
				sbyte[] grown = new sbyte[capacity];
				if (bytes != null)
				{
					Array.Copy(bytes, 0, grown, 0, bytes.Length);
				}
				bytes = grown;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetContents(sbyte[] source, int offset, int count)
		{
			// Replaces the storage with a fresh copy of count bytes taken from source starting at
			// offset.
			bytes = new sbyte[count];
			size = count;
			for (int i = 0; i < count; i++)
			{
				bytes[i] = source[offset + i];
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static SByteBuffer()
		{
			Initializer.Run();
		}
	}
}
