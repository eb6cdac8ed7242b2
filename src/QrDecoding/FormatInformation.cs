using Conversions;

namespace QrDecoding
{
	/// <summary>
	/// Encapsulates a QR Code's format information, including the data mask used and
	/// the error correction level.
	/// </summary>
	internal sealed class FormatInformation
	{
		/// <summary>
		/// Each entry pairs a 15-bit masked format pattern with the 5-bit format value it stands
		/// for, covering 0x00 to 0x1F once each.
		/// </summary>
		private static readonly int[][] formatInfoDecodeLookup;

		private MarkerKinds.MarkerKind errorCorrectionLevel;

		/// <summary>
		/// Gets the error correction level.
		/// </summary>
		/// <returns>The error correction level.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal MarkerKinds.MarkerKind ErrorCorrectionLevel()
		{
			return errorCorrectionLevel;
		}

		private sbyte dataMask;

		/// <summary> Returns a Integer representing the three bit data mask value</summary>
		/// <returns>
		/// Integer representation of the three bit data mask value
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal sbyte DataMask()
		{
			return dataMask;
		}

		/// <param name="formatInfo">format information bits: the error correction level in bits 3 and 4,
		/// the data mask in bits 0 to 2
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private FormatInformation(int formatInfo)
		{
			// Bits 3 and 4 give the level's bits, 0 to 3, for FromBits. For example, 0x1B gives bits 3
			// and data mask 3.
			errorCorrectionLevel = MarkerKinds.MarkerKind.FromBits((formatInfo >> 3) & 0x03);
			// The mask is always 0 to 7, so it fits in an sbyte.
			dataMask = (sbyte)(formatInfo & 0x7);
		}

		private static readonly int[] bitsSetInHalfByte;

		/// <param name="maskedFormatInfo">bit value to find nearest match to
		/// </param>
		/// <returns> FormatInformation maybe null if maskedFormatInfo is more than 3 bits different
		/// from any valid value
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static FormatInformation Decode(int maskedFormatInfo)
		{
			FormatInformation formatInfo = DoDecode(maskedFormatInfo);

			if (formatInfo != null)
				return formatInfo;

			// A second match is tried only when the bits as given are more than 3 bits from every
			// entry. It uses the bits XORed with 0x5412, the entry listed for value 0x00.
			return DoDecode(maskedFormatInfo ^ 0x5412);
		}

		/// <summary>
		/// Finds the format information whose lookup value is nearest to the given bits.
		/// </summary>
		/// <param name="maskedFormatInfo">bit value to find nearest match to
		/// </param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static FormatInformation DoDecode(int maskedFormatInfo)
		{
			// Found by a table lookup
			int bestDifference = int.MaxValue;
			int bestFormatInfo = 0;
			// An exact match returns at once. Otherwise the nearest entry wins, and on a tie the
			// earlier entry is kept because the comparison is strict.
			for (int index = 0; index < formatInfoDecodeLookup.Length; index++)
			{
				int[] decodeInfo = formatInfoDecodeLookup[index];
				int targetInfo = decodeInfo[0];
				if (targetInfo == maskedFormatInfo)
				{
					return new FormatInformation(decodeInfo[1]);
				}
				int bitsDifference = HammingDistance(maskedFormatInfo, targetInfo);
				if (bitsDifference < bestDifference)
				{
					bestFormatInfo = decodeInfo[1];
					bestDifference = bitsDifference;
				}
			}
			// Up to 3 differing bits are accepted. For example, 0x5413 is 1 bit from 0x5412 and
			// decodes to 0x00. Anything further yields null.
			if (bestDifference <= 3)
			{
				return new FormatInformation(bestFormatInfo);
			}
			return null;
		}

		/// <summary>
		/// Computes the Hamming distance between two numbers.
		/// </summary>
		/// <param name="first">first int to compare
		/// </param>
		/// <param name="second">second int to compare
		/// </param>
		/// <returns> the number of bits which differ
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int HammingDistance(int first, int second)
		{
			// Optimized version of Integer.bitCount(first ^ second);

			first ^= second;
			// This counts the set bits in each of the eight nibbles of first ^ second. The & 0xf
			// keeps sign fill out, so negative values count correctly. For example, 0x5412 ^
			// 0x5125 = 0x0537, which has 3 + 2 + 2 = 7 set bits.
			return bitsSetInHalfByte[first & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 4) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 8) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 12) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 16) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 20) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 24) & 0xf] + bitsSetInHalfByte[ConversionHelper.ShiftRightLogical(first, 28) & 0xf];
		}

		/// <param name="obj">object to test for equality
		/// </param>
		/// <returns> true if this instance has the same value as the obj argument
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool Equals(object obj)
		{
			if (!(obj is FormatInformation))
			{
				return false;
			}
			var other = (FormatInformation)obj;
			return errorCorrectionLevel == other.errorCorrectionLevel && dataMask == other.dataMask;
		}

		/// <returns> a hash code value for this object
		/// </returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHashCode()
		{
			// The data mask fills only the low three bits. Instances that Equals calls equal
			// compare the same two fields, so they hash alike.
			return errorCorrectionLevel.GetCode() << 3 | dataMask;
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static FormatInformation()
		{
			formatInfoDecodeLookup = new[]
			{
				new[] {0x5412, 0x00},
				new[] {0x5125, 0x01},
				new[] {0x5E7C, 0x02},
				new[] {0x5B4B, 0x03},
				new[] {0x45F9, 0x04},
				new[] {0x40CE, 0x05},
				new[] {0x4F97, 0x06},
				new[] {0x4AA0, 0x07},
				new[] {0x77C4, 0x08},
				new[] {0x72F3, 0x09},
				new[] {0x7DAA, 0x0A},
				new[] {0x789D, 0x0B},
				new[] {0x662F, 0x0C},
				new[] {0x6318, 0x0D},
				new[] {0x6C41, 0x0E},
				new[] {0x6976, 0x0F},
				new[] {0x1689, 0x10},
				new[] {0x13BE, 0x11},
				new[] {0x1CE7, 0x12},
				new[] {0x19D0, 0x13},
				new[] {0x0762, 0x14},
				new[] {0x0255, 0x15},
				new[] {0x0D0C, 0x16},
				new[] {0x083B, 0x17},
				new[] {0x355F, 0x18},
				new[] {0x3068, 0x19},
				new[] {0x3F31, 0x1A},
				new[] {0x3A06, 0x1B},
				new[] {0x24B4, 0x1C},
				new[] {0x2183, 0x1D},
				new[] {0x2EDA, 0x1E},
				new[] {0x2BED, 0x1F}
			};
			// Entry n holds the number of set bits in n, for n from 0 to 15.
			bitsSetInHalfByte = new[]
			{
				0,
				1,
				1,
				2,
				1,
				2,
				2,
				3,
				1,
				2,
				2,
				3,
				2,
				3,
				3,
				4
			};
		}
	}
}
