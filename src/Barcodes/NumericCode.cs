/*
 * Checks a numeric string at construction, reporting a non-numeric, too long or out-of-range value
 * through Reject. Three table strings are loaded into fields before any check runs.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Barcodes
{
	[LicenseProvider(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
	internal partial class NumericCode : DataParserBase, ICodeSource, IDisposable
	{
		/// <summary>
		/// These three are assigned before validation, so they are filled even when the value is
		/// later rejected.
		/// </summary>
		private string firstPattern;

		private string secondPattern;

		private string thirdPattern;

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal NumericCode(string value)
		{
			LicenseManager.Validate(typeof(NumericCode));
			LicenseSupport.Bootstrapper.Initialize();
			firstPattern = Resources2.StringTable.Get(5210);
			secondPattern = Resources2.StringTable.Get(5216);
			thirdPattern = Resources2.StringTable.Get(5224);
			if (!IsNumeric(value))
			{
				Reject(Resources2.StringTable.Get(5234));
			}
			// The conversion runs before the length test, so a numeric string beyond int range
			// throws OverflowException here instead of reaching Reject.
			int number = Convert.ToInt32(value);
			// At most six characters pass, leading zeros counted, so "0000005" fails this check
			// though its value is 5. The value must then lie from 3 to 131070.
			if (value.Length > 6)
			{
				Reject(Resources2.StringTable.Get(5354));
			}
			else if (number < 3 || number > 131070)
			{
				Reject(Resources2.StringTable.Get(5462));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		~NumericCode()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}

		/// <summary>
		/// Runs the shared startup initializer before the type is first used.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		static NumericCode()
		{
			Startup.Initializer.Initialize();
		}
	}
}
