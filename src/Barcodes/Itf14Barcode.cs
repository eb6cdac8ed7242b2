using System;

namespace Barcodes
{
	/// <summary>
	/// Interleaved 2 of 5 encoder for ITF-14 barcodes
	/// </summary>
	internal class Itf14Barcode : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// patterns[d] is the pattern for digit d. Interleave reads the two patterns of a pair
		/// character by character, so all ten must be the same length.
		/// </summary>
		private string[] patterns = { Resources2.StringTable.GetString(19202), Resources2.StringTable.GetString(19216), Resources2.StringTable.GetString(19230), Resources2.StringTable.GetString(19244), Resources2.StringTable.GetString(19258), Resources2.StringTable.GetString(19272), Resources2.StringTable.GetString(19286), Resources2.StringTable.GetString(19300), Resources2.StringTable.GetString(19314), Resources2.StringTable.GetString(19328) };

		/// <summary>
		/// Creates an ITF-14 barcode.
		/// </summary>
		/// <param name="data">The digits to encode.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal Itf14Barcode(string data)
		{
			rawData = data;
			// The check digit is appended here, so a 13-digit input is already 14 digits when
			// Interleave runs.
			AppendCheckDigit();
		}

		/// <summary>
		/// Finalizer for the barcode.
		/// </summary>
		~Itf14Barcode()
		{
			Dispose();
		}

		/// <summary>
		/// Aggregated dispose function.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public void Dispose()
		{
			// Only the pattern table is released. Encoded fails once it has been cleared,
			// including after the finalizer has run.
			patterns = null;
		}

		/// <summary>
		/// Interleaves the specified barcode.
		/// </summary>
		/// <returns>Complete interleaved barcode.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string Interleave()
		{
			if (rawData.Length > 14 || rawData.Length < 13)
			{
				Reject(Resources2.StringTable.GetString(19342));
			}
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject(Resources2.StringTable.GetString(19458));
			}
			string encoded = Resources2.StringTable.GetString(19518);
			// Digits are taken in pairs, and i + 1 is read, so the length must be even.
			for (int i = 0; i < rawData.Length; i += 2)
			{
				// Within each pair, isBar is true for characters taken from the first digit and
				// false for the second. It is reset for every pair.
				bool isBar = true;
				string barPattern = patterns[int.Parse(rawData[i].ToString())];
				string spacePattern = patterns[int.Parse(rawData[i + 1].ToString())];
				string pairPattern = "";
				while (barPattern.Length > 0)
				{
					// The two patterns are zipped. For example, "abc" and "xyz" give "axbycz".
					pairPattern = string.Concat(pairPattern, barPattern[0].ToString(), spacePattern[0].ToString());
					barPattern = barPattern.Substring(1);
					spacePattern = spacePattern.Substring(1);
				}
				foreach (char c in pairPattern)
				{
					if (isBar)
					{
						if (c == 'N')
						{
							encoded += Resources2.StringTable.GetString(5210);
						}
						else
						{
							encoded += Resources2.StringTable.GetString(7452);
						}
					}
					else if (c == 'N')
					{
						encoded += Resources2.StringTable.GetString(6966);
					}
					else
					{
						encoded += Resources2.StringTable.GetString(5216);
					}
					isBar = !isBar;
				}
			}
			encoded += Resources2.StringTable.GetString(19530);
			return encoded;
		}

		/// <summary>
		/// Appends the check digit when 13 digits are given.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendCheckDigit()
		{
			// Inputs of any other length are left unchanged.
			if (rawData.Length == 13)
			{
				int sum = 0;
				for (int i = 0; i <= rawData.Length - 1; i++)
				{
					int digit = int.Parse(rawData.Substring(i, 1));
					// Even positions are weighted 3 and odd positions 1. For example,
					// 1234567890123 sums to 87 + 22 = 109, giving check digit 10 - 9 = 1 and the
					// result 12345678901231.
					sum += digit * ((i == 0 || i % 2 == 0) ? 3 : 1);
				}
				int checkDigit = sum % 10;
				checkDigit = 10 - checkDigit;
				// A remainder of 0 would give 10, so it maps to 0.
				if (checkDigit == 10)
				{
					checkDigit = 0;
				}
				rawData += checkDigit.ToString();
			}
		}

		/// <summary>
		/// Gets the encoded.
		/// </summary>
		/// <returns>The encoded.</returns>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string Encoded()
		{
			return Interleave();
		}
	}
}
