/*
 * Keeps one process-wide rotation angle in a static field shared by every instance. Processing
 * reads a token from TextScanning.ScanContext.ReadUntil and compares it with four looked-up
 * strings, setting the angle to 0, 90, 180 or 270 on a match. A null token or any other text
 * leaves the angle as it was. The constructors validate the license and run startup code as the
 * other types do.
 */
using System.Management;

using System.Runtime.CompilerServices;

using System.Windows.Forms;
using System.ComponentModel;

using System.Security;
namespace Rotation
{
    [LicenseProvider(typeof(AsnLicensing.LicenseKeyProvider))]
    internal class RotationSource : BaseLibrary.ProcessorBase
    {
        /// <summary>
        /// This defaults to 0 until a matching token is read. Because the field is static, every
        /// instance sees the same value.
        /// </summary>
        private static int rotation;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static int GetRotation()
        {
            return rotation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static void SetRotation(int value)
        {
            rotation = value;
        }

        // methods
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object state)
        {
            string orientation;

            if ((orientation = TextScanning.ScanContext.ReadUntil("")) != null)
            {
                // The comparisons use ordinal string equality, so a difference in case or spacing
                // matches nothing and the angle is kept.
                if (orientation == Resources2.StringTable.Get(8764))
                {
                    SetRotation(0);
                }
                else if (orientation == Resources2.StringTable.Get(8918))
                {
                    SetRotation(90);
                }
                else if (orientation == Resources2.StringTable.Get(8576))
                {
                    SetRotation(180);
                }
                else if (orientation == Resources2.StringTable.Get(6934))
                {
                    SetRotation(270);
                }
            }
        }

        // constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        public RotationSource()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(RotationSource));
            LicenseSupport.Bootstrapper.Run();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static RotationSource()
        {
            Startup.Initializer.Initialize();
            LicenseSupport.Bootstrapper.Run();
        }
    }
}
