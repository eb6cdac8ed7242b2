using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using AsnLicensing;
using System.ComponentModel;
using TextScanning;
using FontMetrics;


namespace Scaling
{
    [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
    class SizeScaler : BaseLibrary.ProcessorBase
    {
        static string currentCode = "";
        static SizeF outputSize = Size.Empty;
        static SizeF defaultSize = Size.Empty;
        static bool hasFullSpec = true;
        static SizeF scaleFactor = Size.Empty;

        internal static string GetCurrentCode()
        {
            return currentCode;
        }

        internal static void SetCurrentCode(string c)
        {
            currentCode = c;
        }

        internal static SizeF GetOutputSize()
        {
            return outputSize;
        }

        internal static void SetOutputSize(SizeF c)
        {
            outputSize = c;
        }

        internal static SizeF GetDefaultSize()
        {
            return defaultSize;
        }

        internal static void SetDefaultSize(SizeF c)
        {
            defaultSize = c;
        }

        internal static SizeF GetScaleFactor()
        {
            return scaleFactor;
        }

        internal static void SetScaleFactor(SizeF c)
        {
            scaleFactor = c;
        }

        internal static bool GetHasFullSpec()
        {
            return hasFullSpec;
        }

        internal static void SetHasFullSpec(bool c)
        {
            hasFullSpec = c;
        }

        public void Processing(object c)
        {
            string parameters = ("");
            parameters = ScanContext.ReadUntil(ScanContext.Separator);
            currentCode = parameters.Split(',')[0];
            try
            {
                currentCode = Convert.ToInt32(currentCode, ScanContext.GetCulture()).ToString();

            }
            catch { }
            if (currentCode == "m")
            {
                if (parameters.Split(',')[0].Length > 1)
                    currentCode = currentCode + parameters.Split(',')[0].Substring(1, 1);
            }
            hasFullSpec = (parameters.Split(',').Length > 2);
            outputSize = FontCache.GetCellSize(currentCode);
            if (parameters.Split(',').Length > 1)
            {
                float height = 0;
                float width = 0;
                if (parameters.Split(',').Length > 1 && parameters.Split(',')[1].Length > 0)
                    height = Convert.ToSingle(parameters.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                else
                {
                    height = defaultSize.Height;
                    if (height <= 0) height = 9f;
                }
                if (parameters.Split(',').Length > 2 && parameters.Split(',')[2].Length > 0)
                    width = Convert.ToSingle(parameters.Split(',')[2], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                else
                {
                    width = defaultSize.Width;
                    if (width <= 0) width = 5f;
                }
                defaultSize = new SizeF(width, height);
                scaleFactor = new SizeF(1, 1);
                if (currentCode.Length > 0 && !char.IsDigit(currentCode[0]))
                {
                    if (defaultSize.Width == 5)
                    {
                        float factor = Math.Min(10, Convert.ToSingle(defaultSize.Height, ScanContext.GetCulture()) / SizeScaler.GetOutputSize().Height);
                        scaleFactor = new SizeF(factor, factor);
                    }
                    else
                        scaleFactor = new SizeF(Math.Min(10, Convert.ToSingle(defaultSize.Width, ScanContext.GetCulture()) / SizeScaler.GetOutputSize().Width), Math.Min(10, Convert.ToSingle(defaultSize.Height, ScanContext.GetCulture()) / SizeScaler.GetOutputSize().Height));
                }
                else
                    outputSize = defaultSize;
                outputSize.Width *= scaleFactor.Width;
                outputSize.Height *= scaleFactor.Height;
            }
        }

        public SizeScaler()
        {
            LicenseManager.Validate(typeof(SizeScaler));
        }
    }
}
