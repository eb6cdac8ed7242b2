/*
 * Holds the shared, static state of a scan over one code string, along with drawing settings that
 * persist between calls. The string is assigned through ZplCode, which resets a character cursor
 * to the start. ReadUntil and PeekChars then read from that cursor, and only ReadUntil moves it
 * forward. Because every member is static, each reader in the program shares the same cursor and
 * settings. The clip region grows as a union of every shape added since it was last set to null.
 * The inverting color attributes are built on first request and reused afterwards.
 */
namespace TextScanning
{
    using Resources2;
    using System;
    using System.Drawing;
    using System.Data;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;

    internal class ScanContext
    {
        /// <summary>
        /// Default stop text for ReadUntil, loaded from the string table. SignalTuner.Processing
        /// passes it when no text is supplied, so the parameters end where this text begins.
        /// </summary>
        internal static string Separator;
        private static string imageFolder;
        private static bool enabled;
        private static string zplCode;
        /// <summary>
        /// Index of the next character to read in zplCode. It runs from 0 up to the string's
        /// length.
        /// </summary>
        private static int position;
        private static float spacing;
        private static float tolerance;
        private static bool locked;
        private static System.Drawing.Imaging.ImageAttributes colorAttributes;
        private static System.Drawing.Region clipRegion;
        private static float gain;
        private static bool paused;
        private static bool visible;
        private static Size frameSize;
        private static Point origin;

        static ScanContext()
        {
            Separator = StringTable.GetString(0x24b0);
            imageFolder = string.Empty;
            enabled = true;
            zplCode = string.Empty;
            position = 0;
            spacing = 2f;
            tolerance = 2f;
            locked = false;
            colorAttributes = null;
            clipRegion = null;
            gain = 0f;
            paused = false;
            visible = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static CultureInfo GetCulture()
        {
            // The culture is fetched on every call. Number conversions in SignalTuner.Processing
            // use it instead of the current thread's culture.
            return CultureInfo.GetCultureInfo(StringTable.GetString(0x43f8));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Size GetFrameSize()
        {
            return frameSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFrameSize(System.Drawing.Size value)
        {
            frameSize = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetOrigin()
        {
            return origin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOrigin(Point value)
        {
            origin = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetImageFolder()
        {
            return imageFolder;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetImageFolder(string value)
        {
            imageFolder = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetEnabled()
        {
            return enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEnabled(bool value)
        {
            enabled = value;
        }

        internal static string ZplCode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return zplCode;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // Replacing the code also resets the cursor to zero. Assign the code before
                // calling ReadUntil or PeekChars, or they read from a stale position.
                zplCode = value;
                position = 0;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetPosition()
        {
            return position;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPosition(int value)
        {
            position = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetSpacing()
        {
            return spacing;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSpacing(float value)
        {
            spacing = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetTolerance()
        {
            return tolerance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTolerance(float value)
        {
            tolerance = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetLocked()
        {
            return locked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocked(bool value)
        {
            locked = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Imaging.ImageAttributes GetColorAttributes()
        {
            if (colorAttributes == null)
            {
                // The object is created once and shared, so later changes to it affect every
                // caller.
                colorAttributes = new System.Drawing.Imaging.ImageAttributes();
                // The first three rows negate red, green and blue, and the last row adds 1 to each
                // of them, so every color channel c becomes 1 - c while alpha stays unchanged. For
                // example, red 0.2 becomes 0.8.
                float[][] inversion = new float[][] { new float[] { -1f, 0f, 0f, 0f, 0f }, new float[] { 0f, -1f, 0f, 0f, 0f }, new float[] { 0f, 0f, -1f, 0f, 0f }, new float[] { 0f, 0f, 0f, 1f, 0f }, new float[] { 1f, 1f, 1f, 0f, 1f } };
                ColorMatrix colorMatrix = new ColorMatrix(inversion);
                colorAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            return colorAttributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRegion(Region region)
        {
            if (clipRegion == null)
            {
                // A new Region is built from the argument's region data. Later unions therefore
                // change this region and not the one the caller passed in.
                clipRegion = new Region(region.GetRegionData());
            }
            else
            {
                clipRegion.Union(region);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRectangleF(RectangleF rectangle)
        {
            if (clipRegion == null)
            {
                // The first rectangle starts the region, and each later shape is added by union.
                // This holds until SetClipRegion replaces the region or clears it to null.
                clipRegion = new Region(rectangle);
            }
            else
            {
                clipRegion.Union(rectangle);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRectangle(Rectangle rectangle)
        {
            if (clipRegion == null)
            {
                clipRegion = new Region(rectangle);
            }
            else
            {
                clipRegion.Union(rectangle);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddPath(GraphicsPath path)
        {
            if (clipRegion == null)
            {
                clipRegion = new Region(path);
            }
            else
            {
                clipRegion.Union(path);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Region GetClipRegion()
        {
            return clipRegion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipRegion(Region value)
        {
            clipRegion = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ReadUntil(string stopText = "")
        {
            if (stopText.Length <= 0)
            {
                // With no stop text, one character is returned and the cursor moves forward by
                // one. If the cursor is already at the end of the string, Substring throws.
                return zplCode.Substring(position++, 1);
            }
            string result = string.Empty;
            // IndexOf returns -1 when the stop text is missing, which makes the length negative.
            // The result is then empty and the cursor stays where it is. The same happens when the
            // stop text starts exactly at the cursor.
            int length = zplCode.IndexOf(stopText, position) - position;
            if (length > 0)
            {
                // For example, with the code "12,3^FS", the cursor at 0 and the stop text "^FS",
                // the index is 4 and the length is 4. The call returns "12,3" and leaves the
                // cursor at 4, on the stop text, which it does not consume.
                result = zplCode.Substring(position, length);
                position += length;
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PeekChars(int count = 1)
        {
            // The cursor does not move. Near the end, only the remaining characters are returned:
            // for a string of length 5 with the cursor at 3 and a count of 4, the result is the
            // last two characters. At the end itself, the result is empty.
            if ((GetPosition() + count) > ZplCode.Length)
            {
                return ZplCode.Substring(GetPosition());
            }
            return ZplCode.Substring(GetPosition(), count);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetGain()
        {
            return gain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGain(float value)
        {
            gain = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPaused()
        {
            return paused;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPaused(bool value)
        {
            paused = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetVisible()
        {
            return visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVisible(bool value)
        {
            visible = value;
        }
    }
}
