/*
 * Stores a width-by-height grid of on/off cells packed 32 to an int, least significant bit first,
 * with each row starting on a fresh word. Cell (x, y) therefore lives in word y*rowStride + (x >>
 * 5) at bit x & 31. IsSet, Set and Flip share that addressing and check no bounds beyond the
 * array's own. SetRegion validates its rectangle first, GetRow copies a row's words into a
 * FlagBitSet, and ToString renders one text line per row.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Runtime.CompilerServices;
using App.Collections.Bits;

namespace Barcodes.Matrix
{
	[LicenseProvider(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
	internal sealed class BitMatrix
	{
		internal int width;

		internal int height;

		internal int rowStride;

		internal int[] bits;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int Width()
		{
			return width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int Height()
		{
			return height;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal int Size()
		{
			// Only a square matrix has a single size; a 21-by-25 matrix throws here.
			if (width != height)
			{
				throw new SystemException(Resources2.StringTable.Get(6140));
			}
			return width;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal BitMatrix(int dimension)
			: this(dimension, dimension)
		{
			LicenseManager.Validate(typeof(BitMatrix));
			LicenseSupport.Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal BitMatrix(int width, int height)
		{
			LicenseManager.Validate(typeof(BitMatrix));
			LicenseSupport.Bootstrapper.Initialize();
			if (width < 1 || height < 1)
			{
				throw new ArgumentException(Resources2.StringTable.Get(6240));
			}
			this.width = width;
			this.height = height;
			// Words per row is width / 32 rounded up. Width 33 gives 33 >> 5 = 1 plus one word for
			// the single leftover bit, so 2, and bits then holds 2 * height words.
			int stride = width >> 5;
			if ((width & 0x1F) != 0)
			{
				stride++;
			}
			rowStride = stride;
			bits = new int[stride * height];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsSet(int x, int y)
		{
			// With rowStride 2, cell (37, 2) is in word 2*2 + (37 >> 5) = 5, at bit 37 & 31 = 5.
			int offset = y * rowStride + (x >> 5);
			// The shift brings the addressed bit down to position 0 so that & 1 tests it alone.
			return (Conversions.ConversionHelper.ShiftRightLogical(bits[offset], x & 0x1F) & 1) != 0;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Set(int x, int y)
		{
			int offset = y * rowStride + (x >> 5);
			bits[offset] |= 1 << (x & 0x1F);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Flip(int x, int y)
		{
			int offset = y * rowStride + (x >> 5);
			// XOR toggles only the addressed bit and leaves the other 31 bits of the word
			// unchanged.
			bits[offset] ^= 1 << (x & 0x1F);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void Clear()
		{
			int length = bits.Length;
			for (int i = 0; i < length; i++)
			{
				bits[i] = 0;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetRegion(int left, int top, int regionWidth, int regionHeight)
		{
			if (top < 0 || left < 0)
			{
				throw new ArgumentException(Resources2.StringTable.Get(6320));
			}
			if (regionHeight < 1 || regionWidth < 1)
			{
				throw new ArgumentException(Resources2.StringTable.Get(6388));
			}
			int right = left + regionWidth;
			int bottom = top + regionHeight;
			// right and bottom are exclusive, so a region may end exactly at width or height. Left
			// 30 and width 4 on a 40-wide matrix cover columns 30 to 33, which span words 0 and 1
			// of each row.
			if (bottom > height || right > width)
			{
				throw new ArgumentException(Resources2.StringTable.Get(6462));
			}
			for (int i = top; i < bottom; i++)
			{
				int rowOffset = i * rowStride;
				for (int j = left; j < right; j++)
				{
					bits[rowOffset + (j >> 5)] |= 1 << (j & 0x1F);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal FlagBitSet GetRow(int y, FlagBitSet row)
		{
			// A null or too short row is replaced by a new one, so callers must use the returned
			// set, not the one they passed in.
			if (row == null || row.GetSize() < width)
			{
				row = new FlagBitSet(width);
			}
			int rowOffset = y * rowStride;
			for (int i = 0; i < rowStride; i++)
			{
				// Whole words are copied, word i going to bit offset i * 32, so bits past width in
				// the last word come along too.
				row.SetWord(i << 5, bits[rowOffset + i]);
			}
			return row;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			// Sized for one character per cell plus one newline per row.
			StringBuilder builder = new StringBuilder(height * (width + 1));
			for (int i = 0; i < height; i++)
			{
				for (int j = 0; j < width; j++)
				{
					builder.Append(IsSet(j, i) ? Resources2.StringTable.Get(6548) : Resources2.StringTable.Get(6540));
				}
				builder.Append('\n');
			}
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BitMatrix()
		{
			Startup.Initializer.Initialize();
		}
	}
}
