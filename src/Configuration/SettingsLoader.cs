/*
 * Reads a font name and a file name from the shared ScanContext position and registers the file as
 * an alias of that font in FontCache. Each read starts where the previous one stopped, so the
 * order of the reads matters.
 */
using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Resources;
using AsnLicensing;
using System.ComponentModel;
using TextScanning;
using FontMetrics;
using Resources2;

namespace Configuration
{
    [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
    class SettingsLoader : BaseLibrary.ProcessorBase
    {
        public void Processing(object state)
        {
            try
            {
                string fontName = ScanContext.ReadUntil("");
                ScanContext.ReadUntil(StringTable.Get(8000));
                ScanContext.ReadUntil("");

                // An empty result makes the file name run to the general separator instead;
                // otherwise the position is moved past the four-character literal.
                string fileName = ScanContext.ReadUntil("COM4");
                if (fileName.Length <= 0)
                {
                    fileName = ScanContext.ReadUntil(ScanContext.Separator);
                }
                else
                {
                    ScanContext.SetPosition(ScanContext.GetPosition() + 4);
                }
                FontCache.AddAlias(fontName, fileName);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public SettingsLoader()
        {
            // Construction throws LicenseException unless a valid license is granted.
            LicenseManager.Validate(typeof(SettingsLoader));
        }
    }
}
