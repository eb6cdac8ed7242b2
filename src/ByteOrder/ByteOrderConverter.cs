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
		/// Copies a native-order 16-bit value at c into a new 2-byte array, least significant byte
		/// first. On a big-endian machine the bytes are reversed, so 0x1234 always yields { 0x34,
		/// 0x12 }.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian16(Byte* c)
		{
			Byte[] e = new Byte[2];
			for (Int32 h = 0; h < 2; h++)
			{
				// On a big-endian host, index 1 - h reads the source back to front. The pointer
				// must address at least 2 readable bytes.
				e[h] = BitConverter.IsLittleEndian ? c[h] : c[1 - h];
			}
			return e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian32(Byte* c)
		{
			Byte[] e = new Byte[4];
			for (Int32 h = 0; h < 4; h++)
			{
				e[h] = BitConverter.IsLittleEndian ? c[h] : c[3 - h];
			}
			return e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static Byte[] ToLittleEndian64(Byte* c)
		{
			Byte[] e = new Byte[8];
			for (Int32 h = 0; h < 8; h++)
			{
				e[h] = BitConverter.IsLittleEndian ? c[h] : c[7 - h];
			}
			return e;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Byte[] ToBytes(Boolean c)
		{
			return new[] { c ? (Byte)0x01 : (Byte)0x00 };
		}
		/// <summary>
		/// The reverse of ToLittleEndian16. It reads 2 bytes of e starting at offset g and writes
		/// them to c in native order. g + 1 must lie within e, otherwise indexing throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian16(Byte* c, Byte[] e, Int32 g)
		{
			for (Int32 h = 0; h < 2; h++)
			{
				c[h] = BitConverter.IsLittleEndian ? e[g + h] : e[g + (1 - h)];
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian32(Byte* c, Byte[] e, Int32 g)
		{
			for (Int32 h = 0; h < 4; h++)
			{
				c[h] = BitConverter.IsLittleEndian ? e[g + h] : e[g + (3 - h)];
			}
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		unsafe static void FromLittleEndian64(Byte* c, Byte[] e, Int32 g)
		{
			for (Int32 h = 0; h < 8; h++)
			{
				c[h] = BitConverter.IsLittleEndian ? e[g + h] : e[g + (7 - h)];
			}
		}
		/// <summary>
		/// Throws if e is outside c.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static Boolean IsNonZeroAt(Byte[] c, Int32 e)
		{
			return c[e] != 0;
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
