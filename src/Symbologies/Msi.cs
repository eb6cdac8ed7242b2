using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// MSI with two mod 10 check digits: start (wide bar, narrow space), each digit as four bits
	/// from the highest, stop (narrow bar, wide space, narrow bar). A 0 bit is a narrow bar and a
	/// wide space, a 1 bit a wide bar and a narrow space.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Msi : DataParserBase, ICodeSource
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Msi(string data)
		{
			LicenseManager.Validate(typeof(Msi));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
		}

		/// <summary>
		/// The widths ('n', 'w') of the given bits of a value, highest or lowest bit first.
		/// </summary>
		internal static string Bits(int value, int count, bool highFirst)
		{
			string pattern = "";
			for (int i = 0; i < count; i++)
			{
				pattern += ((value >> (highFirst ? count - 1 - i : i)) & 1) == 1 ? "wn" : "nw";
			}
			return pattern;
		}

		// Mod 10 (Luhn): from the rightmost digit every other digit is doubled and the digits of
		// all products and the rest summed; the check brings the sum to a multiple of ten.
		private static int Mod10(string digits)
		{
			int sum = 0;
			for (int i = 0; i < digits.Length; i++)
			{
				int d = (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 2 : 1);
				sum += d / 10 + d % 10;
			}
			return (10 - sum % 10) % 10;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject("MSI takes digits only.");
			}
			rawData += Mod10(rawData);
			rawData += Mod10(rawData);
			string pattern = "wn";
			foreach (char c in rawData)
			{
				pattern += Bits(c - '0', 4, true);
			}
			return Code39.Elements(pattern + "nwn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
