/*
 * Static conversion helpers: element-wise casts between sbyte, byte and boxed-object arrays, an
 * unsigned right shift emulated on signed int and long, identity pass-throughs, a ranged character
 * copy and in-place ArrayList resizing.
 */
using System;
using System.Text;
using System.Collections;
using System.Runtime.CompilerServices;
namespace Conversions
{
	internal class ConversionHelper
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte[] SbyteArrayToBytes(sbyte[] source)
		{
			// A null source yields null rather than an empty array, and each negative element
			// wraps, e.g. -1 becomes 255.
			byte[] result = null;
			if (source != null)
			{
				result = new byte[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					result[i] = (byte)source[i];
				}
			}
			return result;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte[] StringToUtf8Bytes(string text)
		{
			return Encoding.UTF8.GetBytes(text);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte[] ObjectArrayToBytes(object[] source)
		{
			byte[] result = null;
			if (source != null)
			{
				result = new byte[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					// Unboxing to byte succeeds only for elements that are boxed bytes, and any
					// other element type throws InvalidCastException.
					result[i] = (byte)source[i];
				}
			}
			return result;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ShiftRightLogical(int number, int bits)
		{
			if (number >= 0)
			{
				return number >> bits;
			}
			else
			{
				// For a negative int the shift count ~bits is masked to 31 - bits, so 2 << ~bits
				// equals 2^(32 - bits) and clears the copied sign bits: -8 with bits 1 gives -4 +
				// 0x80000000 = 0x7FFFFFFC.
				return (number >> bits) + (2 << ~bits);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int ShiftRightLogical(int number, long bits)
		{
			return ShiftRightLogical(number, (int)bits);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ShiftRightLogical(long number, int bits)
		{
			if (number >= 0)
			{
				return number >> bits;
			}
			else
			{
				// Same idea for long: ~bits masks to 63 - bits, which adds 2^(64 - bits).
				return (number >> bits) + (2L << ~bits);
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long ShiftRightLogical(long number, long bits)
		{
			return ShiftRightLogical(number, (int)bits);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static long Identity(long literal)
		{
			return literal;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ulong Identity(ulong literal)
		{
			return literal;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static float Identity(float literal)
		{
			return literal;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static double Identity(double literal)
		{
			return literal;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void CopyChars(string source, int sourceStart, int sourceEnd, char[] destination, int destinationStart)
		{
			int sourceIndex = sourceStart;
			int destinationIndex = destinationStart;
			// Copies the half-open range [sourceStart, sourceEnd), and nothing is copied when
			// sourceEnd is not greater than sourceStart.
			while (sourceIndex < sourceEnd)
			{
				destination[destinationIndex] = source[sourceIndex];
				sourceIndex++;
				destinationIndex++;
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResizeArrayList(ArrayList list, int newSize)
		{
			if (newSize > list.Count)
			{
				// Growth pads the list with null entries from a fresh array, and the capacity is
				// then trimmed or raised to exactly newSize.
				list.AddRange(new Array[newSize - list.Count]);
			}
			else if (newSize < list.Count)
			{
				list.RemoveRange(newSize, list.Count - newSize);
			}
			list.Capacity = newSize;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static sbyte[] BytesToSbyteArray(byte[] source)
		{
			sbyte[] result = null;
			if (source != null)
			{
				result = new sbyte[source.Length];
				for (int i = 0; i < source.Length; i++)
				{
					result[i] = (sbyte)source[i];
				}
			}
			return result;
		}
	}
}
