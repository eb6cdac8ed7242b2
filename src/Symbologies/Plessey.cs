using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// Plessey: start bits 1101, each hexadecimal digit as four bits from the lowest, eight CRC
	/// bits (polynomial x^8+x^7+x^6+x^5+x^3+1), stop bits 11 and a termination bar. Bits are drawn
	/// as in MSI.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Plessey : DataParserBase, ICodeSource
	{
		private const string Digits = "0123456789ABCDEF";

		private static readonly int[] polynomial = { 1, 1, 1, 1, 0, 1, 0, 0, 1 };

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Plessey(string data)
		{
			LicenseManager.Validate(typeof(Plessey));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			int[] bits = new int[rawData.Length * 4 + 8];
			for (int i = 0; i < rawData.Length; i++)
			{
				int value = Digits.IndexOf(rawData[i]);
				if (value < 0)
				{
					Reject("Plessey takes hexadecimal digits only.");
				}
				for (int k = 0; k < 4; k++)
				{
					bits[i * 4 + k] = (value >> k) & 1;
				}
			}
			// The CRC is the remainder of the data bits followed by eight zeros, divided by the
			// polynomial; it takes the place of the zeros.
			int[] crc = (int[])bits.Clone();
			for (int i = 0; i < rawData.Length * 4; i++)
			{
				if (crc[i] == 1)
				{
					for (int k = 0; k < polynomial.Length; k++)
					{
						crc[i + k] ^= polynomial[k];
					}
				}
			}
			string pattern = Msi.Bits(11, 4, false);
			for (int i = 0; i < bits.Length; i++)
			{
				pattern += Msi.Bits(i < rawData.Length * 4 ? bits[i] : crc[i], 1, true);
			}
			return Code39.Elements(pattern + Msi.Bits(3, 2, true) + "n");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
