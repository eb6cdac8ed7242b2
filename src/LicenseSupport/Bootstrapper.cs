using System.Runtime.CompilerServices;

namespace LicenseSupport
{
    /// <summary>
    /// Start-up hook called from static and instance constructors after their licence check.
    /// Nothing reads a result, so every name reaches one empty member; the check itself stays in
    /// LicenseManager.Validate.
    /// </summary>
    internal static class Bootstrapper
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Initialize()
        {
        }

        internal static void Run()
        {
            Initialize();
        }

        internal static void Ensure()
        {
            Initialize();
        }

        internal static void EnsureInitialized()
        {
            Initialize();
        }

        internal static void EnsureLoaded()
        {
            Initialize();
        }
    }
}
