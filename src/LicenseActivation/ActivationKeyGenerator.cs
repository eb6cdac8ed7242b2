/*
 * Turns a string of decimal digits into one longer string. Each digit selects one entry from a
 * ten-entry table that the constructor loads from the string table, and the entries are joined
 * between a fixed leading string and a fixed trailing string. The constructor validates the
 * license and runs setup before loading the table. ActivationKey returns the result of Encode, and
 * Dispose releases the table.
 */
using System;

namespace LicenseActivation
{
	[System.ComponentModel.LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class ActivationKeyGenerator : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// Indexed by digit value 0 to 9, so an entry's position is the digit it encodes.
		/// </summary>
		private string[] digitPatterns;

		internal ActivationKeyGenerator(string data)
		{
			System.ComponentModel.LicenseManager.Validate(typeof(ActivationKeyGenerator));
			LicenseSupport.Bootstrapper.Run();
			this.digitPatterns = new string[]
			{
				Resources2.StringTable.GetString(34760),
				Resources2.StringTable.GetString(34792),
				Resources2.StringTable.GetString(34824),
				Resources2.StringTable.GetString(34856),
				Resources2.StringTable.GetString(34888),
				Resources2.StringTable.GetString(34920),
				Resources2.StringTable.GetString(34952),
				Resources2.StringTable.GetString(34984),
				Resources2.StringTable.GetString(35016),
				Resources2.StringTable.GetString(35048)
			};
			this.rawData = data;
		}

		~ActivationKeyGenerator()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			this.digitPatterns = null;
		}

		private string Encode()
		{
			if (!BarcodeWriter.IsNumeric(this.rawData))
			{
				this.Reject(Resources2.StringTable.GetString(35080));
			}
			string text = Resources2.StringTable.GetString(35134);
			for (int i = 0; i < this.rawData.Length; i++)
			{
				char c = this.rawData[i];
				// Each character is parsed as its own digit to index the table: for input "40"
				// this appends digitPatterns[4], then digitPatterns[0].
				text += this.digitPatterns[int.Parse(c.ToString())];
			}
			text += Resources2.StringTable.GetString(35154);
			return text;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ActivationKey()
		{
			return this.Encode();
		}

		static ActivationKeyGenerator()
		{
			Startup.Initializer.Initialize();
		}
	}
}
