/*
 * Turns an 11- or 12-character digit string into a pattern string and computes its final check
 * digit itself. The constructor validates the license and fills two ten-entry pattern arrays from
 * the string table. GetBarcode forwards to Encode, which validates rawData and calls
 * ApplyCheckDigit to rewrite it as 11 digits plus a computed check digit. Encode then joins left
 * patterns for the first six digits and right patterns for the last six between fixed string-table
 * markers. Last, it fills countryTable through LoadCountryCodes and looks up a key built from the
 * first digit. Dispose nulls the arrays and the table, so GetBarcode must be called before
 * Dispose.
 */
using System;
namespace BarcodeEncoding
{
	 
	/// <summary>
	/// The LicenseProvider attribute names the provider that LicenseManager.Validate consults in
	/// the constructor. The class inherits rawData and Reject from DataParserBase, and the encoding
	/// methods read and rewrite rawData in place.
	/// </summary>
	[global::System.ComponentModel.LicenseProvider(typeof(global::AsnLicensing.AsnLicenseProvider))]
	internal class BarcodeGenerator : global::DataParserBase, global::ICodeSource, global::System.IDisposable
	{
		 
		/// <summary>
		/// Ten patterns indexed by digit value 0 to 9, used by Encode for the first six digits of
		/// rawData.
		/// </summary>
		private string[] leftPatterns;

		 
		/// <summary>
		/// Ten patterns indexed by digit value 0 to 9, used by Encode for the last six digits,
		/// including the computed check digit.
		/// </summary>
		private string[] rightPatterns;

		 
		/// <summary>
		/// Starts as a string-table value and is overwritten by Encode with the value countryTable
		/// holds for the first digit of rawData.
		/// </summary>
		private string countryName;

		 
		/// <summary>
		/// Filled by LoadCountryCodes only for the lookup inside Encode, and cleared again in
		/// Encode's finally block, so between calls it is empty.
		/// </summary>
		private global::System.Collections.Hashtable countryTable;

		 
		/// <summary>
		/// Runs the license check before any other setup, so an instance whose license fails
		/// validation never gets its tables. The data is stored unvalidated; length and digit
		/// checks happen only when GetBarcode calls Encode.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public BarcodeGenerator(string data)
		{
			// LicenseManager.Validate throws a LicenseException when no valid license can be
			// granted, which stops construction here.
			global::System.ComponentModel.LicenseManager.Validate(typeof(global::BarcodeEncoding.BarcodeGenerator));
			global::LicenseSupport.Bootstrapper.Initialize();
			// Position in the array is the digit value: Encode parses a character such as '7' to 7
			// and reads leftPatterns[7], so the order of these ten entries must not change.
			this.leftPatterns = new string[] {
				global::Resources2.StringTable.Get(5602),
				global::Resources2.StringTable.Get(5620),
				global::Resources2.StringTable.Get(5638),
				global::Resources2.StringTable.Get(5656),
				global::Resources2.StringTable.Get(5674),
				global::Resources2.StringTable.Get(5692),
				global::Resources2.StringTable.Get(5710),
				global::Resources2.StringTable.Get(5728),
				global::Resources2.StringTable.Get(5746),
				global::Resources2.StringTable.Get(5764)
			};
			// Same digit-indexed layout as leftPatterns; Encode uses this array only for positions
			// 6 to 11 of rawData.
			this.rightPatterns = new string[] {
				global::Resources2.StringTable.Get(5782),
				global::Resources2.StringTable.Get(5800),
				global::Resources2.StringTable.Get(5818),
				global::Resources2.StringTable.Get(5836),
				global::Resources2.StringTable.Get(5854),
				global::Resources2.StringTable.Get(5872),
				global::Resources2.StringTable.Get(5890),
				global::Resources2.StringTable.Get(5908),
				global::Resources2.StringTable.Get(5926),
				global::Resources2.StringTable.Get(5944)
			};
			this.countryName = global::Resources2.StringTable.Get(27128);
			this.countryTable = new global::System.Collections.Hashtable();
			// Stored as given, before Encode pads or replaces the twelfth character with the
			// computed check digit.
			this.rawData = data;
		}

		 
		/// <summary>
		/// The finalizer reuses Dispose, which tolerates a table that is already null, so running
		/// it after an explicit Dispose does no harm.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		~BarcodeGenerator()
		{
			this.Dispose();
		}

		 
		/// <summary>
		/// Declared with new, so it hides rather than overrides any Dispose in DataParserBase. It
		/// only releases the managed arrays and table, and calling GetBarcode afterwards reaches
		/// null arrays.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public new void Dispose()
		{
			this.leftPatterns = null;
			this.rightPatterns = null;
			this.countryName = null;
			// The null check lets Dispose run twice, once explicitly and once from the finalizer,
			// without a NullReferenceException.
			if (this.countryTable != null)
			{
				this.countryTable.Clear();
			}
			this.countryTable = null;
		}

		 
		/// <summary>
		/// Builds the result in a fixed order: validation, check digit, six left patterns, middle
		/// marker, six right patterns, end marker, then the table lookup. The check digit must be
		/// applied before the right half is built, because index 11 is read only after
		/// ApplyCheckDigit has set it.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string Encode()
		{
			// The length check runs on the input as supplied, so 11 digits get a check digit
			// appended and 12 digits have their last one recomputed.
			if (this.rawData.Length != 11 && this.rawData.Length != 12)
			{
				this.Reject(global::Resources2.StringTable.Get(30288));
			}
			if (!global::BarcodeWriter.IsNumeric(this.rawData))
			{
				this.Reject(global::Resources2.StringTable.Get(26776));
			}
			// After this call rawData is always 12 characters, for example "03600029145" or
			// "036000291459" both become "036000291452".
			this.ApplyCheckDigit();
			// The same string-table entry opens and closes the result, and a different entry
			// separates the two halves.
			string text = global::Resources2.StringTable.Get(6116);
			// The first digit is encoded with leftPatterns too, so the loop below adds positions 1
			// to 5 and the left half covers six digits in all.
			text += this.leftPatterns[int.Parse(this.rawData[0].ToString())];
			for (int i = 0; i < 5; i++)
			{
				text += this.leftPatterns[int.Parse(this.rawData[i + 1].ToString())];
			}
			text += global::Resources2.StringTable.Get(6126);
			int j = 0;
			while (j < 5)
			{
				// The post-increment reads index j + 6 before j grows, so the loop covers indexes
				// 6 to 10; for "036000291452" that is 2, 9, 1, 4, 5.
				text += this.rightPatterns[int.Parse(this.rawData[j++ + 6].ToString())];
			}
			// Index 11 holds the check digit written by ApplyCheckDigit, giving the right half its
			// sixth pattern.
			text += this.rightPatterns[int.Parse(this.rawData[this.rawData.Length - 1].ToString())];
			text += global::Resources2.StringTable.Get(6116);
			// The table is rebuilt on every call because the finally block below empties it after
			// each lookup.
			this.LoadCountryCodes();
			// Only the first digit forms the key, appended to a fixed prefix; for "036000291452"
			// the key is that prefix followed by "0".
			string countryKey = global::Resources2.StringTable.Get(6966) + this.rawData.Substring(0, 1);
			try
			{
				// Hashtable returns null for a missing key, so an unknown first digit makes
				// ToString throw, and the catch turns that into a Reject call.
				this.countryName = this.countryTable[countryKey].ToString();
			}
			catch
			{
				this.Reject(global::Resources2.StringTable.Get(30402));
			}
			finally
			{
				// Clearing in finally empties the table whether the lookup succeeded or failed.
				this.countryTable.Clear();
			}
			// The result holds only the concatenated patterns and markers; the looked-up value is
			// kept separately in countryName.
			return text;
		}

		 
		/// <summary>
		/// Fills countryTable with 130 key-value pairs, many keys sharing the same value.
		/// Hashtable.Add throws ArgumentException on a duplicate key, so every key added here must
		/// be distinct.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void LoadCountryCodes()
		{
			// Clearing first means a second call cannot hit duplicate keys left by an earlier one.
			this.countryTable.Clear();
			this.countryTable.Add(global::Resources2.StringTable.Get(5216), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7010), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7056), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7102), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7148), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7194), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7240), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7286), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7332), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7378), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7412), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7452), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7492), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7532), global::Resources2.StringTable.Get(30516));
			this.countryTable.Add(global::Resources2.StringTable.Get(7788), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7822), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7856), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7890), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7924), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7958), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(7992), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(8032), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(8072), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(8112), global::Resources2.StringTable.Get(30542));
			this.countryTable.Add(global::Resources2.StringTable.Get(8152), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8192), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8232), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8272), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8306), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8340), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8374), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8414), global::Resources2.StringTable.Get(30562));
			this.countryTable.Add(global::Resources2.StringTable.Get(8534), global::Resources2.StringTable.Get(30578));
			this.countryTable.Add(global::Resources2.StringTable.Get(8568), global::Resources2.StringTable.Get(30578));
			this.countryTable.Add(global::Resources2.StringTable.Get(8608), global::Resources2.StringTable.Get(30578));
			this.countryTable.Add(global::Resources2.StringTable.Get(8648), global::Resources2.StringTable.Get(30578));
			this.countryTable.Add(global::Resources2.StringTable.Get(8688), global::Resources2.StringTable.Get(30578));
			this.countryTable.Add(global::Resources2.StringTable.Get(8722), global::Resources2.StringTable.Get(30596));
			this.countryTable.Add(global::Resources2.StringTable.Get(8756), global::Resources2.StringTable.Get(30610));
			this.countryTable.Add(global::Resources2.StringTable.Get(8876), global::Resources2.StringTable.Get(30650));
			this.countryTable.Add(global::Resources2.StringTable.Get(8910), global::Resources2.StringTable.Get(30682));
			this.countryTable.Add(global::Resources2.StringTable.Get(9070), global::Resources2.StringTable.Get(30714));
			this.countryTable.Add(global::Resources2.StringTable.Get(9184), global::Resources2.StringTable.Get(30758));
			this.countryTable.Add(global::Resources2.StringTable.Get(9464), global::Resources2.StringTable.Get(30776));
			this.countryTable.Add(global::Resources2.StringTable.Get(9710), global::Resources2.StringTable.Get(30794));
			this.countryTable.Add(global::Resources2.StringTable.Get(9830), global::Resources2.StringTable.Get(30810));
			this.countryTable.Add(global::Resources2.StringTable.Get(9950), global::Resources2.StringTable.Get(30826));
			this.countryTable.Add(global::Resources2.StringTable.Get(10110), global::Resources2.StringTable.Get(30852));
			this.countryTable.Add(global::Resources2.StringTable.Get(10150), global::Resources2.StringTable.Get(30852));
			this.countryTable.Add(global::Resources2.StringTable.Get(10190), global::Resources2.StringTable.Get(30852));
			this.countryTable.Add(global::Resources2.StringTable.Get(10230), global::Resources2.StringTable.Get(30852));
			this.countryTable.Add(global::Resources2.StringTable.Get(10270), global::Resources2.StringTable.Get(30866));
			this.countryTable.Add(global::Resources2.StringTable.Get(10390), global::Resources2.StringTable.Get(30880));
			this.countryTable.Add(global::Resources2.StringTable.Get(10510), global::Resources2.StringTable.Get(30906));
			this.countryTable.Add(global::Resources2.StringTable.Get(10550), global::Resources2.StringTable.Get(30906));
			this.countryTable.Add(global::Resources2.StringTable.Get(10630), global::Resources2.StringTable.Get(30924));
			this.countryTable.Add(global::Resources2.StringTable.Get(10670), global::Resources2.StringTable.Get(30946));
			this.countryTable.Add(global::Resources2.StringTable.Get(10860), global::Resources2.StringTable.Get(30972));
			this.countryTable.Add(global::Resources2.StringTable.Get(30990), global::Resources2.StringTable.Get(31000));
			this.countryTable.Add(global::Resources2.StringTable.Get(31016), global::Resources2.StringTable.Get(31026));
			this.countryTable.Add(global::Resources2.StringTable.Get(31044), global::Resources2.StringTable.Get(31054));
			this.countryTable.Add(global::Resources2.StringTable.Get(31070), global::Resources2.StringTable.Get(31080));
			this.countryTable.Add(global::Resources2.StringTable.Get(31102), global::Resources2.StringTable.Get(31112));
			this.countryTable.Add(global::Resources2.StringTable.Get(31134), global::Resources2.StringTable.Get(31144));
			this.countryTable.Add(global::Resources2.StringTable.Get(31170), global::Resources2.StringTable.Get(31180));
			this.countryTable.Add(global::Resources2.StringTable.Get(31198), global::Resources2.StringTable.Get(31208));
			this.countryTable.Add(global::Resources2.StringTable.Get(31226), global::Resources2.StringTable.Get(31236));
			this.countryTable.Add(global::Resources2.StringTable.Get(31254), global::Resources2.StringTable.Get(31264));
			this.countryTable.Add(global::Resources2.StringTable.Get(31282), global::Resources2.StringTable.Get(31292));
			this.countryTable.Add(global::Resources2.StringTable.Get(31316), global::Resources2.StringTable.Get(31326));
			this.countryTable.Add(global::Resources2.StringTable.Get(31348), global::Resources2.StringTable.Get(31358));
			this.countryTable.Add(global::Resources2.StringTable.Get(31374), global::Resources2.StringTable.Get(31384));
			this.countryTable.Add(global::Resources2.StringTable.Get(31402), global::Resources2.StringTable.Get(31412));
			this.countryTable.Add(global::Resources2.StringTable.Get(31428), global::Resources2.StringTable.Get(31438));
			this.countryTable.Add(global::Resources2.StringTable.Get(31460), global::Resources2.StringTable.Get(31470));
			this.countryTable.Add(global::Resources2.StringTable.Get(31484), global::Resources2.StringTable.Get(31494));
			this.countryTable.Add(global::Resources2.StringTable.Get(31512), global::Resources2.StringTable.Get(31522));
			this.countryTable.Add(global::Resources2.StringTable.Get(31542), global::Resources2.StringTable.Get(31552));
			this.countryTable.Add(global::Resources2.StringTable.Get(31570), global::Resources2.StringTable.Get(31580));
			this.countryTable.Add(global::Resources2.StringTable.Get(31596), global::Resources2.StringTable.Get(31606));
			this.countryTable.Add(global::Resources2.StringTable.Get(31624), global::Resources2.StringTable.Get(31634));
			this.countryTable.Add(global::Resources2.StringTable.Get(31652), global::Resources2.StringTable.Get(31662));
			this.countryTable.Add(global::Resources2.StringTable.Get(31690), global::Resources2.StringTable.Get(31662));
			this.countryTable.Add(global::Resources2.StringTable.Get(31700), global::Resources2.StringTable.Get(31710));
			this.countryTable.Add(global::Resources2.StringTable.Get(31732), global::Resources2.StringTable.Get(31742));
			this.countryTable.Add(global::Resources2.StringTable.Get(31760), global::Resources2.StringTable.Get(31770));
			this.countryTable.Add(global::Resources2.StringTable.Get(31788), global::Resources2.StringTable.Get(31798));
			this.countryTable.Add(global::Resources2.StringTable.Get(31816), global::Resources2.StringTable.Get(31826));
			this.countryTable.Add(global::Resources2.StringTable.Get(31840), global::Resources2.StringTable.Get(31850));
			this.countryTable.Add(global::Resources2.StringTable.Get(31866), global::Resources2.StringTable.Get(31876));
			this.countryTable.Add(global::Resources2.StringTable.Get(31888), global::Resources2.StringTable.Get(31898));
			this.countryTable.Add(global::Resources2.StringTable.Get(31912), global::Resources2.StringTable.Get(31898));
			this.countryTable.Add(global::Resources2.StringTable.Get(31922), global::Resources2.StringTable.Get(31898));
			this.countryTable.Add(global::Resources2.StringTable.Get(31932), global::Resources2.StringTable.Get(31942));
			this.countryTable.Add(global::Resources2.StringTable.Get(31958), global::Resources2.StringTable.Get(31968));
			this.countryTable.Add(global::Resources2.StringTable.Get(31990), global::Resources2.StringTable.Get(32000));
			this.countryTable.Add(global::Resources2.StringTable.Get(32026), global::Resources2.StringTable.Get(32036));
			this.countryTable.Add(global::Resources2.StringTable.Get(32056), global::Resources2.StringTable.Get(32066));
			this.countryTable.Add(global::Resources2.StringTable.Get(32088), global::Resources2.StringTable.Get(32098));
			this.countryTable.Add(global::Resources2.StringTable.Get(32122), global::Resources2.StringTable.Get(32132));
			this.countryTable.Add(global::Resources2.StringTable.Get(32172), global::Resources2.StringTable.Get(32182));
			this.countryTable.Add(global::Resources2.StringTable.Get(32198), global::Resources2.StringTable.Get(32208));
			this.countryTable.Add(global::Resources2.StringTable.Get(32230), global::Resources2.StringTable.Get(32240));
			this.countryTable.Add(global::Resources2.StringTable.Get(32260), global::Resources2.StringTable.Get(32270));
			this.countryTable.Add(global::Resources2.StringTable.Get(32288), global::Resources2.StringTable.Get(32298));
			this.countryTable.Add(global::Resources2.StringTable.Get(32310), global::Resources2.StringTable.Get(32320));
			this.countryTable.Add(global::Resources2.StringTable.Get(32338), global::Resources2.StringTable.Get(32348));
			this.countryTable.Add(global::Resources2.StringTable.Get(32370), global::Resources2.StringTable.Get(32380));
			this.countryTable.Add(global::Resources2.StringTable.Get(32394), global::Resources2.StringTable.Get(32404));
			this.countryTable.Add(global::Resources2.StringTable.Get(32424), global::Resources2.StringTable.Get(32298));
			this.countryTable.Add(global::Resources2.StringTable.Get(32434), global::Resources2.StringTable.Get(32444));
			this.countryTable.Add(global::Resources2.StringTable.Get(32462), global::Resources2.StringTable.Get(32472));
			this.countryTable.Add(global::Resources2.StringTable.Get(32488), global::Resources2.StringTable.Get(32498));
			this.countryTable.Add(global::Resources2.StringTable.Get(32510), global::Resources2.StringTable.Get(32520));
			this.countryTable.Add(global::Resources2.StringTable.Get(32540), global::Resources2.StringTable.Get(32550));
			this.countryTable.Add(global::Resources2.StringTable.Get(32582), global::Resources2.StringTable.Get(32592));
			this.countryTable.Add(global::Resources2.StringTable.Get(32618), global::Resources2.StringTable.Get(32628));
			this.countryTable.Add(global::Resources2.StringTable.Get(32644), global::Resources2.StringTable.Get(32654));
			this.countryTable.Add(global::Resources2.StringTable.Get(32680), global::Resources2.StringTable.Get(32690));
			this.countryTable.Add(global::Resources2.StringTable.Get(32710), global::Resources2.StringTable.Get(32720));
			this.countryTable.Add(global::Resources2.StringTable.Get(32742), global::Resources2.StringTable.Get(32752));
			this.countryTable.Add(global::Resources2.StringTable.Get(32766), global::Resources2.StringTable.Get(32776));
			this.countryTable.Add(global::Resources2.StringTable.Get(32794), global::Resources2.StringTable.Get(32804));
			this.countryTable.Add(global::Resources2.StringTable.Get(32826), global::Resources2.StringTable.Get(32836));
			this.countryTable.Add(global::Resources2.StringTable.Get(32856), global::Resources2.StringTable.Get(32866));
			this.countryTable.Add(global::Resources2.StringTable.Get(16580), global::Resources2.StringTable.Get(32988));
			this.countryTable.Add(global::Resources2.StringTable.Get(33080), global::Resources2.StringTable.Get(33090));
			this.countryTable.Add(global::Resources2.StringTable.Get(33178), global::Resources2.StringTable.Get(33188));
			this.countryTable.Add(global::Resources2.StringTable.Get(33222), global::Resources2.StringTable.Get(33232));
			this.countryTable.Add(global::Resources2.StringTable.Get(33282), global::Resources2.StringTable.Get(33232));
		}

		 
		/// <summary>
		/// Replaces rawData with its first 11 characters plus a mod-10 check digit. Characters at
		/// even indexes 0, 2, … 10 are weighted 3 and those at odd indexes 1 to 9 are weighted 1.
		/// Example for "03600029145": even digits 0+6+0+2+1+5 = 14, times 3 is 42; odd digits
		/// 3+0+0+9+4 = 16; total 58; 58 % 10 = 8; 10 − 8 = 2; result "036000291452".
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ApplyCheckDigit()
		{
			try
			{
				// Substring throws when rawData is shorter than 11, and int.Parse throws on a
				// non-digit; either way the catch below passes control to Reject.
				string text = this.rawData.Substring(0, 11);
				int plainSum = 0;
				int weightedSum = 0;
				int i = 0;
				while (i < text.Length)
				{
					// Index parity picks the weight; shifting the index by one swaps the weights
					// and gives a different check digit.
					if (i % 2 == 0)
					{
						weightedSum += int.Parse(text.Substring(i, 1)) * 3;
					}
					else
					{
						plainSum += int.Parse(text.Substring(i, 1));
					}
					i++;
				}
				int total = plainSum + weightedSum;
				int checkDigit = total % 10;
				// The subtraction gives 10 when the total is already a multiple of 10, for example
				// 60 gives 60 % 10 = 0 and then 10, which the next check maps to 0.
				checkDigit = 10 - checkDigit;
				if (checkDigit == 10)
				{
					checkDigit = 0;
				}
				// checkDigit is 0 to 9 here, so its string has one character and [0] takes exactly
				// that digit. Any twelfth character from the input is discarded.
				this.rawData = text + checkDigit.ToString()[0];
			}
			catch
			{
				// Reached when the substring or parsing above fails, so rawData keeps its earlier
				// value unless Reject ends the call.
				this.Reject(global::Resources2.StringTable.Get(33292));
			}
		}

		/// <summary>
		/// Entry point for callers; all validation and encoding happen lazily here rather than in
		/// the constructor, and each call rebuilds the result from rawData.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public string GetBarcode()
		{
			return this.Encode();
		}

		 
		/// <summary>
		/// The static constructor runs once per type, before the first instance is built or a
		/// static member is used, so Startup.Initializer.Initialize runs ahead of the license check
		/// in the instance constructor.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static BarcodeGenerator()
		{
			global::Startup.Initializer.Initialize();
		}
	}
}
