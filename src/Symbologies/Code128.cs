using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// Code 128 (ISO/IEC 15417) in subset A, B or C, or with the subsets chosen from the data
	/// (CODE128): a start character, the symbol values, the mod 103 check character and the stop.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Code128 : DataParserBase, ICodeSource
	{
		// Bar/space widths of symbol values 0 to 106: 103, 104 and 105 start subset A, B and C,
		// 106 is the stop with its termination bar.
		private static readonly string[] widths = {
			"212222", "222122", "222221", "121223", "121322", "131222", "122213", "122312", "132212", "221213",
			"221312", "231212", "112232", "122132", "122231", "113222", "123122", "123221", "223211", "221132",
			"221231", "213212", "223112", "312131", "311222", "321122", "321221", "312212", "322112", "322211",
			"212123", "212321", "232121", "111323", "131123", "131321", "112313", "132113", "132311", "211313",
			"231113", "231311", "112133", "112331", "132131", "113123", "113321", "133121", "313121", "211331",
			"231131", "213113", "213311", "213131", "311123", "311321", "331121", "312113", "312311", "332111",
			"314111", "221411", "431111", "111224", "111422", "121124", "121421", "141122", "141221", "112214",
			"112412", "122114", "122411", "142112", "142211", "241211", "221114", "413111", "241112", "134111",
			"111242", "121142", "121241", "114212", "124112", "124211", "411212", "421112", "421211", "212141",
			"214121", "412121", "111143", "111341", "131141", "114113", "114311", "411113", "411311", "113141",
			"114131", "311141", "411131", "211412", "211214", "211232", "2331112" };

		private BarcodeType type;

		private char subset;

		private List<int> values;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Code128(string data, BarcodeType type)
		{
			LicenseManager.Validate(typeof(Code128));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
			this.type = type;
		}

		/// <summary>
		/// Turns bar/space widths in modules (starting with a bar) into one character per module:
		/// '1' bar, '0' space. "2331112" gives "1100011101011".
		/// </summary>
		internal static string Modules(string widths)
		{
			string modules = "";
			for (int i = 0; i < widths.Length; i++)
			{
				modules += new string(i % 2 == 0 ? '1' : '0', widths[i] - '0');
			}
			return modules;
		}

		private static bool Fits(char c, char set)
		{
			return set == 'A' ? c < 96 : c >= 32 && c < 128;
		}

		// Starts or switches to a subset: start 103-105, CODE A 101, CODE B 100, CODE C 99.
		private void Use(char set)
		{
			if (subset != set)
			{
				values.Add(subset == '\0' ? 103 + (set - 'A') : set == 'A' ? 101 : set == 'B' ? 100 : 99);
				subset = set;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			values = new List<int>();
			subset = '\0';
			char fixedSet = type == BarcodeType.CODE128A ? 'A' : type == BarcodeType.CODE128B ? 'B' : type == BarcodeType.CODE128C ? 'C' : '\0';
			int i = 0;
			while (i < rawData.Length)
			{
				int digits = 0;
				while (i + digits < rawData.Length && rawData[i + digits] >= '0' && rawData[i + digits] <= '9')
				{
					digits++;
				}
				// Automatic choice: subset C for runs of four or more digits (an odd run gives its
				// first digit to the current subset) and while pairs remain; A for control
				// characters, otherwise B, staying in the current subset while it fits.
				if (fixedSet == 'C' || (fixedSet == '\0' && (subset == 'C' ? digits >= 2 : digits >= 4 && digits % 2 == 0)))
				{
					if (digits < 2)
					{
						Reject("Code 128 subset C takes digit pairs only.");
					}
					Use('C');
					values.Add(int.Parse(rawData.Substring(i, 2)));
					i += 2;
					continue;
				}
				char c = rawData[i];
				char set = fixedSet != '\0' ? fixedSet : (subset == 'A' || subset == 'B') && Fits(c, subset) ? subset : c < 32 ? 'A' : 'B';
				if (!Fits(c, set))
				{
					Reject("Code 128 subset " + set + " cannot encode '" + c + "'.");
				}
				Use(set);
				values.Add(c < 32 ? c + 64 : c - 32);
				i++;
			}
			if (values.Count == 0)
			{
				Reject("Code 128 needs data.");
			}
			int sum = values[0];
			for (int k = 1; k < values.Count; k++)
			{
				sum += k * values[k];
			}
			values.Add(sum % 103);
			values.Add(106);
			string text = "";
			foreach (int value in values)
			{
				text += Modules(widths[value]);
			}
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
