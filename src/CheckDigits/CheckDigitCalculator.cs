/*
 * Checks that the input is numeric and reshapes it according to its length and a string-table
 * prefix. It then passes the result to the like-named calculator in the global namespace and
 * returns that calculator's ComputeCode output.
 */
using System;
using System.Runtime.CompilerServices;
namespace CheckDigits
{
	internal class CheckDigitCalculator : DataParserBase, ICodeSource, IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal CheckDigitCalculator(string data)
		{
			rawData = data;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		~CheckDigitCalculator()
		{
			Dispose();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string Calculate()
		{
			if (!BarcodeWriter.IsNumeric(rawData))
			{
				Reject(Resources2.StringTable.GetString(16490));
			}
			string format = Resources2.StringTable.GetString(16562);
			// A 10-character input loses its tenth character (index 9), so 9- and 10-character
			// inputs both reach the prefixing step with 9 characters.
			if (rawData.Length == 10 || rawData.Length == 9)
			{
				if (rawData.Length == 10)
				{
					rawData = rawData.Remove(9, 1);
				}
				rawData = Resources2.StringTable.GetString(16580) + rawData;
				format = Resources2.StringTable.GetString(16590);
			}
			else if (rawData.Length == 12 && rawData.StartsWith(Resources2.StringTable.GetString(16580)))
			{
				format = Resources2.StringTable.GetString(16602);
			}
			else if (rawData.Length == 13 && rawData.StartsWith(Resources2.StringTable.GetString(16580)))
			{
				format = Resources2.StringTable.GetString(16648);
				// A 13-character prefixed input drops its thirteenth character, leaving 12
				// characters like the 12-character branch.
				rawData = rawData.Remove(12, 1);
			}
			// format still equals its first lookup only when no length branch matched.
			if (format == Resources2.StringTable.GetString(16562))
			{
				Reject(Resources2.StringTable.GetString(16690));
			}
			global::CheckDigitCalculator calculator = new global::CheckDigitCalculator(rawData);
			return calculator.ComputeCode();
		}
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		public string ComputeCode()
		{
			return Calculate();
		}
	}
}
