using AsnLicensing;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace ByteOrder
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	sealed partial class ByteOrderConverter
	{
		/// <summary>
		/// The licence is checked before any setup runs. If it is invalid, Validate throws and the
		/// instance is never registered.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		ByteOrderConverter()
		{
			LicenseManager.Validate(typeof(ByteOrderConverter));
			LicenseSupport.Bootstrapper.Initialize();
			InitializeRuntime();
		}
		/// <summary>
		/// Copies a native-order 16-bit value at source into a new 2-byte array, least significant byte
		/// first. On a big-endian machine the bytes are reversed, so 0x1234 always yields { 0x34,
		/// 0x12 }.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian16(Byte* source)
		{
			Byte[] bytes = new Byte[2];
			for (Int32 i = 0; i < 2; i++)
			{
				// On a big-endian host, index 1 - h reads the source back to front. The pointer
				// must address at least 2 readable bytes.
				bytes[i] = BitConverter.IsLittleEndian ? source[i] : source[1 - i];
			}
			return bytes;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian32(Byte* source)
		{
			Byte[] bytes = new Byte[4];
			for (Int32 i = 0; i < 4; i++)
			{
				bytes[i] = BitConverter.IsLittleEndian ? source[i] : source[3 - i];
			}
			return bytes;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian64(Byte* source)
		{
			Byte[] bytes = new Byte[8];
			for (Int32 i = 0; i < 8; i++)
			{
				bytes[i] = BitConverter.IsLittleEndian ? source[i] : source[7 - i];
			}
			return bytes;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Byte[] ToBytes(Boolean value)
		{
			return new[] { value ? (Byte)0x01 : (Byte)0x00 };
		}
		/// <summary>
		/// The reverse of ToLittleEndian16. It reads 2 bytes of bytes starting at offset and writes
		/// them to destination in native order. offset + 1 must lie within bytes, otherwise indexing
		/// throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian16(Byte* destination, Byte[] bytes, Int32 offset)
		{
			for (Int32 i = 0; i < 2; i++)
			{
				destination[i] = BitConverter.IsLittleEndian ? bytes[offset + i] : bytes[offset + (1 - i)];
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian32(Byte* destination, Byte[] bytes, Int32 offset)
		{
			for (Int32 i = 0; i < 4; i++)
			{
				destination[i] = BitConverter.IsLittleEndian ? bytes[offset + i] : bytes[offset + (3 - i)];
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian64(Byte* destination, Byte[] bytes, Int32 offset)
		{
			for (Int32 i = 0; i < 8; i++)
			{
				destination[i] = BitConverter.IsLittleEndian ? bytes[offset + i] : bytes[offset + (7 - i)];
			}
		}
		/// <summary>
		/// Throws if index is outside bytes.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean IsNonZeroAt(Byte[] bytes, Int32 index)
		{
			return bytes[index] != 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void InitializeRuntime()
		{
			LicenseSupport.Bootstrapper.Initialize();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean AlwaysTrue()
		{
			return true;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean AlwaysFalse()
		{
			return false;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		static ByteOrderConverter()
		{
			Startup.Initializer.Run();
		}
	}
}
