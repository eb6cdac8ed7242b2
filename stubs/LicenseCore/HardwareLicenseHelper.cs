using System.Collections;

namespace LicenseCore
{
    /// <summary>
    /// STAND-IN for the outside licensing runtime that LicenseGuard asks about a licence file.
    /// That runtime cannot be had here: this one loads no licence, so LicenseGuard always finds
    /// the machine unlicensed.
    /// </summary>
    internal static class HardwareLicenseHelper
    {
        /// <summary>The hardware id recorded in a loaded licence: none is ever loaded.</summary>
        internal static string License_HardwareID = null;

        /// <summary>Whether a licence was loaded: never.</summary>
        internal static bool xV1QWJq3Pv4()
        {
            return false;
        }

        /// <summary>The key/value pairs of the loaded licence: empty.</summary>
        internal static Hashtable GSjQdH2TiVL()
        {
            return new Hashtable();
        }

        /// <summary>This machine's hardware id: none is computed.</summary>
        internal static string P8SQWzbIbDs()
        {
            return string.Empty;
        }

        internal static string kEtQW83vbnj(bool board, bool cpu, bool hdd, bool mac)
        {
            return string.Empty;
        }

        /// <summary>Loads a licence file: nothing is loaded.</summary>
        internal static void WKlQWS7waaL(string path)
        {
        }
    }
}
