using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

/// <summary>
/// EAN-13 (ISO/IEC 15420): twelve digits and the check digit, drawn as guard 101, six left
/// digits in number sets A and B chosen by the first digit, centre 01010, six right digits in
/// set C, guard 101. The encoded value is one character per module: '1' bar, '0' space.
/// </summary>
[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
internal class CheckDigitCalculator : DataParserBase, ICodeSource
{
	// Number set A per digit. Set C is its complement and set B the mirror image of set C.
	private static readonly string[] setA = { "0001101", "0011001", "0010011", "0111101", "0100011", "0110001", "0101111", "0111011", "0110111", "0001011" };

	// The sets of the six left digits, chosen by the leading digit, which has no bars of its own.
	private static readonly string[] leftSets = { "AAAAAA", "AABABB", "AABBAB", "AABBBA", "ABAABB", "ABBAAB", "ABBBAA", "ABABAB", "ABABBA", "ABBABA" };

	[MethodImpl(MethodImplOptions.NoInlining)]
	internal CheckDigitCalculator(string data)
	{
		LicenseManager.Validate(typeof(CheckDigitCalculator));
		LicenseSupport.Bootstrapper.Initialize();
		rawData = data;
	}

	/// <summary>
	/// The modules of one digit in number set 'A', 'B' or 'C'.
	/// </summary>
	internal static string Code(int digit, char set)
	{
		if (set == 'A')
		{
			return setA[digit];
		}
		char[] modules = setA[digit].Replace('0', 'x').Replace('1', '0').Replace('x', '1').ToCharArray();
		if (set == 'B')
		{
			Array.Reverse(modules);
		}
		return new string(modules);
	}

	/// <summary>
	/// The mod 10 check digit of the EAN/UPC family: weights 3 and 1 alternate from the rightmost
	/// digit, which weighs 3. For 400638133393 the sum is 89 and the check digit 1.
	/// </summary>
	internal static int CheckDigit(string digits)
	{
		int sum = 0;
		for (int i = 0; i < digits.Length; i++)
		{
			sum += (digits[digits.Length - 1 - i] - '0') * (i % 2 == 0 ? 3 : 1);
		}
		return (10 - sum % 10) % 10;
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	private string Encode()
	{
		if (rawData.Length != 12 && rawData.Length != 13)
		{
			Reject("EAN-13 needs 12 digits, or 13 with the check digit.");
		}
		if (!BarcodeWriter.IsNumeric(rawData))
		{
			Reject("EAN-13 takes digits only.");
		}
		// A given 13th digit is replaced by the computed one.
		rawData = rawData.Substring(0, 12) + CheckDigit(rawData.Substring(0, 12));
		string text = "101";
		for (int i = 1; i <= 6; i++)
		{
			text += Code(rawData[i] - '0', leftSets[rawData[0] - '0'][i - 1]);
		}
		text += "01010";
		for (int i = 7; i <= 12; i++)
		{
			text += Code(rawData[i] - '0', 'C');
		}
		return text + "101";
	}

	[MethodImpl(MethodImplOptions.NoInlining)]
	public string ComputeCode()
	{
		return Encode();
	}

	public string Result()
	{
		return ComputeCode();
	}
}
