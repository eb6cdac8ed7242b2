using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using BaseLibrary;
using TextScanning;

namespace WELVOBEX.ZPL
{
    /// <summary>
    /// Converts ZPL label code into images, one image per label (^XA ... ^XZ).
    /// </summary>
    public static class ZplConverter
    {
        private static readonly object conversionLock = new object();

        /// <summary>
        /// Settings read by the command processors.
        /// </summary>
        public static class Information
        {
            /// <summary>Nominal printer resolution in dots per inch (150, 200, 300 or 600).</summary>
            public static float ZplDPI { get; set; } = 200f;

            /// <summary>Lays out glyphs of the fixed-width font with fixed advances.</summary>
            public static bool UseFixedCharWidth { get; set; }

            /// <summary>Folder where ^XG looks up stored images (*.zpl with ~DG data, or image files).</summary>
            public static string ImageFolder
            {
                get { return ScanContext.GetImageFolder(); }
                set { ScanContext.SetImageFolder(value ?? string.Empty); }
            }
        }

        /// <summary>
        /// Converts every label of the ZPL code into an image. Throws a LicenseException when no
        /// licence is found.
        /// </summary>
        public static List<ResultConverted> Convert(string zpl)
        {
            lock (conversionLock)
            {
                Dictionary<string, ProcessorBase> commands = CreateCommands();
                CursorClamper.SetPaused(false);
                TaskProcessing.ProcessingGuard.SetLicensed(false);
                List<ResultConverted> results = new List<ResultConverted>();
                int start = 0;
                while (true)
                {
                    // Also the reset before the measuring pass: it gives the default prefix.
                    ResetPass(commands, Point.Empty);
                    string prefix = ScanContext.Separator;
                    int labelStart = prefix.Length > 0 ? zpl.IndexOf(prefix + "XA", start, StringComparison.Ordinal) : -1;
                    if (labelStart < 0)
                    {
                        return results;
                    }
                    int body = labelStart + prefix.Length + 2;
                    start = RunLabel(commands, zpl, body, null);
                    Size frame = ScanContext.GetFrameSize();
                    Point origin = ScanContext.GetOrigin();
                    Bitmap image = new Bitmap(Math.Max(1, frame.Width - origin.X), Math.Max(1, frame.Height - origin.Y));
                    using (Graphics graphics = Graphics.FromImage(image))
                    {
                        graphics.Clear(Color.White);
                        graphics.SmoothingMode = SmoothingMode.None;
                        ResetPass(commands, origin);
                        RunLabel(commands, zpl, body, graphics);
                    }
                    if (TaskProcessing.ProcessingGuard.IsProcessed())
                    {
                        image.RotateFlip(RotateFlipType.Rotate180FlipNone);
                    }
                    if (StateFlags.FlagToggler.GetMatched())
                    {
                        image.RotateFlip(RotateFlipType.RotateNoneFlipX);
                    }
                    ResultConverted result = new ResultConverted();
                    result.Image = image;
                    results.Add(result);
                }
            }
        }

        /// <summary>
        /// Shows the About box. Throws a LicenseException when no licence is found.
        /// </summary>
        public static void ShowAbout()
        {
            using (AboutDialog.AboutForm about = new AboutDialog.AboutForm())
            {
                about.ShowDialog();
            }
        }

        internal static Dictionary<string, ProcessorBase> CreateCommands()
        {
            return new Dictionary<string, ProcessorBase>
            {
                { "A", new PageLayout.PageLayoutComponent() },
                { "B", new LabelPrinting.BarcodeLabelControl() },
                { "CC", new StampReset.ImagePathResetter() },
                { "CF", new Scaling.SizeScaler() },
                { "CI", new Encodings.DefaultEncodingHolder() },
                { "CW", new Configuration.SettingsLoader() },
                { "FB", new Config.ConfigLoader() },
                { "FD", new TextPathRenderer.RotatedTextRenderer() },
                { "FH", new App.Jobs.Status.ViewState() },
                { "FO", new PointerTracking.LocationTracker() },
                { "FR", new RenderState() },
                { "FS", new Layout.StateResetter() },
                { "FT", new CursorPlacement.LabelSettingsHolder() },
                { "FW", new Rotation.RotationSource() },
                { "GB", new RoundedBorderRenderer() },
                { "GC", new Rendering.DotRenderer() },
                { "GD", new Overlay.CalloutRenderer() },
                { "GE", new Rendering.Dots.EllipseDotRenderer() },
                { "LH", new CursorClamper() },
                { "LR", new Matching.FeatureFlags() },
                { "PM", new StateFlags.FlagToggler() },
                { "PO", new TaskProcessing.ProcessingGuard() },
                { "PQ", new InputParsing.NumberReader() },
                { "XA", new App.Jobs.Reset.ResetJob() },
                { "XG", new ImageStamping.ImageStamper() },
            };
        }

        /// <summary>
        /// Puts the shared state back to the start of a label before each of its two passes.
        /// </summary>
        private static void ResetPass(Dictionary<string, ProcessorBase> commands, Point origin)
        {
            ProcessorBase reset;
            if (commands.TryGetValue("XA", out reset))
            {
                reset.Processing(null);
            }
            ScanContext.SetFrameSize(Size.Empty);
            ScanContext.SetOrigin(Point.Empty);
            PointerTracking.LocationTracker.Location = PointF.Empty;
            PointerTracking.LocationTracker.SetOriginLocation(origin);
        }

        /// <summary>
        /// Runs the commands of one label from just after its ^XA, on the graphics or (null) as a
        /// measuring pass, and returns the position after its ^XZ or the end of the code.
        /// </summary>
        internal static int RunLabel(Dictionary<string, ProcessorBase> commands, string zpl, int body, Graphics graphics)
        {
            string rest = zpl.Substring(body);
            while (true)
            {
                string prefix = ScanContext.Separator;
                int found = prefix.Length > 0 ? rest.IndexOf(prefix, StringComparison.Ordinal) : -1;
                if (found < 0)
                {
                    return zpl.Length;
                }
                rest = rest.Substring(found + prefix.Length);
                if (rest.StartsWith("XZ", StringComparison.Ordinal))
                {
                    return zpl.Length - rest.Length + 2;
                }
                int nameLength = rest.StartsWith("A", StringComparison.Ordinal) || rest.StartsWith("B", StringComparison.Ordinal) ? 1 : 2;
                string name = rest.Substring(0, Math.Min(nameLength, rest.Length));
                rest = rest.Substring(name.Length);
                ProcessorBase processor;
                if (!commands.TryGetValue(name, out processor))
                {
                    continue;
                }
                ScanContext.ZplCode = rest;
                try
                {
                    processor.Processing(graphics);
                }
                catch (Exceptions.NotSupportExcetion)
                {
                }
                rest = ScanContext.ZplCode.Substring(Math.Min(ScanContext.GetPosition(), ScanContext.ZplCode.Length));
            }
        }
    }
}
