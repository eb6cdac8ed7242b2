/*
 * Keeps a static flag that Processing sets by comparing scanned text against a string-table entry,
 * and the accessors read or overwrite it directly.
 */
using System.Runtime.CompilerServices;
namespace Matching
{
	internal class FeatureFlags : BaseLibrary.ProcessorBase
	{
		private static bool matched;
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		internal static bool Matched()
		{
			return matched;
		}
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		internal static void Matched(bool value)
		{
			matched = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Processing(object state)
		{
			matched = TextScanning.ScanContext.ReadUntil("") == Resources2.StringTable.GetString(9192);
		}
	}
}
