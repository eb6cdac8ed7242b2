using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;

namespace ImageStamping
{
    /// <summary>
    /// Renders one stored image from the scanned command arguments "name,xscale,yscale" onto the
    /// Graphics passed in, growing the frame size first so the preview can hold it.
    /// </summary>
    [LicenseProvider(typeof(AsnLicensing.ComponentLicenseProvider))]
    internal class ImageStamper : BaseLibrary.ProcessorBase
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object c)
        {

            try
            {
                string val = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.GetString(26158));
                string image = string.Empty;
                int myws = 1; int myhs = 1;

                string[] fargs = val.Split(',');
                if (fargs.Length > 0)
                {
                    // get the image name
                    image = fargs[0];
                    // Only the text after the first caret and before a tilde past the first
                    // character is kept as the image name; an empty name ends the command without
                    // drawing.
                    if (image.IndexOf("^") >= 0)
                    {
                        image = image.Substring(image.IndexOf("^") + 1);
                    }
                    if (image.IndexOf("~") > 0)
                    {
                        image = image.Substring(0, image.IndexOf("~"));
                    }
                    if (image.Trim().Length <= 0)
                        return;
                }
                if (fargs.Length > 1)
                {
                    // A scale that fails to parse keeps its default of 1.
                    try
                    { myws = int.Parse(fargs[1]); }
                    catch { }
                }
                if (fargs.Length > 2)
                {
                    try
                    { myhs = int.Parse(fargs[2]); }
                    catch { }
                }
                // check if there is an image folder defined?
                if (TextScanning.ScanContext.GetTag().Length > 0 && Directory.Exists(TextScanning.ScanContext.GetTag()))
                {
                    bool blnFileFound = false;
                    // get all the images that match the file name
                    string[] waypoints = Directory.GetFiles(TextScanning.ScanContext.GetTag(), String.Format(Resources2.StringTable.GetString(30204), image),
                                                           System.IO.SearchOption.TopDirectoryOnly);
                    // start the process to draw the full size.
                    foreach (string wp in waypoints)
                    {
                        // Any failure to load or draw one match is swallowed so the next matching
                        // file is tried; the loop stops at the first file drawn.
                        if (File.Exists(wp))
                        {
                            try
                            {
                                // try to open the file
                                Image img = wp.ToLower().EndsWith(".zpl") ? WELVOBEX.ZPL.Commands.TextImageConverter.ToImage(File.ReadAllText(wp).Substring(3)) : Image.FromFile(wp);
                                try
                                {
                                    float imgWidth = 0;
                                    imgWidth = img.Width;
                                    // Spacing converts image pixels to preview units, e.g. a 100
                                    // pixel wide image with spacing 2 takes 200 units before the x
                                    // scale is applied.
                                    imgWidth = imgWidth * TextScanning.ScanContext.GetSpacing();
                                    float imgHeight = 0;
                                    imgHeight = img.Height;
                                    imgHeight = imgHeight * TextScanning.ScanContext.GetSpacing();

                                    // make sure the panel is large enough
                                    if ((PointerTracking.LocationTracker.Location.X + imgWidth * myws) > TextScanning.ScanContext.GetFrameSize().Width)
                                    {
                                        // The new width also adds the origin X offset, so the
                                        // frame keeps that margin on the right; Ceiling means a
                                        // width of 120.3 becomes 121, never cutting off a partial
                                        // pixel.
                                        TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + imgWidth * myws + PointerTracking.LocationTracker.GetOriginLocation().X),
                                                             TextScanning.ScanContext.GetFrameSize().Height));
                                    }
                                    if ((PointerTracking.LocationTracker.Location.Y + imgHeight * myhs) > TextScanning.ScanContext.GetFrameSize().Height)
                                    {
                                        TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width,
                                                             (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + imgHeight * myhs + PointerTracking.LocationTracker.GetOriginLocation().Y)));
                                    }
                                    // The frame size is still grown when no Graphics is passed, so
                                    // a measuring pass with null sizes the panel without drawing
                                    // anything.
                                    if (c == null) return;
                                    ImageAttributes imageAttr = new ImageAttributes();
                                    try
                                    {
                                        // Make white portions of bitmap transparent.
                                        imageAttr.SetColorKey(Color.White, Color.White);

                                        // need this to overcome the issue of the reference point
                                        // the height adjustment is required as the reference point
                                        // is the bottom left corner.
                                        if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty)
                                        {
                                            // The reference point is the bottom left corner, so
                                            // the position is lifted by the scaled height before
                                            // drawing and restored in the finally below, so a
                                            // failed draw cannot leave later fields drifted.
                                            PointerTracking.LocationTracker.MoveBy(0, -(imgHeight * myhs));
                                        }
                                        Point myPoint = new Point((int)Math.Round(PointerTracking.LocationTracker.Location.X, 0, MidpointRounding.AwayFromZero),
                                                                  (int)Math.Round(PointerTracking.LocationTracker.Location.Y, 0, MidpointRounding.AwayFromZero));
                                        // Only the destination size carries the scale factors; the
                                        // source rectangle is always the full image, so DrawImage
                                        // stretches it, e.g. 200 units times an x scale of 3 gives
                                        // 600.
                                        Size mySize = new Size((int)Math.Round(imgWidth * myws, 0, MidpointRounding.AwayFromZero),
                                                                   (int)Math.Round(imgHeight * myhs, 0, MidpointRounding.AwayFromZero));
                                        ((Graphics)c).DrawImage(img,
                                                         new Rectangle(myPoint, mySize),
                                                            0, 0, img.Width, img.Height,
                                                            GraphicsUnit.Pixel, imageAttr);

                                    }
                                    finally
                                    {
                                        if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty)
                                        {
                                            PointerTracking.LocationTracker.MoveBy(0, imgHeight * myhs);
                                        }
                                        if (imageAttr != null)
                                            ((IDisposable)imageAttr).Dispose();
                                    }
                                }
                                finally
                                {
                                    if (img != null)
                                        ((IDisposable)img).Dispose();
                                }
                                blnFileFound = true;
                            }
                            catch { }
                        }
                        if (blnFileFound) break;
                    }
                    // cannot generate image because we do not have it - throw an error
                    if (!blnFileFound
                       && !TextScanning.ScanContext.GetEnabled())
                    {
                        throw new FileNotFoundException(Path.Combine(TextScanning.ScanContext.GetTag(), image));
                    }


                }
                else if (!TextScanning.ScanContext.GetEnabled())
                {
                    if (TextScanning.ScanContext.GetTag().Length <= 0)
                    {
                        throw new DirectoryNotFoundException(Resources2.StringTable.GetString(30230));
                    }
                    else
                    {
                        throw new DirectoryNotFoundException(TextScanning.ScanContext.GetTag());
                    }
                }

            }
            catch (Exception ex) { throw ex; }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageStamper()
        {
            LicenseManager.Validate(typeof(ImageStamper));
        }
    }
}
