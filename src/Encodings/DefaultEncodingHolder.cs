/*
 * Holds a process-wide, replaceable default text encoding that starts at code page 858. The setter
 * swaps it for all later callers, and Processing does nothing.
 */
using System.Text;
using System.Runtime.CompilerServices;
namespace Encodings
{
	internal class DefaultEncodingHolder : BaseLibrary.ProcessorBase
	{
		private static Encoding defaultEncoding = Encoding.GetEncoding(858);
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		internal static Encoding DefaultEncoding()
		{
			return defaultEncoding;
		}
		[MethodImpl(MethodImplOptions.NoInlining), SpecialName]
		internal static void DefaultEncoding(Encoding value)
		{
			defaultEncoding = value;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Processing(object state)
		{
		}
	}
}
