/*
 * Turns a string of digits into a single pattern string, using lookup tables read from the string
 * table. The constructor stores the input and, if it has seven characters, appends a computed
 * check digit. Value then checks that the data has seven or eight numeric characters. It joins an
 * edge string, one left-table entry per digit of the first half, a middle string, one right-table
 * entry per digit of the second half, and the edge string again. Dispose nulls both tables, so
 * Value must not be called after it.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Barcodes.Ean8
{
	[LicenseProvider(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
	internal class Ean8Barcode : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// Entry d of this table, and of rightPatterns, is the string emitted for digit d, indexed
		/// by the parsed digit, so each table needs exactly ten entries.
		/// </summary>
		private string[] leftPatterns;

		private string[] rightPatterns;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal Ean8Barcode(string data)
		{
			LicenseManager.Validate(typeof(Ean8Barcode));
			LicenseSupport.Bootstrapper.Initialize();
			leftPatterns = new string[10]
			{
				Resources2.StringTable.Get(5602),
				Resources2.StringTable.Get(5620),
				Resources2.StringTable.Get(5638),
				Resources2.StringTable.Get(5656),
				Resources2.StringTable.Get(5674),
				Resources2.StringTable.Get(5692),
				Resources2.StringTable.Get(5710),
				Resources2.StringTable.Get(5728),
				Resources2.StringTable.Get(5746),
				Resources2.StringTable.Get(5764)
			};
			rightPatterns = new string[10]
			{
				Resources2.StringTable.Get(5782),
				Resources2.StringTable.Get(5800),
				Resources2.StringTable.Get(5818),
				Resources2.StringTable.Get(5836),
				Resources2.StringTable.Get(5854),
				Resources2.StringTable.Get(5872),
				Resources2.StringTable.Get(5890),
				Resources2.StringTable.Get(5908),
				Resources2.StringTable.Get(5926),
				Resources2.StringTable.Get(5944)
			};
			rawData = data;
			AppendCheckDigit();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~Ean8Barcode()
		{
			Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			leftPatterns = null;
			rightPatterns = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string BuildPattern()
		{
			if (rawData.Length != 8 && rawData.Length != 7)
			{
				Reject(Resources2.StringTable.Get(5962));
			}
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject(Resources2.StringTable.Get(6068));
			}
			string text = Resources2.StringTable.Get(6116);
			// With eight characters each half gets four digits; with seven, integer division puts
			// three on the left and four on the right.
			for (int i = 0; i < rawData.Length / 2; i++)
			{
				text += leftPatterns[int.Parse(rawData[i].ToString())];
			}
			text += Resources2.StringTable.Get(6126);
			for (int j = rawData.Length / 2; j < rawData.Length; j++)
			{
				text += rightPatterns[int.Parse(rawData[j].ToString())];
			}
			text += Resources2.StringTable.Get(6116);
			return text;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendCheckDigit()
		{
			// Only seven-character input gets a check digit; any other length is left as given. A
			// non-digit here makes int.Parse throw FormatException in the constructor, before
			// BuildPattern's checks.
			if (rawData.Length == 7)
			{
				int plainSum = 0;
				int weightedSum = 0;
				// Positions 0, 2, 4 and 6 weigh 3 and positions 1, 3 and 5 weigh 1. For "1234567",
				// 3*(1+3+5+7)=48 plus 2+4+6=12 gives 60, 60 % 10 = 0, and 10 - 0 = 10 becomes 0,
				// so the data becomes "12345670".
				for (int i = 0; i <= 6; i += 2)
				{
					weightedSum += int.Parse(rawData.Substring(i, 1)) * 3;
				}
				for (int j = 1; j <= 5; j += 2)
				{
					plainSum += int.Parse(rawData.Substring(j, 1));
				}
				int total = plainSum + weightedSum;
				int checkDigit = total % 10;
				checkDigit = 10 - checkDigit;
				if (checkDigit == 10)
				{
					checkDigit = 0;
				}
				rawData += checkDigit.ToString();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string Value()
		{
			return BuildPattern();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static Ean8Barcode()
		{
			Startup.Initializer.Initialize();
		}
	}
}
