using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Symbologies
{
	/// <summary>
	/// Interleaved 2 of 5 (ISO/IEC 16390): digits in pairs, the first of a pair in the bars and
	/// the second in the spaces, five elements each with two wide; start nnnn, stop wnn. An odd
	/// count of digits gets a leading zero.
	/// </summary>
	[LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class Interleaved2of5 : DataParserBase, ICodeSource
	{
		private static readonly string[] patterns = { "nnwwn", "wnnnw", "nwnnw", "wwnnn", "nnwnw", "wnwnn", "nwwnn", "nnnww", "wnnwn", "nwnwn" };

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Interleaved2of5(string data)
		{
			LicenseManager.Validate(typeof(Interleaved2of5));
			LicenseSupport.Bootstrapper.Initialize();
			rawData = data;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject("Interleaved 2 of 5 takes digits only.");
			}
			if (rawData.Length % 2 == 1)
			{
				rawData = "0" + rawData;
			}
			string pattern = "nnnn";
			for (int i = 0; i < rawData.Length; i += 2)
			{
				for (int k = 0; k < 5; k++)
				{
					pattern += patterns[rawData[i] - '0'][k].ToString() + patterns[rawData[i + 1] - '0'][k];
				}
			}
			return Code39.Elements(pattern + "wnn");
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Encode();
		}
	}
}
