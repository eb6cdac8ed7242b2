using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// Code 93: start, the data, check characters C and K (mod 47), stop and a termination bar.
	/// Each character is three bars and three spaces over nine modules.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Code93 : DataParserBase, ICodeSource
	{
		// Bar/space widths of values 0 to 46: the 43 characters of Code39.Characters, then the
		// four shift characters, which only the check characters can take here.
		private static readonly string[] widths = {
			"131112", "111213", "111312", "111411", "121113", "121212", "121311", "111114", "131211", "141111",
			"211113", "211212", "211311", "221112", "221211", "231111", "112113", "112212", "112311", "122112",
			"132111", "111123", "111222", "111321", "121122", "131121", "212112", "212211", "211122", "211221",
			"221121", "222111", "112122", "112221", "122121", "123111", "121131", "311112", "311211", "321111",
			"112131", "113121", "211131", "121221", "312111", "311121", "122211" };

		private const string StartStop = "111141";

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Code93(string data)
		{
			LicenseManager.Validate(typeof(Code93));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
		}

		// Weights run 1, 2 ... up to the limit from the rightmost value, then start again at 1.
		private static int Check(System.Collections.Generic.List<int> values, int limit)
		{
			int sum = 0;
			for (int i = 0; i < values.Count; i++)
			{
				sum += values[values.Count - 1 - i] * (i % limit + 1);
			}
			return sum % 47;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			System.Collections.Generic.List<int> values = new System.Collections.Generic.List<int>();
			foreach (char c in rawData)
			{
				if (Code39.Characters.IndexOf(c) < 0)
				{
					Reject("Code 93 cannot encode '" + c + "'.");
				}
				values.Add(Code39.Characters.IndexOf(c));
			}
			values.Add(Check(values, 20));
			values.Add(Check(values, 15));
			string text = Code128.Modules(StartStop);
			foreach (int value in values)
			{
				text += Code128.Modules(widths[value]);
			}
			return text + Code128.Modules(StartStop) + "1";
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
