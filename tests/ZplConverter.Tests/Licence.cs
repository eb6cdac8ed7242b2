using System.Reflection;

namespace ZplConverter.Tests
{
    /// <summary>
    /// Puts Licensing.LicenseGuard into the licensed state through its private flags, as a test's
    /// own call; nothing in the product can. Tests that run a job call this first.
    /// </summary>
    internal static class Licence
    {
        internal static void Grant()
        {
            // Starts the guard as the product does (it refuses here), so that its start cannot
            // clear the flag set below.
            System.ComponentModel.LicenseManager.IsValid(typeof(WELVOBEX.ZPL.ResultConverted));
            SetGuard(true);
        }

        internal static void Revoke()
        {
            SetGuard(false);
        }

        private static void SetGuard(bool licensed)
        {
            System.Type guard = typeof(WELVOBEX.ZPL.ZplConverter).Assembly.GetType("Licensing.LicenseGuard", true);
            guard.GetField("isLicenseFileValid", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, licensed);
        }
    }
}
