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
    [LicenseProviderAttribute(typeof(AsnLicenseProvider))]
    class PageLayoutComponent : BaseLibrary.ProcessorBase
    {
        /// <summary>
        /// Layout state is static, so every instance and both entry points read and overwrite the
        /// same values. The last call to Processing or ApplyLayout decides what the accessors
        /// return.
        /// </summary>
        static SizeF pageSize;
        static bool hasVerticalValue;
        static string pageSizeName;
        static int rotation;
        static SizeF translation;
        static SizeF scale;
        /// <summary>
        /// The license check runs on every construction, before the bootstrapper. A failed Validate
        /// throws before any state is touched.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public PageLayoutComponent(){
            System.ComponentModel.LicenseManager.Validate(typeof(PageLayoutComponent));LicenseSupport.Bootstrapper.Initialize();        }
        static PageLayoutComponent(){
            // Starts with an empty cell size and a vertical value flagged as present. Both entry
            // points reset the flag to false before parsing dimensions.
            Startup.Initializer.Initialize();LicenseSupport.Bootstrapper.Initialize();pageSize = Size.Empty;hasVerticalValue = true;        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static string PageSizeName(){return pageSizeName;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetPageSizeName(string c){pageSizeName = c;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF PageSize(){return pageSize;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetPageSize(SizeF c){pageSize = c;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static int Rotation(){return rotation;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetRotation(int c){rotation = c;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF Translation(){return translation;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetTranslation(SizeF c){translation = c;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static SizeF Scale(){return scale;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetScale(SizeF c){scale = c;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static bool HasVerticalValue(){return hasVerticalValue;}[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]internal static void SetHasVerticalValue(bool c){hasVerticalValue = c;}
        /// <summary>
        /// Returns per-name multipliers for the X and Y scale. Names that match no branch get
        /// Point.Empty (0,0), and callers treat that as "leave the scale unchanged". The branch
        /// that sets 0,0 therefore has the same effect.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]private PointF GetScaleFactor(bool useDefault)
        {
            PointF factor = Point.Empty;
            string name = PageSizeName();

            // The default table is used only when no explicit dimensions were given. The other
            // table is used when they were.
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
        /// Parses one command and leaves the cell size grown in steps toward the requested
        /// dimensions. The scale always stays at 1,1 here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void Processing(object sender)
        {
            SetPageSizeName(ScanContext.ReadUntil(""));

            // For this name only, the next token is appended to form a two-part name. This happens
            // unless the dimension marker or the separator follows at once.
            if (PageSizeName() == StringTable.GetString(8502) && ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                SetPageSizeName(PageSizeName() + ScanContext.ReadUntil(""));
            }

            SetPageSize(FontMetrics.FontCache.GetCellSize(PageSizeName()));

            // When spacing is exactly 1 and differs from the tolerance, the cell is divided by the
            // tolerance. For example, with tolerance 2 a 20x10 cell becomes 10x5.
            if (ScanContext.GetSpacing() != ScanContext.GetTolerance() && ScanContext.GetSpacing() == 1.0f)
            {
                SetPageSize(new SizeF(PageSize().Width / ScanContext.GetTolerance(), PageSize().Height / ScanContext.GetTolerance()));
            }

            // Orientation is read only when a token is present. An unrecognised token leaves the
            // previous rotation in place.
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
            // These are reset before parsing, so values from a previous command never leak into
            // this one.
            SetHasVerticalValue(false);
            SetTranslation(Size.Empty);
            if (ScanContext.PeekChars(1) == StringTable.GetString(7500))
            {
                ScanContext.ReadUntil("");
                // Empty fields keep their value of 0. Values are parsed with the scan culture, so
                // the decimal separator follows that culture, and each is multiplied by spacing.
                string[] value = ScanContext.ReadUntil(ScanContext.Separator).Split(new char[] { ',' });
                float widthDots = 0, heightDots = 0;
                if (value.Length > 0)
                {
                    if (value[0].Length > 0)
                    {
                        widthDots = Convert.ToSingle(value[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                    }
                }
                if (value.Length > 1)
                {
                    if (value[1].Length > 0)
                    {
                        heightDots = Convert.ToSingle(value[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        SetHasVerticalValue(true);
                    }
                }
                // The order is swapped on purpose. Translation.Width holds the second field and
                // Translation.Height holds the first. All later comparisons rely on this.
                SetTranslation(new SizeF(heightDots, widthDots));

                if (PageSizeName() == StringTable.GetString(8240))
                {
                    if (value.Length > 2)
                    {
                        if (value[2].Length > 0)
                        {
                            // The alias is the text strictly between the two markers. It is
                            // registered only when at least one character lies between them.
                            int sPoint = value[2].IndexOf(StringTable.GetString(8000));
                            if (sPoint >= 0)
                            {
                                int nPoint = value[2].IndexOf(StringTable.GetString(7580), sPoint);
                                if (nPoint > sPoint + 1)
                                {
                                    FontMetrics.FontCache.AddAlias(PageSizeName(), value[2].Substring(sPoint + 1, nPoint - sPoint - 1));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                SetTranslation(Scaling.SizeScaler.GetDefaultSize());
            }

            SetScale(new SizeF(1, 1));
            // Only names that do not start with a digit are grown here, and only when dimensions
            // exist. This method indexes the first character, so the name must be non-empty.
            if (!Char.IsDigit(PageSizeName()[0]) && PageSizeName() != StringTable.GetString(8240) && Translation() != Size.Empty)
            {
                // Each growth step uses the original cell size, not the size already grown.
                var a0 = pageSize;
                if (Translation().Height > pageSize.Height)
                {
                    // The first step is fixed at 18, and later steps equal the rounded-up original
                    // height. For example, a cell height of 20 with a target of 60 gives 20 → 38 →
                    // 58, and growth stops because 78 would exceed 60.
                    var addHeight = 18f;
                    while (Translation().Height >= pageSize.Height + addHeight)
                    {
                        // This writes the field directly. It is the same storage the accessors
                        // use.
                        pageSize.Height += addHeight;
                        addHeight = (float)Math.Ceiling(a0.Height); ;
                    }
                }
                if (Translation().Width > pageSize.Width)
                {
                    // Width uses a fixed first step of 10, then the rounded-up original width. For
                    // example, a width of 12 with a target of 40 gives 12 → 22 → 34.
                    var addWidth = 10f;
                    if (Translation().Width >= pageSize.Width + addWidth)
                    {
                        pageSize.Width += addWidth;
                        addWidth = (float)Math.Ceiling(a0.Width);
                        while (Translation().Width >= pageSize.Width + addWidth)
                        {
                            pageSize.Width += addWidth;
                        }
                    }
                }
            }
            else if (Translation() != Size.Empty)
            {
                // Digit-led names and the aliased name take the requested dimensions directly as
                // the cell size.
                SetPageSize(Translation());
            }
        }
        /// <summary>
        /// Same parsing as Processing, but the requested dimensions become a scale factor applied
        /// to the cell size at the end.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]public void ApplyLayout(object sender)
        {
            SetPageSizeName(ScanContext.ReadUntil(""));

            if (PageSizeName() == StringTable.GetString(8502) && ScanContext.PeekChars(1) != StringTable.GetString(7500) && ScanContext.PeekChars(1) != ScanContext.Separator)
            {
                SetPageSizeName(PageSizeName() + ScanContext.ReadUntil(""));
            }

            SetPageSize(FontMetrics.FontCache.GetCellSize(PageSizeName()));

            if (ScanContext.GetSpacing() != ScanContext.GetTolerance() && ScanContext.GetSpacing() == 1.0f)
            {
                SetPageSize(new SizeF(PageSize().Width / ScanContext.GetTolerance(), PageSize().Height / ScanContext.GetTolerance()));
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
            SetHasVerticalValue(false);
            SetTranslation(Size.Empty);
            if (ScanContext.PeekChars(1) == StringTable.GetString(7500))
            {
                ScanContext.ReadUntil("");
                string[] value = ScanContext.ReadUntil(ScanContext.Separator).Split(new char[] { ',' });
                float widthDots = 0, heightDots = 0;
                if (value.Length > 0)
                {
                    if (value[0].Length > 0)
                    {
                        widthDots = Convert.ToSingle(value[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                    }
                }
                if (value.Length > 1)
                {
                    if (value[1].Length > 0)
                    {
                        heightDots = Convert.ToSingle(value[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        SetHasVerticalValue(true);
                    }
                }
                SetTranslation(new SizeF(heightDots, widthDots));

                if (PageSizeName() == StringTable.GetString(8240))
                {
                    if (value.Length > 2)
                    {
                        if (value[2].Length > 0)
                        {
                            int sPoint = value[2].IndexOf(StringTable.GetString(8000));
                            if (sPoint >= 0)
                            {
                                int nPoint = value[2].IndexOf(StringTable.GetString(7580), sPoint);
                                if (nPoint > sPoint + 1)
                                {
                                    FontMetrics.FontCache.AddAlias(PageSizeName(), value[2].Substring(sPoint + 1, nPoint - sPoint - 1));
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                SetTranslation(Scaling.SizeScaler.GetDefaultSize());
            }
            SetScale(new SizeF(1, 1));
            if (!Char.IsDigit(PageSizeName()[0]) && PageSizeName() != StringTable.GetString(8240) && Translation() != Size.Empty)
            {
                // A first-field value of 5 selects uniform scaling from the height ratio alone.
                // For example, a cell height of 15 with a value of 30 gives a scale of 2,2.
                if (Translation().Width == 5)
                {
                    // Every ratio is capped at 10 so extreme dimensions cannot blow up the
                    // preview.
                    var piority = Math.Min(10, Convert.ToSingle(Translation().Height, ScanContext.GetCulture()) / PageSize().Height);
                    SetScale(new SizeF(piority, piority));
                }
                else
                {
                    SetScale(new SizeF(Math.Min(10, Convert.ToSingle(Translation().Width, ScanContext.GetCulture()) / PageSize().Width), Math.Min(10, Convert.ToSingle(Translation().Height, ScanContext.GetCulture()) / PageSize().Height)));
                }
                // The name-specific multipliers are applied after the ratio, so they compound with
                // it.
                PointF pointF = GetScaleFactor(false);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            else if (Translation() != Size.Empty)
            {
                // The cell takes the requested size and the base scale stays 1. Only the name
                // multipliers then change it.
                SetPageSize(Translation());
                PointF pointF = GetScaleFactor(false);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            else
            {
                // With no dimensions at all, the default table alone sets the scale.
                PointF pointF = GetScaleFactor(true);
                if (pointF != Point.Empty)
                {
                    SetScale(new SizeF(Scale().Width * pointF.X, Scale().Height * pointF.Y));
                }
            }
            // This is the final step. The cell is multiplied by the scale so that the drawn size
            // matches the scaled text.
            pageSize.Width *= Scale().Width;
            pageSize.Height *= Scale().Height;
        }
    }
}
