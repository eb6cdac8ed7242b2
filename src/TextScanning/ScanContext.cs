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

    /// <summary>
    /// Shared state for stepping through label code: the text and read position, number culture,
    /// clip region accumulated from shapes, invert colour attributes, and various flags and sizes.
    /// </summary>
    internal class ScanContext
    {
        internal static string Separator;
        private static string tag;
        private static bool enabled;
        private static string zplCode;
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
            tag = string.Empty;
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
            // All number parsing goes through this culture, so label text is read the same way
            // whatever the machine's regional settings.
            return CultureInfo.GetCultureInfo(StringTable.GetString(0x43f8));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Size GetFrameSize()
        {
            return frameSize;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetFrameSize(System.Drawing.Size c)
        {
            frameSize = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Point GetOrigin()
        {
            return origin;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetOrigin(Point c)
        {
            origin = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetTag()
        {
            return tag;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTag(string c)
        {
            tag = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetEnabled()
        {
            return enabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetEnabled(bool c)
        {
            enabled = c;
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
                // Setting new code always restarts reading at the beginning.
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
        internal static void SetPosition(int c)
        {
            position = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetSpacing()
        {
            return spacing;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetSpacing(float c)
        {
            spacing = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetTolerance()
        {
            return tolerance;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetTolerance(float c)
        {
            tolerance = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetLocked()
        {
            return locked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLocked(bool c)
        {
            locked = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static System.Drawing.Imaging.ImageAttributes GetColorAttributes()
        {
            // Built once on first use and then reused for every later call.
            if (colorAttributes == null)
            {
                colorAttributes = new System.Drawing.Imaging.ImageAttributes();
                // Maps each colour channel c to 1 - c and keeps alpha. For example, red (1, 0, 0)
                // becomes cyan (0, 1, 1), and white becomes black.
                float[][] numArray = new float[][] { new float[] { -1f, 0f, 0f, 0f, 0f }, new float[] { 0f, -1f, 0f, 0f, 0f }, new float[] { 0f, 0f, -1f, 0f, 0f }, new float[] { 0f, 0f, 0f, 1f, 0f }, new float[] { 1f, 1f, 1f, 0f, 1f } };
                ColorMatrix colorMatrix = new ColorMatrix(numArray);
                colorAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
            }
            return colorAttributes;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRegion(Region c)
        {
            if (clipRegion == null)
            {
                // Built from the region data, so later unions change this copy and not the
                // caller's region.
                clipRegion = new Region(c.GetRegionData());
            }
            else
            {
                // Every region added after the first is joined to the clip area. The clip area
                // only grows until it is replaced or cleared through SetClipRegion.
                clipRegion.Union(c);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRectangleF(RectangleF c)
        {
            if (clipRegion == null)
            {
                clipRegion = new Region(c);
            }
            else
            {
                clipRegion.Union(c);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddRectangle(Rectangle c)
        {
            if (clipRegion == null)
            {
                clipRegion = new Region(c);
            }
            else
            {
                clipRegion.Union(c);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void AddPath(GraphicsPath c)
        {
            if (clipRegion == null)
            {
                clipRegion = new Region(c);
            }
            else
            {
                clipRegion.Union(c);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Region GetClipRegion()
        {
            return clipRegion;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetClipRegion(Region c)
        {
            clipRegion = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ReadUntil(string c = "")
        {
            // An empty separator reads exactly one character and advances by one. This throws at
            // the end of the code.
            if (c.Length <= 0)
            {
                return zplCode.Substring(position++, 1);
            }
            string str = string.Empty;
            // When the separator is missing, IndexOf gives -1 and the length is negative. The
            // result is then empty and the position does not move.
            int length = zplCode.IndexOf(c, position) - position;
            // When the separator is right at the read position, the result is empty and the
            // position stays on the separator. The separator itself is never consumed here.
            if (length > 0)
            {
                str = zplCode.Substring(position, length);
                position += length;
            }
            return str;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string PeekChars(int c = 1)
        {
            // Near the end, returns only the characters that remain rather than throwing. For
            // example, with 2 characters left, PeekChars(5) returns those 2.
            if ((GetPosition() + c) > ZplCode.Length)
            {
                return ZplCode.Substring(GetPosition());
            }
            return ZplCode.Substring(GetPosition(), c);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetGain()
        {
            return gain;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetGain(float c)
        {
            gain = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetPaused()
        {
            return paused;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetPaused(bool c)
        {
            paused = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool GetVisible()
        {
            return visible;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetVisible(bool c)
        {
            visible = c;
        }
    }
}
