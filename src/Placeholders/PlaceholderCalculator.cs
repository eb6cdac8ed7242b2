/*
 * Declares an empty finalizer and an empty Dispose, so disposal releases nothing.
 */
using System;
using System.Runtime.CompilerServices;
namespace Placeholders
{
	internal partial class PlaceholderCalculator : DataParserBase, ICodeSource, IDisposable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		~PlaceholderCalculator()
		{
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Dispose()
		{
		}
	}
}
