using System.Collections;

namespace Licensing
{
    /// <summary>
    /// STAND-IN for the outside licence issuer that LicenseGuard uses. It issues and loads no
    /// licence: LoadLicenseFromFile always fails and CreateLicenseFile writes nothing.
    /// </summary>
    internal class LicenseGenerator
    {
        internal string MasterKey;
        internal string HardwareID;
        internal bool Hardware_Enabled;
        internal bool HardwareID_Board;
        internal bool HardwareID_CPU;
        internal bool HardwareID_HDD;
        internal bool HardwareID_MAC;
        internal Hashtable KeyValueTable = new Hashtable();

        internal void AddAdditonalLicenseInformation(string key, string value)
        {
        }

        internal bool LoadLicenseFromFile(string path)
        {
            return false;
        }

        internal void CreateLicenseFile(string path)
        {
        }
    }
}
