using System;
using System.ComponentModel;

namespace AsnLicensing
{
    /// <summary>
    /// The licence provider named by every [LicenseProvider] in the library. It starts
    /// Licensing.LicenseGuard once and then asks it on every Validate; without a licence the
    /// guard says no and Validate throws a LicenseException.
    /// </summary>
    public class AsnLicenseProvider : LicenseProvider
    {
        private static readonly object startLock = new object();
        private static bool started;

        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            lock (startLock)
            {
                if (!started)
                {
                    started = true;
                    try
                    {
                        Licensing.LicenseGuard.StartMonitoring();
                    }
                    catch (Exception)
                    {
                        // A guard that cannot watch this machine (no WMI under Mono) leaves it
                        // unlicensed: IsLicensed below still decides.
                    }
                }
            }
            if (Licensing.LicenseGuard.IsLicensed())
            {
                return new GuardLicense(type.FullName);
            }
            if (allowExceptions)
            {
                throw new LicenseException(type);
            }
            return null;
        }

        private sealed class GuardLicense : License
        {
            private readonly string key;

            internal GuardLicense(string key)
            {
                this.key = key;
            }

            public override string LicenseKey
            {
                get { return key; }
            }

            public override void Dispose()
            {
            }
        }
    }

    public class NDOWL3O8maiowATKIT8 : AsnLicenseProvider { }

    public class ComponentLicenseProvider : AsnLicenseProvider { }

    public class LicenseFileProvider : AsnLicenseProvider { }

    public class LicenseKeyProvider : AsnLicenseProvider { }

    public class TrialLicenseProvider : AsnLicenseProvider { }

    public class KeyLicenseProvider : AsnLicenseProvider { }
}
