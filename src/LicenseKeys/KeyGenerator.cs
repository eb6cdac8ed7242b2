/*
 * Encodes a two-digit number as a string. The number modulo 4 picks one of four parity patterns.
 * Each character of that pattern then chooses the odd or the even ten-entry code table for the
 * input digit at the same position. All three tables are loaded from the string table in the
 * constructor, and ProductKey returns what Encode builds: a leading string, then the digit codes
 * with a separator after the first digit.
 */
using System;

namespace LicenseKeys
{
	[System.ComponentModel.LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
	internal class KeyGenerator : DataParserBase, ICodeSource, IDisposable
	{
		private string[] oddParityCodes;

		private string[] evenParityCodes;

		/// <summary>
		/// Four entries, indexed by the numeric value of the input modulo 4.
		/// </summary>
		private string[] parityPatterns;

		public KeyGenerator(string data)
		{
			System.ComponentModel.LicenseManager.Validate(typeof(KeyGenerator));
			LicenseSupport.Bootstrapper.Run();
			this.oddParityCodes = new string[]
			{
				Resources2.StringTable.GetString(5602),
				Resources2.StringTable.GetString(5620),
				Resources2.StringTable.GetString(5638),
				Resources2.StringTable.GetString(5656),
				Resources2.StringTable.GetString(5674),
				Resources2.StringTable.GetString(5692),
				Resources2.StringTable.GetString(5710),
				Resources2.StringTable.GetString(5728),
				Resources2.StringTable.GetString(5746),
				Resources2.StringTable.GetString(5764)
			};
			this.evenParityCodes = new string[]
			{
				Resources2.StringTable.GetString(20008),
				Resources2.StringTable.GetString(20026),
				Resources2.StringTable.GetString(20044),
				Resources2.StringTable.GetString(20062),
				Resources2.StringTable.GetString(20080),
				Resources2.StringTable.GetString(20098),
				Resources2.StringTable.GetString(20116),
				Resources2.StringTable.GetString(20134),
				Resources2.StringTable.GetString(20152),
				Resources2.StringTable.GetString(20170)
			};
			this.parityPatterns = new string[]
			{
				Resources2.StringTable.GetString(34464),
				Resources2.StringTable.GetString(34472),
				Resources2.StringTable.GetString(34480),
				Resources2.StringTable.GetString(34488)
			};
			this.rawData = data;
		}

		~KeyGenerator()
		{
			this.Dispose();
		}

		public void Dispose()
		{
			this.oddParityCodes = null;
			this.parityPatterns = null;
		}

		private string Encode()
		{
			if (this.rawData.Length != 2)
			{
				this.Reject(Resources2.StringTable.GetString(34496));
			}
			if (!BarcodeWriter.IsNumeric(this.rawData))
			{
				this.Reject(Resources2.StringTable.GetString(34610));
			}
			string parityPattern = "";
			try
			{
				// Trim removes surrounding whitespace before parsing. Example: input "37" gives 37
				// % 4 = 1, which selects parityPatterns[1].
				parityPattern = this.parityPatterns[int.Parse(this.rawData.Trim()) % 4];
			}
			catch
			{
				this.Reject(Resources2.StringTable.GetString(34674));
			}
			string result = Resources2.StringTable.GetString(26832);
			int position = 0;
			for (int i = 0; i < parityPattern.Length; i++)
			{
				char c = parityPattern[i];
				// An 'a' takes the digit's code from the odd table and a 'b' takes it from the
				// even table. Any other character appends no code, but the digit position still
				// advances.
				if (c != 'a')
				{
					if (c == 'b')
					{
						result += this.evenParityCodes[int.Parse(this.rawData[position].ToString())];
					}
				}
				else
				{
					result += this.oddParityCodes[int.Parse(this.rawData[position].ToString())];
				}
				// position advances on every pattern character, so the nth pattern character pairs
				// with the nth input digit. The separator is appended only after the first digit.
				if (position++ == 0)
				{
					result += Resources2.StringTable.GetString(7010);
				}
			}
			return result;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ProductKey()
		{
			return this.Encode();
		}

		static KeyGenerator()
		{
			Startup.Initializer.Initialize();
		}
	}
}
