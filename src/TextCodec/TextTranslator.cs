/*
 * Turns the string in rawData into one long string built from table entries, one entry per symbol,
 * encoding the data as plain text, as two-digit pairs, or as a text part and a digit part joined
 * by a switch symbol. GetEncoded calls Encode, which first makes sure the per-thread pattern table
 * is filled and then resets the running checksum. DetectModes then picks the start and stop
 * symbols and the split point, and AppendText, AppendDigitPairs and AppendSwitch write the chunks
 * while each adds to checksum. The output ends with a check symbol derived from checksum, then the
 * stop symbol. Unknown characters and digit chunks that can't be split into pairs go to Reject.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Resources2;
using AsnLicensing;


namespace TextCodec
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal partial class TextTranslator : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// A [ThreadStatic] field set in a static constructor holds that value only on the thread
		/// that runs the type initializer, so every other thread starts with null. Encode checks
		/// for null before each use.
		/// </summary>
		[ThreadStatic]
		private static Hashtable patternTable;

		/// <summary>
		/// Chosen by DetectModes on every Encode call. It selects both the first symbol and the
		/// branch taken in Encode's switch.
		/// </summary>
		private ChunkMode startMode;

		private ChunkMode stopMode;

		/// <summary>
		/// Where the first chunk ends. In numeric-start mode it is the length of the digit-pair
		/// prefix; in mixed-start mode it is where the trailing digit pairs begin.
		/// </summary>
		private int splitIndex;

		/// <summary>
		/// Running sum of the values added by the Append methods. Start and stop symbols are not
		/// included.
		/// </summary>
		private int checksum;

		/// <summary>
		/// Runs the whole encoding again on each call; nothing from an earlier result is cached.
		/// </summary>
		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetEncoded()
		{
			return Encode();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal TextTranslator(string data)
		{
			// Runs before any field is set, so if the license check throws, no instance is built.
			LicenseManager.Validate(typeof(TextTranslator));
			stopMode = ChunkMode.TextStop;
			rawData = data;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~TextTranslator()
		{
			// This clears the finalizer thread's own copy of the table, not per-instance data; the
			// table is kept per thread, so instances encoding on other threads keep theirs.
			Dispose();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// Clears the table shared by every instance on the calling thread, not just this one.
			// The next Encode on that thread rebuilds it.
			if (patternTable != null)
			{
				patternTable.Clear();
			}
			patternTable = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Encode()
		{
			// The table is static per thread and shared by every instance on that thread. Dispose
			// clears the calling thread's table, so it is rebuilt here on demand before each use.
			if (patternTable == null)
			{
				patternTable = new Hashtable();
			}
			// Covers the empty table made by the static constructor as well as a table newly
			// created just above.
			if (patternTable.Count == 0)
			{
				FillTable();
			}
			// The field outlives each call, so without this reset a second Encode would add onto
			// the previous sum and produce a different check symbol.
			checksum = 0;
			DetectModes();
			// Keys are boxed ChunkMode values and boxed chars. They are different types, so a mode
			// key never matches a character key, even where the underlying numbers are equal.
			string result = patternTable[startMode].ToString();
			switch (startMode)
			{
			case ChunkMode.NumericStart:
				// For "123456AB", DetectModes sets splitIndex to 6, so "123456" is written as
				// three pairs, then a switch symbol, then "AB" as text.
				AppendDigitPairs(RawData.Substring(0, splitIndex), ref result);
				// Is false when every character is a digit and the length is even, so no switch
				// symbol is added. For "12345", splitIndex is 4, so the lone "5" follows the
				// switch as text.
				if (splitIndex < RawData.Length)
				{
					AppendSwitch(ref result);
					AppendText(RawData.Substring(splitIndex), ref result);
				}
				break;
			// For "ABC12345" the split is at 4, so "ABC1" is written as text and "2345" as two
			// pairs. This keeps the digit part even in length.
			case ChunkMode.MixedStart:
				AppendText(RawData.Substring(0, splitIndex), ref result);
				AppendSwitch(ref result);
				AppendDigitPairs(RawData.Substring(splitIndex), ref result);
				break;
			case ChunkMode.NumericStop:
			// TextStart lands here. DetectModes never sets startMode to NumericStop.
			default:
				AppendText(RawData, ref result);
				break;
			}
			// ChecksumChar always returns a value from 1 to 127, and each of those has a table
			// entry.
			result += patternTable[ChecksumChar(checksum)];
			result += patternTable[stopMode];
			return result;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendText(string text, ref string result)
		{
			try
			{
				foreach (char c in text)
				{
					// A character outside the table has no entry: ToString throws, and the catch
					// rejects the data.
					result += patternTable[c].ToString();
					// Adds the character's code, so 'A' adds 65.
					checksum += Convert.ToInt32(c);
				}
			}
			catch
			{
				Reject(StringTable.Get(156));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendDigitPairs(string digits, ref string result)
		{
			try
			{
				// DetectModes always passes an even-length prefix or suffix, so this only triggers
				// when called some other way.
				if (digits.Length % 2 > 0)
				{
					Reject(StringTable.Get(248));
				}
				for (int i = 0; i < digits.Length; i += 2)
				{
					// Each pair from "00" to "99" becomes the character 27 to 126. For "42", the
					// key is char 69, which is 'E'. The checksum line below adds that same value.
					result += patternTable[Convert.ToChar(int.Parse(digits.Substring(i, 2)) + 27)];
					checksum += int.Parse(digits.Substring(i, 2)) + 27;
				}
			}
			catch
			{
				Reject(StringTable.Get(384));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void AppendSwitch(ref string result)
		{
			// Matches the char 16 key written on the next line, so the checksum counts the switch
			// symbol the same way the output does.
			checksum += 16;
			result += patternTable[Convert.ToChar(16)];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private char ChecksumChar(int sum)
		{
			// For a sum of 200: 200 % 127 is 73, and 127 − 73 is 54, which gives '6'. A sum that
			// is a multiple of 127, including 0 for empty input, gives char 127.
			return Convert.ToChar(127 - sum % 127);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void DetectModes()
		{
			startMode = ChunkMode.TextStart;
			stopMode = ChunkMode.TextStop;
			// Default: the whole string is one text chunk. This stands when neither end has at
			// least four digits.
			splitIndex = rawData.Length;
			int leadingDigits = 0;
			foreach (char c in rawData)
			{
				if (!char.IsNumber(c))
				{
					break;
				}
				leadingDigits++;
			}
			// Also true for an empty string, which takes the numeric path with splitIndex 0. The
			// output is then just the start symbol, char 127 as the check symbol, and the stop
			// symbol.
			if (leadingDigits == rawData.Length)
			{
				startMode = ChunkMode.NumericStart;
				stopMode = ChunkMode.NumericStop;
				if (rawData.Length % 2 > 0)
				{
					// Leaves the last digit out of the pairs. Encode then writes it as text after
					// a switch symbol.
					splitIndex = RawData.Length - 1;
				}
				return;
			}
			int trailingDigits = 0;
			for (int i = rawData.Length - 1; i >= 0 && char.IsNumber(rawData[i]); i--)
			{
				trailingDigits++;
			}
			// Runs of fewer than four digits at both ends stay as text. When both ends have equal
			// runs, for example "1234AB5678", the else branch picks the trailing run.
			if (leadingDigits >= 4 || trailingDigits >= 4)
			{
				if (leadingDigits > trailingDigits)
				{
					startMode = ChunkMode.NumericStart;
					stopMode = ChunkMode.NumericStop;
					// An odd leading run gives up its last digit, which stays with the text part.
					// A run of 5 gives split 4.
					splitIndex = ((leadingDigits % 2 != 1) ? leadingDigits : (leadingDigits - 1));
				}
				else
				{
					startMode = ChunkMode.MixedStart;
					stopMode = ChunkMode.MixedStop;
					// An odd trailing run gives up its first digit, which stays in the text part.
					// For "ABC12345" (length 8, trailing 5), the split is 8 − 5 + 1 = 4.
					splitIndex = ((trailingDigits % 2 != 1) ? (rawData.Length - trailingDigits) : (rawData.Length - trailingDigits + 1));
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void FillTable()
		{
			// Keys are chars 0 through 127 plus the six ChunkMode values. Any character above 127
			// has no entry, so AppendText rejects it.
			patternTable.Add(Convert.ToChar(0), StringTable.Get(458));
			patternTable.Add(Convert.ToChar(1), StringTable.Get(494));
			patternTable.Add(Convert.ToChar(2), StringTable.Get(530));
			patternTable.Add(Convert.ToChar(3), StringTable.Get(566));
			patternTable.Add(Convert.ToChar(4), StringTable.Get(602));
			patternTable.Add(Convert.ToChar(5), StringTable.Get(638));
			patternTable.Add(Convert.ToChar(6), StringTable.Get(674));
			patternTable.Add(Convert.ToChar(7), StringTable.Get(710));
			patternTable.Add(Convert.ToChar(8), StringTable.Get(746));
			patternTable.Add(Convert.ToChar(9), StringTable.Get(782));
			patternTable.Add(Convert.ToChar(10), StringTable.Get(818));
			patternTable.Add(Convert.ToChar(11), StringTable.Get(854));
			patternTable.Add(Convert.ToChar(12), StringTable.Get(890));
			patternTable.Add(Convert.ToChar(13), StringTable.Get(926));
			patternTable.Add(Convert.ToChar(14), StringTable.Get(962));
			patternTable.Add(Convert.ToChar(15), StringTable.Get(998));
			patternTable.Add(Convert.ToChar(16), StringTable.Get(1034));
			patternTable.Add(Convert.ToChar(17), StringTable.Get(1070));
			patternTable.Add(Convert.ToChar(18), StringTable.Get(1106));
			patternTable.Add(Convert.ToChar(19), StringTable.Get(1142));
			patternTable.Add(Convert.ToChar(20), StringTable.Get(1178));
			patternTable.Add(Convert.ToChar(21), StringTable.Get(1214));
			patternTable.Add(Convert.ToChar(22), StringTable.Get(1250));
			patternTable.Add(Convert.ToChar(23), StringTable.Get(1286));
			patternTable.Add(Convert.ToChar(24), StringTable.Get(1322));
			patternTable.Add(Convert.ToChar(25), StringTable.Get(1358));
			patternTable.Add(Convert.ToChar(26), StringTable.Get(1394));
			patternTable.Add(Convert.ToChar(27), StringTable.Get(1430));
			patternTable.Add(Convert.ToChar(28), StringTable.Get(1466));
			patternTable.Add(Convert.ToChar(29), StringTable.Get(1502));
			patternTable.Add(Convert.ToChar(30), StringTable.Get(1538));
			patternTable.Add(Convert.ToChar(31), StringTable.Get(1574));
			patternTable.Add(' ', StringTable.Get(1610));
			patternTable.Add('!', StringTable.Get(1646));
			patternTable.Add('"', StringTable.Get(1682));
			patternTable.Add('#', StringTable.Get(1718));
			patternTable.Add('$', StringTable.Get(1754));
			patternTable.Add('%', StringTable.Get(1790));
			patternTable.Add('&', StringTable.Get(1826));
			patternTable.Add('\'', StringTable.Get(1862));
			patternTable.Add('(', StringTable.Get(1898));
			patternTable.Add(')', StringTable.Get(1934));
			patternTable.Add('*', StringTable.Get(1970));
			patternTable.Add('+', StringTable.Get(2006));
			patternTable.Add(',', StringTable.Get(2042));
			patternTable.Add('-', StringTable.Get(2078));
			patternTable.Add('.', StringTable.Get(2114));
			patternTable.Add('/', StringTable.Get(2150));
			patternTable.Add('0', StringTable.Get(2186));
			patternTable.Add('1', StringTable.Get(2222));
			patternTable.Add('2', StringTable.Get(2258));
			patternTable.Add('3', StringTable.Get(2294));
			patternTable.Add('4', StringTable.Get(2330));
			patternTable.Add('5', StringTable.Get(2366));
			patternTable.Add('6', StringTable.Get(2402));
			patternTable.Add('7', StringTable.Get(2438));
			patternTable.Add('8', StringTable.Get(2474));
			patternTable.Add('9', StringTable.Get(2510));
			patternTable.Add(':', StringTable.Get(2546));
			patternTable.Add(';', StringTable.Get(2582));
			patternTable.Add('<', StringTable.Get(2618));
			patternTable.Add('=', StringTable.Get(2654));
			patternTable.Add('>', StringTable.Get(2690));
			patternTable.Add('?', StringTable.Get(2726));
			patternTable.Add('@', StringTable.Get(2762));
			patternTable.Add('A', StringTable.Get(2798));
			patternTable.Add('B', StringTable.Get(2834));
			patternTable.Add('C', StringTable.Get(2870));
			patternTable.Add('D', StringTable.Get(2906));
			patternTable.Add('E', StringTable.Get(2942));
			patternTable.Add('F', StringTable.Get(2978));
			patternTable.Add('G', StringTable.Get(3014));
			patternTable.Add('H', StringTable.Get(3050));
			patternTable.Add('I', StringTable.Get(3086));
			patternTable.Add('J', StringTable.Get(3122));
			patternTable.Add('K', StringTable.Get(3158));
			patternTable.Add('L', StringTable.Get(3194));
			patternTable.Add('M', StringTable.Get(3230));
			patternTable.Add('N', StringTable.Get(3266));
			patternTable.Add('O', StringTable.Get(3302));
			patternTable.Add('P', StringTable.Get(3338));
			patternTable.Add('Q', StringTable.Get(3374));
			patternTable.Add('R', StringTable.Get(3410));
			patternTable.Add('S', StringTable.Get(3446));
			patternTable.Add('T', StringTable.Get(3482));
			patternTable.Add('U', StringTable.Get(3518));
			patternTable.Add('V', StringTable.Get(3554));
			patternTable.Add('W', StringTable.Get(3590));
			patternTable.Add('X', StringTable.Get(3626));
			patternTable.Add('Y', StringTable.Get(3662));
			patternTable.Add('Z', StringTable.Get(3698));
			patternTable.Add('[', StringTable.Get(3734));
			patternTable.Add('\\', StringTable.Get(3770));
			patternTable.Add(']', StringTable.Get(3806));
			patternTable.Add('^', StringTable.Get(3842));
			patternTable.Add('_', StringTable.Get(3878));
			patternTable.Add('`', StringTable.Get(3914));
			patternTable.Add('a', StringTable.Get(3950));
			patternTable.Add('b', StringTable.Get(3986));
			patternTable.Add('c', StringTable.Get(4022));
			patternTable.Add('d', StringTable.Get(4058));
			patternTable.Add('e', StringTable.Get(4094));
			patternTable.Add('f', StringTable.Get(4130));
			patternTable.Add('g', StringTable.Get(4166));
			patternTable.Add('h', StringTable.Get(4202));
			patternTable.Add('i', StringTable.Get(4238));
			patternTable.Add('j', StringTable.Get(4274));
			patternTable.Add('k', StringTable.Get(4310));
			patternTable.Add('l', StringTable.Get(4346));
			patternTable.Add('m', StringTable.Get(4382));
			patternTable.Add('n', StringTable.Get(4418));
			patternTable.Add('o', StringTable.Get(4454));
			patternTable.Add('p', StringTable.Get(4490));
			patternTable.Add('q', StringTable.Get(4526));
			patternTable.Add('r', StringTable.Get(4562));
			patternTable.Add('s', StringTable.Get(4598));
			patternTable.Add('t', StringTable.Get(4634));
			patternTable.Add('u', StringTable.Get(4670));
			patternTable.Add('v', StringTable.Get(4706));
			patternTable.Add('w', StringTable.Get(4742));
			patternTable.Add('x', StringTable.Get(4778));
			patternTable.Add('y', StringTable.Get(4814));
			patternTable.Add('z', StringTable.Get(4850));
			patternTable.Add('{', StringTable.Get(4886));
			patternTable.Add('|', StringTable.Get(4922));
			patternTable.Add('}', StringTable.Get(4958));
			patternTable.Add('~', StringTable.Get(4994));
			patternTable.Add(Convert.ToChar(127), StringTable.Get(5030));
			// Uses the same entry as '_' above. TextStop likewise uses the same entry as 'z'.
			patternTable.Add(ChunkMode.TextStart, StringTable.Get(3878));
			patternTable.Add(ChunkMode.TextStop, StringTable.Get(4850));
			patternTable.Add(ChunkMode.NumericStart, StringTable.Get(5066));
			patternTable.Add(ChunkMode.NumericStop, StringTable.Get(5102));
			patternTable.Add(ChunkMode.MixedStart, StringTable.Get(5138));
			patternTable.Add(ChunkMode.MixedStop, StringTable.Get(5174));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TextTranslator()
		{
			patternTable = new Hashtable();
		}
	}
}
