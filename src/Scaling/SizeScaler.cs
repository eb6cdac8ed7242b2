/*
 * Parses a comma-separated font specification of name, height and width from ScanContext and
 * derives the cell size to draw with. Results live in static fields, so every instance shares them
 * and they carry over between calls: a missing height or width falls back to the previous call's
 * default size. Fonts whose names do not start with a digit get their FontCache cell size scaled
 * toward the requested size; other names take the requested size directly.
 */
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
        static string fontName = "";
        static SizeF cellSize = Size.Empty;
        static SizeF defaultSize = Size.Empty;
        static bool hasFullSpec = true;
        static SizeF scaleFactor = Size.Empty;

        internal static string GetFontName()
        {
            return fontName;
        }

        internal static void SetFontName(string value)
        {
            fontName = value;
        }

        internal static SizeF GetCellSize()
        {
            return cellSize;
        }

        internal static void SetCellSize(SizeF value)
        {
            cellSize = value;
        }

        internal static SizeF GetDefaultSize()
        {
            return defaultSize;
        }

        internal static void SetDefaultSize(SizeF value)
        {
            defaultSize = value;
        }

        internal static SizeF GetScaleFactor()
        {
            return scaleFactor;
        }

        internal static void SetScaleFactor(SizeF value)
        {
            scaleFactor = value;
        }

        internal static bool GetHasFullSpec()
        {
            return hasFullSpec;
        }

        internal static void SetHasFullSpec(bool value)
        {
            hasFullSpec = value;
        }

        public void Processing(object state)
        {
            string parameters = ("");
            parameters = ScanContext.ReadUntil(ScanContext.Separator);
            fontName = parameters.Split(',')[0];
            // Numeric names are normalised through an integer round trip, so "07" becomes "7"; a
            // parse failure keeps the text as read.
            try
            {
                fontName = Convert.ToInt32(fontName, ScanContext.GetCulture()).ToString();

            }
            catch { }
            if (fontName == "m")
            {
                if (parameters.Split(',')[0].Length > 1)
                    fontName = fontName + parameters.Split(',')[0].Substring(1, 1);
            }
            // True only when a third (width) field is present, even if it is empty.
            hasFullSpec = (parameters.Split(',').Length > 2);
            cellSize = FontCache.GetCellSize(fontName);
            // With a name alone, the default size and scale factor keep their earlier values and
            // only cellSize is reset from the cache.
            if (parameters.Split(',').Length > 1)
            {
                float height = 0;
                float width = 0;
                if (parameters.Split(',').Length > 1 && parameters.Split(',')[1].Length > 0)
                    height = Convert.ToSingle(parameters.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                else
                {
                    // The 9 here and the 5 for width apply only when neither this field nor an
                    // earlier default gave a positive value.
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
                // Names starting with a digit, and empty names, skip scaling and use the requested
                // size as the cell.
                if (fontName.Length > 0 && !char.IsDigit(fontName[0]))
                {
                    // A width of 5 scales both axes by the height ratio, which keeps the cell's
                    // aspect. For example, height 18 over a cache cell height of 9 gives a factor
                    // of 2 on both axes. Each factor is capped at 10.
                    if (defaultSize.Width == 5)
                    {
                        float factor = Math.Min(10, Convert.ToSingle(defaultSize.Height, ScanContext.GetCulture()) / SizeScaler.GetCellSize().Height);
                        scaleFactor = new SizeF(factor, factor);
                    }
                    else
                        scaleFactor = new SizeF(Math.Min(10, Convert.ToSingle(defaultSize.Width, ScanContext.GetCulture()) / SizeScaler.GetCellSize().Width), Math.Min(10, Convert.ToSingle(defaultSize.Height, ScanContext.GetCulture()) / SizeScaler.GetCellSize().Height));
                }
                else
                    cellSize = defaultSize;
                // For names starting with a digit, the factor is still 1 by 1, so this leaves the
                // requested size unchanged.
                cellSize.Width *= scaleFactor.Width;
                cellSize.Height *= scaleFactor.Height;
            }
        }

        public SizeScaler()
        {
            // Construction fails with LicenseException unless the license provider grants a
            // license.
            LicenseManager.Validate(typeof(SizeScaler));
        }
    }
}
