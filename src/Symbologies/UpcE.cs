using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// UPC-E: the six digits of a zero-suppressed UPC-A number between guard 101 and guard 010101.
	/// Number sets A and B of the digits carry the number system (0 or 1) and the check digit of
	/// the expanded UPC-A number. Takes the six digits (number system 0), number system and six
	/// digits (and the check digit, which is recomputed), or a UPC-A number to suppress (ten
	/// digits after the number system, eleven, or twelve with its check digit).
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class UpcE : DataParserBase, ICodeSource
	{
		// Sets of the six digits for number system 0, by check digit; number system 1 swaps them.
		private static readonly string[] sets = { "BBBAAA", "BBABAA", "BBAABA", "BBAAAB", "BABBAA", "BAABBA", "BAAABB", "BABABA", "BABAAB", "BAABAB" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal UpcE(string data)
		{
			LicenseManager.Validate(typeof(UpcE));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
		}

		/// <summary>
		/// The ten UPC-A digits (manufacturer, product) that UPC-E digits d1..d6 stand for: d6 0-2
		/// gives d1 d2 d6 0 0, 0 0 d3 d4 d5; 3 gives d1 d2 d3 0 0, 0 0 0 d4 d5; 4 gives d1 d2 d3 d4 0,
		/// 0 0 0 0 d5; 5-9 give d1 d2 d3 d4 d5, 0 0 0 0 d6.
		/// </summary>
		private static string Expand(string e)
		{
			char last = e[5];
			if (last <= '2')
			{
				return e.Substring(0, 2) + last + "0000" + e.Substring(2, 3);
			}
			if (last == '3')
			{
				return e.Substring(0, 3) + "00000" + e.Substring(3, 2);
			}
			if (last == '4')
			{
				return e.Substring(0, 4) + "00000" + e[4];
			}
			return e.Substring(0, 5) + "0000" + last;
		}

		// The six digits whose expansion gives these ten, or null when they cannot be suppressed.
		private static string Suppress(string body)
		{
			string[] candidates = { body.Substring(0, 2) + body.Substring(7, 3) + body[2], body.Substring(0, 3) + body.Substring(8, 2) + "3", body.Substring(0, 4) + body[9] + "4", body.Substring(0, 5) + body[9] };
			foreach (string candidate in candidates)
			{
				if (Expand(candidate) == body)
				{
					return candidate;
				}
			}
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject("UPC-E takes digits only.");
			}
			int length = rawData.Length;
			char system = length == 6 || length == 10 ? '0' : rawData[0];
			string digits = length == 6 ? rawData : length == 7 || length == 8 ? rawData.Substring(1, 6) : null;
			if (length == 10 || length == 11 || length == 12)
			{
				digits = Suppress(rawData.Substring(length == 10 ? 0 : 1, 10));
			}
			if (digits == null || (system != '0' && system != '1'))
			{
				Reject("UPC-E needs 6 to 8 digits, or a UPC-A number of number system 0 or 1 that can be zero-suppressed.");
			}
			int check = CheckDigitCalculator.CheckDigit(system + Expand(digits));
			rawData = system + digits + check;
			string text = "101";
			for (int i = 0; i < 6; i++)
			{
				char set = sets[check][i];
				text += CheckDigitCalculator.Code(digits[i] - '0', system == '0' ? set : set == 'A' ? 'B' : 'A');
			}
			return text + "010101";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
