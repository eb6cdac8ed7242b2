/*
 * Parses a layout instruction from the shared scan context into a font name, rotation, requested
 * size and cell size, and keeps the results in static fields that the internal accessor pairs
 * expose to other code. Processing and ApplyLayout read the input in the same order: font name, an
 * optional orientation token, then an optional comma-separated size list, falling back to other
 * rotation and size sources when parts are absent. Processing grows the font's cell in whole steps
 * toward the requested size and leaves scale at 1,1. ApplyLayout computes a capped ratio,
 * multiplies it by a per-font factor from GetScaleFactor and applies the result to the cell.
 * Because the state is static, each call overwrites what the previous call left, for every
 * instance.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Management;
using Resources2;
using System.Web;
using System.Text;
using AsnLicensing;
using TextScanning;

namespace PageLayout
{
    /// <summary>
    /// Construction is gated by the license provider named here: the constructor calls
    /// LicenseManager.Validate, which throws LicenseException when a license cannot be granted.
    /// </summary>
    [LicenseProviderAttribute(typeof(AsnLicenseProvider))]
    class PageLayoutComponent : BaseLibrary.ProcessorBase
    {
        /// <summary>
        /// Cell dimensions of the current font. Processing and ApplyLayout change this field
        /// directly rather than through SetCellSize, and those changes are seen through CellSize()
        /// as well.
        /// </summary>
        static SizeF cellSize;
        /// <summary>
        /// True after a parse only when the second size field was present and non-empty.
        /// </summary>
        static bool hasWidth;
        static string fontName;
        /// <summary>
        /// Degrees. When set from the orientation token it is 0, 90, 180 or 270, and an unmatched
        /// token leaves the previous value in place.
        /// </summary>
        static int rotation;
        /// <summary>
        /// Empty when no size list was given and the default size source also returns empty.
        /// </summary>
        static SizeF requestedSize;
        /// <summary>
        /// Multiplier that ApplyLayout applies to the cell; Processing resets it to 1,1 and never
        /// changes it afterwards.
        /// </summary>
        static SizeF scale;
        /// <summary>
        /// Validation runs on every instance creation, before any parsing method can be reached.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PageLayoutComponent(){
            System.ComponentModel.LicenseManager.Validate(typeof(PageLayoutComponent));LicenseSupport.Bootstrapper.Initialize();        }
        static PageLayoutComponent(){
            // Starts with an empty cell size and a width flagged as present. Both entry
            // points reset the flag to false before parsing dimensions.
            Startup.Initializer.Initialize();LicenseSupport.Bootstrapper.Initialize();cellSize = Size.Empty;hasWidth = true;        }
        /// <summary>
        /// Accessor pairs let other code in the assembly read and replace the shared layout state
        /// between calls.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static string FontName(){return fontName;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetFontName(string value){fontName = value;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF CellSize(){return cellSize;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetCellSize(SizeF value){cellSize = value;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static int Rotation(){return rotation;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetRotation(int value){rotation = value;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF RequestedSize(){return requestedSize;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetRequestedSize(SizeF value){requestedSize = value;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF Scale(){return scale;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetScale(SizeF value){scale = value;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static bool HasWidth(){return hasWidth;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetHasWidth(bool value){hasWidth = value;}
        /// <summary>
        /// Returns a per-font multiplier pair, and useDefault selects the table used when no size
        /// was requested. A name that matches no entry returns (0,0), which equals Point.Empty, so
        /// callers skip scaling. An entry that sets both values to 0 behaves the same way. Y is
        /// mostly derived from X, e.g. 2.41 - 0.65 gives 1.76.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private PointF GetScaleFactor(bool useDefault)
        {
            PointF factor = Point.Empty;
            string name = FontName();

            if (useDefault)
            {
                if (name == StringTable.GetString(6934))
                    {factor.X = 1.21f;factor.Y = factor.X - 00f;}
                else if (name == StringTable.GetString(6940))
                    {factor.X = 1.21f;factor.Y = factor.X - 00f;}
                else if (name == StringTable.GetString(8382))
                    {factor.X = 02.41f;factor.Y = 10.41f;}
                else if (name == StringTable.GetString(8422))
                    {factor.X = 1.1f;factor.Y = factor.X - 0.0f;}
                else if (name == StringTable.GetString(8462))
                    {factor.X = 0f;factor.Y = 0f;}
                else if (name == StringTable.GetString(8502))
                    {factor.X = 8f;factor.Y = factor.X - 0.0f;}
                else if (name == StringTable.GetString(110))
                    {factor.X = 6.00f;factor.Y = factor.X - 0.3f;}
            }
            else
            {
                if (name == StringTable.GetString(6934))
                    {factor.X = 02.41f;factor.Y = factor.X - 0.65f;}
                else if (name == StringTable.GetString(6940))
                    {factor.X = 02.00f;factor.Y = factor.X - 0.3f;}
                else if (name == StringTable.GetString(8382))
                    {factor.X = 02.41f;factor.Y = factor.X - 1.4f;}
                else if (name == StringTable.GetString(8422))
                    {factor.X = 2.55f;factor.Y = factor.X - 0.3f;}
                else if (name == StringTable.GetString(8462))
                    {factor.X = 2.00f;factor.Y = 2.00f;}
                else if (name == StringTable.GetString(8502))
                    {factor.X = 4.58f;factor.Y = factor.X - 2.1f;}
                else if (name == StringTable.GetString(110))
                    {factor.X = 6.00f;factor.Y = factor.X - 0.3f;}
            }
            return factor;
        }
        /// <summary>
        /// Parses a layout instruction and enlarges the cell in fixed steps toward the requested
        /// size, without computing a scale.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Processing(object state)
        {
            SetFontName(ScanContext.ReadUntil(""));

            // For the font matched here, a further token is appended to the name unless the next
            // character starts the size list or is the separator.
            if (FontName() == StringTable.GetString(8502) && ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                SetFontName(FontName() + ScanContext.ReadUntil(""));
            }

            // The cell size comes from the font cache for the final name; the steps below only
            // adjust it.
            SetCellSize(FontMetrics.FontCache.GetCellSize(FontName()));

            // The cell is divided by tolerance only when spacing is exactly 1 and differs from
            // tolerance, e.g. a tolerance of 2 turns a 20x30 cell into 10x15.
            if (ScanContext.GetSpacing() != ScanContext.GetTolerance() && ScanContext.GetSpacing() == 1.0f)
            {
                SetCellSize(new SizeF(CellSize().Width / ScanContext.GetTolerance(), CellSize().Height / ScanContext.GetTolerance()));
            }

            // An orientation token is read only when the next character does not start the size
            // list and is not the separator; otherwise the rotation comes from RotationSource.
            if (ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                string orientation = ScanContext.ReadUntil("").ToUpper();
                // The token is upper-cased before comparison, so matching ignores case, and a
                // token that matches none keeps the rotation from the previous call.
                if (orientation == StringTable.GetString(8764))
                    SetRotation(0);
                else if (orientation == StringTable.GetString(8918))
                    SetRotation(90);
                else if (orientation == StringTable.GetString(8576))
                    SetRotation(180);
                else if (orientation == StringTable.GetString(6934))
                    SetRotation(270);
            }
            else
            {
                SetRotation(global::Rotation.RotationSource.GetRotation());
            }
            // Both resets happen before the optional size list, so values from an earlier call
            // cannot carry into this one.
            SetHasWidth(false);
            SetRequestedSize(Size.Empty);
            if (ScanContext.PeekChars(1) == StringTable.GetString(7500))
            {
                // Consumes the list marker first; the list then runs to the separator and is split
                // on commas.
                ScanContext.ReadUntil("");
                string[] fields = ScanContext.ReadUntil(ScanContext.Separator).Split(new char[] { ',' });
                float heightDots = 0, widthDots = 0;
                if (fields.Length > 0)
                {
                    if (fields[0].Length > 0)
                    {
                        // Convert.ToSingle throws FormatException on a non-numeric field, and an
                        // empty field leaves the dimension at 0. Each value is multiplied by
                        // spacing, e.g. 30 with spacing 2 gives 60.
                        heightDots = Convert.ToSingle(fields[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                    }
                }
                if (fields.Length > 1)
                {
                    if (fields[1].Length > 0)
                    {
                        widthDots = Convert.ToSingle(fields[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        SetHasWidth(true);
                    }
                }
                // The height comes first and the width second, so RequestedSize.Width holds the
                // second field and RequestedSize.Height the first. All later comparisons rely on this.
                SetRequestedSize(new SizeF(widthDots, heightDots));

                // For this font a third field can carry an alias between two markers. The end
                // marker is searched from the start marker, and at least one character must lie
                // between them, e.g. markers at 2 and 6 give the three characters at 3 to 5.
                if (FontName() == StringTable.GetString(8240))
                {
                    if (fields.Length > 2)
                    {
                        if (fields[2].Length > 0)
                        {
                            int aliasStart = fields[2].IndexOf(StringTable.GetString(8000));
                            if (aliasStart >= 0)
                            {
                                int aliasEnd = fields[2].IndexOf(StringTable.GetString(7580), aliasStart);
                                if (aliasEnd > aliasStart + 1)
                                {
                                    FontMetrics.FontCache.AddAlias(FontName(), fields[2].Substring(aliasStart + 1, aliasEnd - aliasStart - 1));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                // Without a size list the default size is used, which may itself be empty.
                SetRequestedSize(Scaling.SizeScaler.GetDefaultSize());
            }

            SetScale(new SizeF(1, 1));
            // Names starting with a digit and the alias font take the requested size as the cell
            // directly, while other fonts grow the cell. Reading index 0 throws if the font name
            // is empty.
            if (!Char.IsDigit(FontName()[0]) && FontName() != StringTable.GetString(8240) && RequestedSize() != Size.Empty)
            {
                var originalSize = cellSize;
                // Height grows first by 18, then by the original height rounded up, while the next
                // step still fits: cell 20 with request 60 gives 38, then 58, and stops because 78
                // exceeds 60.
                if (RequestedSize().Height > cellSize.Height)
                {
                    var addHeight = 18f;
                    while (RequestedSize().Height >= cellSize.Height + addHeight)
                    {
                        cellSize.Height += addHeight;
                        addHeight = (float)Math.Ceiling(originalSize.Height); ;
                    }
                }
                // Width works the same way but with a first step of 10: cell 12 with request 40
                // gives 22, then steps of 12 give 34, stopping before 46. If the first step does
                // not fit, the width stays unchanged.
                if (RequestedSize().Width > cellSize.Width)
                {
                    var addWidth = 10f;
                    if (RequestedSize().Width >= cellSize.Width + addWidth)
                    {
                        cellSize.Width += addWidth;
                        addWidth = (float)Math.Ceiling(originalSize.Width);
                        while (RequestedSize().Width >= cellSize.Width + addWidth)
                        {
                            cellSize.Width += addWidth;
                        }
                    }
                }
            }
            else if (RequestedSize() != Size.Empty)
            {
                // The requested size replaces the cell outright, including a zero width when only
                // the height was given.
                SetCellSize(RequestedSize());
            }
        }
        /// <summary>
        /// Parses input exactly like Processing, then scales the cell by a ratio to the requested
        /// size times a per-font factor instead of stepping it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void ApplyLayout(object state)
        {
            SetFontName(ScanContext.ReadUntil(""));

            if (FontName() == StringTable.GetString(8502) && ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                SetFontName(FontName() + ScanContext.ReadUntil(""));
            }

            SetCellSize(FontMetrics.FontCache.GetCellSize(FontName()));

            if (ScanContext.GetSpacing() != ScanContext.GetTolerance() && ScanContext.GetSpacing() == 1.0f)
            {
                SetCellSize(new SizeF(CellSize().Width / ScanContext.GetTolerance(), CellSize().Height / ScanContext.GetTolerance()));
            }

            if (ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                string orientation = ScanContext.ReadUntil("").ToUpper();
                if (orientation == StringTable.GetString(8764))
                    SetRotation(0);
                else if (orientation == StringTable.GetString(8918))
                    SetRotation(90);
                else if (orientation == StringTable.GetString(8576))
                    SetRotation(180);
                else if (orientation == StringTable.GetString(6934))
                    SetRotation(270);
            }
            else
            {
                SetRotation(global::Rotation.RotationSource.GetRotation());
            }
            // Parsing from here to the size fallback mirrors Processing, so a change in one method
            // must be made in the other to keep them consistent.
            SetHasWidth(false);
            SetRequestedSize(Size.Empty);
            if (ScanContext.PeekChars(1) == StringTable.GetString(7500))
            {
                ScanContext.ReadUntil("");
                string[] fields = ScanContext.ReadUntil(ScanContext.Separator).Split(new char[] { ',' });
                float heightDots = 0, widthDots = 0;
                if (fields.Length > 0)
                {
                    if (fields[0].Length > 0)
                    {
                        heightDots = Convert.ToSingle(fields[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                    }
                }
                if (fields.Length > 1)
                {
                    if (fields[1].Length > 0)
                    {
                        widthDots = Convert.ToSingle(fields[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        SetHasWidth(true);
                    }
                }
                SetRequestedSize(new SizeF(widthDots, heightDots));

                if (FontName() == StringTable.GetString(8240))
                {
                    if (fields.Length > 2)
                    {
                        if (fields[2].Length > 0)
                        {
                            int aliasStart = fields[2].IndexOf(StringTable.GetString(8000));
                            if (aliasStart >= 0)
                            {
                                int aliasEnd = fields[2].IndexOf(StringTable.GetString(7580), aliasStart);
                                if (aliasEnd > aliasStart + 1)
                                {
                                    FontMetrics.FontCache.AddAlias(FontName(), fields[2].Substring(aliasStart + 1, aliasEnd - aliasStart - 1));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                SetRequestedSize(Scaling.SizeScaler.GetDefaultSize());
            }
            SetScale(new SizeF(1, 1));
            if (!Char.IsDigit(FontName()[0]) && FontName() != StringTable.GetString(8240) && RequestedSize() != Size.Empty)
            {
                // A requested width of exactly 5 makes the height ratio apply to both axes;
                // otherwise each axis gets its own ratio. Each ratio is capped at 10, e.g. height
                // 60 over cell 20 gives 3, while 400 over 20 gives 10.
                if (RequestedSize().Width == 5)
                {
                    var uniformScale = Math.Min(10, Convert.ToSingle(RequestedSize().Height, ScanContext.GetCulture()) / CellSize().Height);
                    SetScale(new SizeF(uniformScale, uniformScale));
                }
                else
                {
                    SetScale(new SizeF(Math.Min(10, Convert.ToSingle(RequestedSize().Width, ScanContext.GetCulture()) / CellSize().Width), Math.Min(10, Convert.ToSingle(RequestedSize().Height, ScanContext.GetCulture()) / CellSize().Height)));
                }
                // The font factor multiplies the capped ratio, so the final scale can exceed 10: a
                // ratio of 3,3 with factor 2.41,1.76 gives 7.23,5.28.
                PointF pointF = GetScaleFactor(false);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            else if (RequestedSize() != Size.Empty)
            {
                // The cell becomes the requested size, and only the font factor scales it.
                SetCellSize(RequestedSize());
                PointF pointF = GetScaleFactor(false);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            else
            {
                // With no requested size the default table supplies the factor; a font with no
                // entry keeps scale 1,1, so the cell is unchanged.
                PointF pointF = GetScaleFactor(true);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            // Scale is applied to the cell field last, so each branch above only sets Scale: a
            // 10x20 cell with scale 7.23,5.28 becomes 72.3x105.6.
            cellSize.Width *= Scale().Width;
            cellSize.Height *= Scale().Height;
        }
    }
}
