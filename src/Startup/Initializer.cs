using System.Runtime.CompilerServices;

namespace Startup
{
    /// <summary>
    /// Start-up hook called from static and instance constructors. Nothing reads a result, and
    /// this library has nothing to prepare there, so every name reaches one empty member.
    /// </summary>
    internal static class Initializer
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        internal static void Run()
        {
            Initialize();
        }
    }
}
