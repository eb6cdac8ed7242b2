/*
 * Keeps two process-wide flags. Enabled starts true and changes only through SetEnabled. Matched
 * starts false, and Processing sets it by comparing the text read from the scan context with one
 * string-table entry.
 */
using AsnLicensing;
using BaseLibrary;
using LicenseSupport;
using Resources2;
using Startup;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TextScanning;

namespace StateFlags
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal class FlagToggler : ProcessorBase
	{
		private static bool enabled;

		private static bool matched;

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal static bool GetEnabled()
		{
			return enabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal static void SetEnabled(bool value)
		{
			enabled = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal static bool GetMatched()
		{
			return matched;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		[SpecialName]
		internal static void SetMatched(bool value)
		{
			matched = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Processing(object state)
		{
			// Each call overwrites matched; string equality here is ordinal and case-sensitive, so
			// any other text gives false.
			matched = ScanContext.ReadUntil(string.Empty) == StringTable.GetString(9192);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public FlagToggler()
		{
			LicenseManager.Validate(typeof(FlagToggler));
			Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static FlagToggler()
		{
			Initializer.Run();
			Bootstrapper.Initialize();
			enabled = true;
			matched = false;
		}
	}
}
