using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// Code 39 (ISO/IEC 16388): '*', the data and '*', each character five bars and four spaces of
	/// which three are wide, with a narrow space between characters. LOGMARS (MIL-STD-1189) is the
	/// same symbol with the mod 43 check character always added.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Code39 : DataParserBase, ICodeSource
	{
		// The character set in value order, shared with Code 93, whose first 43 values are these.
		internal const string Characters = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ-. $/+%";

		// Bar, space, bar ... of each character in Characters, 'n' narrow and 'w' wide.
		private static readonly string[] patterns = {
			"nnnwwnwnn", "wnnwnnnnw", "nnwwnnnnw", "wnwwnnnnn", "nnnwwnnnw", "wnnwwnnnn", "nnwwwnnnn", "nnnwnnwnw", "wnnwnnwnn", "nnwwnnwnn",
			"wnnnnwnnw", "nnwnnwnnw", "wnwnnwnnn", "nnnnwwnnw", "wnnnwwnnn", "nnwnwwnnn", "nnnnnwwnw", "wnnnnwwnn", "nnwnnwwnn", "nnnnwwwnn",
			"wnnnnnnww", "nnwnnnnww", "wnwnnnnwn", "nnnnwnnww", "wnnnwnnwn", "nnwnwnnwn", "nnnnnnwww", "wnnnnnwwn", "nnwnnnwwn", "nnnnwnwwn",
			"wwnnnnnnw", "nwwnnnnnw", "wwwnnnnnn", "nwnnwnnnw", "wwnnwnnnn", "nwwnwnnnn", "nwnnnnwnw", "wwnnnnwnn", "nwwnnnwnn",
			"nwnwnwnnn", "nwnwnnnwn", "nwnnnwnwn", "nnnwnwnwn" };

		private const string StartStop = "nwnnwnwnn";

		private bool checkCharacter;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Code39(string data, bool logmars)
		{
			LicenseManager.Validate(typeof(Code39));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
			checkCharacter = logmars;
		}

		/// <summary>
		/// Turns alternating bar/space widths ('n', 'w', starting with a bar) into the writer's
		/// elements: '1' narrow bar, 'W' wide bar, '0' narrow space, 'w' wide space.
		/// </summary>
		internal static string Elements(string pattern)
		{
			char[] elements = new char[pattern.Length];
			for (int i = 0; i < pattern.Length; i++)
			{
				bool bar = i % 2 == 0;
				elements[i] = pattern[i] == 'n' ? (bar ? '1' : '0') : (bar ? 'W' : 'w');
			}
			return new string(elements);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			string text = Elements(StartStop);
			int sum = 0;
			foreach (char c in rawData)
			{
				int value = Characters.IndexOf(c);
				if (value < 0)
				{
					Reject("Code 39 cannot encode '" + c + "'.");
				}
				sum += value;
				text += "0" + Elements(patterns[value]);
			}
			if (checkCharacter)
			{
				text += "0" + Elements(patterns[sum % 43]);
			}
			return text + "0" + Elements(StartStop);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
