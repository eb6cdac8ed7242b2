/*
 * Appends one or two mod-11 check characters to a string of digits and hyphens, then maps each
 * character to an entry in a twelve-string table. The constructor loads the table and stores the
 * input in rawData, and Code calls BuildCode to do the work. Check C always covers the data, and
 * check K covers the data plus C. Dispose sets the table to null, so BuildCode fails if it runs
 * after Dispose.
 */
using System;
using System.Data;
using AsnLicensing;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Runtime.CompilerServices;
using System.ComponentModel;

using Resources2;
using Startup;
using LicenseSupport;

namespace App.Licensing
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal class CheckCodeGenerator : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// Entries 0 to 9 are used for digits, entry 10 for '-', and entry 11 opens and closes the
		/// output.
		/// </summary>
		private string[] patterns;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal CheckCodeGenerator(string data)
		{
			LicenseManager.Validate(typeof(CheckCodeGenerator));
			Bootstrapper.EnsureLoaded();
			patterns = new string[]
			{
			    /* 0 */ StringTable.GetString(36226),
			    /* 1 */ StringTable.GetString(35154),
			    /* 2 */ StringTable.GetString(36242),
			    /* 3 */ StringTable.GetString(36260),
			    /* 4 */ StringTable.GetString(36278),
			    /* 5 */ StringTable.GetString(36296),
			    /* 6 */ StringTable.GetString(36314),
			    /* 7 */ StringTable.GetString(36332),
			    /* 8 */ StringTable.GetString(36350),
			    /* 9 */ StringTable.GetString(36368),
			    /* 10 */ StringTable.GetString(36384),
			    /* 11 */ StringTable.GetString(36400)
			};
			rawData = data;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static CheckCodeGenerator()
		{
			Initializer.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~CheckCodeGenerator()
		{
			Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			patterns = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private String BuildCode()
		{
			if(!BarcodeWriter.IsNumeric(rawData.Replace(StringTable.GetString(7540), "")))
			{
				Reject(StringTable.GetString(36418));
			}

			int weight = 1;
			int sumC = 0;

			String text = rawData;
			for(int i = rawData.Length - 1; i >= 0; i--)
			{
				// Weights run 1 to 10 from the rightmost character, then wrap back to 1.
				if(weight == 11)
				{
					weight = 1;
				}

				if(rawData[i] != '-')
				{
					// A '-' counts as the value 10 in both sums.
					sumC += (Int32.Parse(rawData[i].ToString()) * weight++);
				}
				else
				{
					sumC += (10 * weight++);
				}
			}
			// For example, "123" sums to 3*1 + 2*2 + 1*3 = 10, and 10 % 11 is 10, so C is written
			// as '-' and the text becomes "123-".
			int checkC = sumC % 11;
			text += (checkC == 10) ? "-" : checkC.ToString();
			// K is added only to data of ten or more characters.
			if (rawData.Length >= 10)
			{
				weight = 1;
				int sumK = 0;
				// K is computed over the data plus C, weights 1 to 9 repeating from the right, so
				// C must be appended first.
				for(int j = text.Length - 1; j >= 0; j--)
				{
					if(weight == 10)
					{
						weight = 1;
					}

					if(text[j] != '-')
					{
						sumK += (Int32.Parse(text[j].ToString()) * weight++);
					}
					else
					{
						sumK += (10 * weight++);
					}
				}
				int checkK = sumK % 11;
				text += (checkK == 10) ? "-" : checkK.ToString();
			}

			string separator = StringTable.GetString(6966);
			// For the text "123-", the result is entry 11, then entries 1, 2, 3 and 10, then entry
			// 11, with the separator after every entry except the last.
			string result = patterns[11] + separator;
			foreach(char ch in text)
			{
				// Text holds only digits and '-' here, so each index falls in the range 0 to 10.
				int index = (ch == '-') ? 10 : Int32.Parse(ch.ToString());
				result += patterns[index];
				result += separator;
			}
			result += patterns[11];

			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public String Code()
		{
			return BuildCode();
		}
	}
}
