/*
 * Draws a named image from the scan context's image folder at the tracked pointer position, scaled
 * by optional integer factors, and grows the frame size so the image fits. Processing reads
 * comma-separated parameters from ScanContext, cleans the image name, searches the folder and uses
 * the first matching file that loads. A null graphics object still enlarges the frame but draws
 * nothing. When LabelSettingsHolder has a location, the shared LocationTracker position is lifted
 * by the image height for drawing and restored afterwards. The exceptions for a missing folder or
 * image are thrown only when ScanContext.GetEnabled() is false.
 */
using System;
using System.IO;
using System.Drawing;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Drawing.Imaging;

namespace ImageStamping
{
    [LicenseProvider(typeof(AsnLicensing.ComponentLicenseProvider))]
    internal class ImageStamper : BaseLibrary.ProcessorBase
    {

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object graphicsObject)
        {

            try
            {
                // Parameters are read up to the current Separator joined with a string-table
                // entry, so changing Separator, as ImagePathResetter does, changes where this read
                // stops.
                string parameters = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator + Resources2.StringTable.GetString(26158));
                string imageName = string.Empty;
                int xScale = 1; int yScale = 1;

                // Field 0 is the image name, and fields 1 and 2 are the horizontal and vertical
                // scale factors; a missing field keeps the default scale of 1.
                string[] fields = parameters.Split(',');
                if (fields.Length > 0)
                {
                    // get the image name
                    imageName = fields[0];
                    if (imageName.IndexOf("^") >= 0)
                    {
                        // Everything up to and including the first caret is dropped, so "x^LOGO~2"
                        // becomes "LOGO~2".
                        imageName = imageName.Substring(imageName.IndexOf("^") + 1);
                    }
                    // A tilde truncates the name only when it is not the first character, so
                    // "LOGO~2" becomes "LOGO" while "~LOGO" is kept whole.
                    if (imageName.IndexOf("~") > 0)
                    {
                        imageName = imageName.Substring(0, imageName.IndexOf("~"));
                    }
                    // A blank name ends processing with no drawing, no frame change and no
                    // exception.
                    if (imageName.Trim().Length <= 0)
                        return;
                }
                if (fields.Length > 1)
                {
                    // A non-numeric value is ignored and the scale stays 1; zero or negative
                    // values are used as parsed.
                    try
                    { xScale = int.Parse(fields[1]); }
                    catch { }
                }
                if (fields.Length > 2)
                {
                    try
                    { yScale = int.Parse(fields[2]); }
                    catch { }
                }
                // check if there is an image folder defined?
                if (TextScanning.ScanContext.GetImageFolder().Length > 0 && Directory.Exists(TextScanning.ScanContext.GetImageFolder()))
                {
                    // Set only after an image has loaded and drawn without an exception; it both
                    // stops the search and decides whether to throw.
                    bool fileFound = false;
                    // get all the images that match the file name
                    string[] matches = Directory.GetFiles(TextScanning.ScanContext.GetImageFolder(), String.Format(Resources2.StringTable.GetString(30204), imageName),
                                                           System.IO.SearchOption.TopDirectoryOnly);
                    // start the process to draw the full size.
                    foreach (string match in matches)
                    {
                        if (File.Exists(match))
                        {
                            // Any exception while loading or drawing this match is swallowed
                            // below, so the loop moves on to the next match. Files ending in .zpl,
                            // in any case, are read as text with the first three characters
                            // skipped and then converted; other files load through Image.FromFile.
                            try
                            {
                                // try to open the file
                                Image image = match.ToLower().EndsWith(".zpl") ? WELVOBEX.ZPL.Commands.TextImageConverter.ToImage(File.ReadAllText(match).Substring(3)) : Image.FromFile(match);
                                try
                                {
                                    float imgWidth = 0;
                                    imgWidth = image.Width;
                                    // Pixel size is multiplied by the context spacing before the
                                    // scale factors: a width of 100 with spacing 2 and xScale 3
                                    // takes 600 units.
                                    imgWidth = imgWidth * TextScanning.ScanContext.GetSpacing();
                                    float imgHeight = 0;
                                    imgHeight = image.Height;
                                    imgHeight = imgHeight * TextScanning.ScanContext.GetSpacing();

                                    // make sure the panel is large enough
                                    if ((PointerTracking.LocationTracker.Location.X + imgWidth * xScale) > TextScanning.ScanContext.GetFrameSize().Width)
                                    {
                                        // The new width covers the image's right edge plus the
                                        // origin's X offset: X 50, a scaled width of 600 and
                                        // origin X 10 give ceil(660) = 660.
                                        TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + imgWidth * xScale + PointerTracking.LocationTracker.GetOriginLocation().X),
                                                             TextScanning.ScanContext.GetFrameSize().Height));
                                    }
                                    // Height grows the same way, independently of the width check.
                                    if ((PointerTracking.LocationTracker.Location.Y + imgHeight * yScale) > TextScanning.ScanContext.GetFrameSize().Height)
                                    {
                                        TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width,
                                                             (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + imgHeight * yScale + PointerTracking.LocationTracker.GetOriginLocation().Y)));
                                    }
                                    // With no graphics object the call only sizes the frame.
                                    // Returning here skips fileFound, so no missing-file exception
                                    // is raised, and the outer finally still disposes the image.
                                    if (graphicsObject == null) return;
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
                                            PointerTracking.LocationTracker.MoveBy(0, -(imgHeight * yScale));
                                        }
                                        // Position and size are rounded half away from zero, so
                                        // 12.5 becomes 13 and -12.5 becomes -13.
                                        Point myPoint = new Point((int)Math.Round(PointerTracking.LocationTracker.Location.X, 0, MidpointRounding.AwayFromZero),
                                                                  (int)Math.Round(PointerTracking.LocationTracker.Location.Y, 0, MidpointRounding.AwayFromZero));
                                        // The whole source image is stretched into this scaled
                                        // rectangle with the white color key applied.
                                        Size mySize = new Size((int)Math.Round(imgWidth * xScale, 0, MidpointRounding.AwayFromZero),
                                                                   (int)Math.Round(imgHeight * yScale, 0, MidpointRounding.AwayFromZero));
                                        ((Graphics)graphicsObject).DrawImage(image,
                                                         new Rectangle(myPoint, mySize),
                                                            0, 0, image.Width, image.Height,
                                                            GraphicsUnit.Pixel, imageAttr);

                                    }
                                    finally
                                    {
                                        // The same condition that lifted the position before
                                        // drawing decides whether it is shifted back down by the
                                        // scaled height.
                                        if (CursorPlacement.LabelSettingsHolder.Location != PointF.Empty)
                                        {
                                            PointerTracking.LocationTracker.MoveBy(0, imgHeight * yScale);
                                        }
                                        if (imageAttr != null)
                                            imageAttr.Dispose();
                                    }
                                }
                                finally
                                {
                                    if (image != null)
                                        image.Dispose();
                                }
                                fileFound = true;
                            }
                            catch { }
                        }
                        // The search stops at the first file that loaded and drew successfully;
                        // any later matches are ignored.
                        if (fileFound) break;
                    }
                    // cannot generate image because we do not have it - throw an error
                    if (!fileFound
                       && !TextScanning.ScanContext.GetEnabled())
                    {
                        // The message is the folder combined with the cleaned name, not the search
                        // pattern.
                        throw new FileNotFoundException(Path.Combine(TextScanning.ScanContext.GetImageFolder(), imageName));
                    }


                }
                else if (!TextScanning.ScanContext.GetEnabled())
                {
                    // With no folder configured, a string-table message is reported; otherwise the
                    // configured path that does not exist is reported.
                    if (TextScanning.ScanContext.GetImageFolder().Length <= 0)
                    {
                        throw new DirectoryNotFoundException(Resources2.StringTable.GetString(30230));
                    }
                    else
                    {
                        throw new DirectoryNotFoundException(TextScanning.ScanContext.GetImageFolder());
                    }
                }

            }
            catch (Exception ex) { throw ex; }

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageStamper()
        {
            // LicenseManager.Validate throws a LicenseException when the provider declared on the
            // class grants no license, so construction fails.
            LicenseManager.Validate(typeof(ImageStamper));
        }
    }
}
