/*
 * Replaces the shared ScanContext.Separator with text read from the scan context, which changes
 * the terminator that ImageStamper's Processing builds when reading its parameters.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;

namespace StampReset
{
    [LicenseProvider(typeof(AsnLicensing.ComponentLicenseProvider))]
    internal class ImagePathResetter : BaseLibrary.ProcessorBase
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object state)
        {
            TextScanning.ScanContext.Separator = TextScanning.ScanContext.ReadUntil(String.Empty);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImagePathResetter()
        {
            LicenseManager.Validate(typeof(ImagePathResetter));
        }
    }
}
