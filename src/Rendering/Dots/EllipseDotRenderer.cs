/*
 * Draws an ellipse outline or a solid ellipse at the current LocationTracker position, with its
 * size read from the next separated field of the shared ScanContext input. Processing first parses
 * the width, height and optional thickness, scaling each by the context spacing, then enlarges the
 * context frame so the shape fits. Without a Graphics it stops after that sizing step. Otherwise
 * it fills the shape in black, may repaint the part inside the context clip region in white, and
 * records the shape with the context unless RenderState says otherwise.
 */
namespace Rendering.Dots
{
    using BaseLibrary;
    using AsnLicensing;
    using Startup;
    using System;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Drawing.Imaging;
    using System.Linq;
    using System.Management;
    using System.Media;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using TextScanning;
    using PointerTracking;

    [LicenseProvider(typeof(TrialLicenseProvider))]
    internal class EllipseDotRenderer : ProcessorBase
    {
        /// <summary>
        /// Initializes a new instance of the class.
        /// </summary>
        /// <exception cref="System.ComponentModel.LicenseException">When the license is not valid, a LicenseException exception is thrown.</exception>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public EllipseDotRenderer()
        {
            License license = LicenseManager.Validate(typeof(EllipseDotRenderer), this);
            LicenseSupport.Bootstrapper.EnsureInitialized();
        }

        /// <summary>
        /// The static constructor will be called when first accessing a static variable or instantiating an object of this class for the first time.
        /// It will also be called after calling RuntimeHelpers.RunClassConstructor().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static EllipseDotRenderer()
        {
            Initializer.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object graphicsObject)
        {
            // A null argument is allowed and selects the measuring-only path, which ends once the
            // frame has been resized.
            Graphics graphics = null;
            if (graphicsObject != null)
            {
                graphics = (Graphics)graphicsObject;
            }

            // Consumes the input up to the separator. The fields are comma-separated and parsed
            // with the context culture, so the decimal mark follows that culture.
            string input = ScanContext.ReadUntil(ScanContext.Separator);
            // Fewer than two fields make the index access throw. For example, input "4,2" with
            // spacing 2 gives a width of 8 and a height of 4.
            float width = Convert.ToSingle(input.Split(',')[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
            float height = Convert.ToSingle(input.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
            // Thickness defaults to one unit and is scaled by the spacing only when a third field
            // supplies it.
            float thickness = 1f;
            if (input.Split(',').Length > 2)
            {
                thickness = Convert.ToSingle(input.Split(',')[2], ScanContext.GetCulture()) * ScanContext.GetSpacing();
            }

            Size size = ScanContext.GetFrameSize();
            // The frame only grows. With location X 10, width 8 and thickness 1, a frame 15 wide
            // becomes ceil(19) = 19, while a wider frame is left as it is.
            if (size.Width < LocationTracker.Location.X + width + thickness)
            {
                PointF location = LocationTracker.Location;
                ScanContext.SetFrameSize(new Size((int)Math.Ceiling(location.X + width + thickness), ScanContext.GetFrameSize().Height));
            }

            // The frame is read again here, so the height update keeps any width set just above.
            Size size2 = ScanContext.GetFrameSize();
            if (size2.Height < LocationTracker.Location.Y + height + thickness)
            {
                ScanContext.SetFrameSize(new Size(ScanContext.GetFrameSize().Width, (int)Math.Ceiling(LocationTracker.Location.Y + height + thickness)));
            }

            if (graphics == null)
            {
                return;
            }

            GraphicsPath graphicsPath = new GraphicsPath();
            try
            {
                // Each side is at least the thickness, so a zero width still yields a shape as
                // wide as the stroke.
                graphicsPath.AddEllipse(new RectangleF(LocationTracker.Location.X, LocationTracker.Location.Y, Math.Max(width, thickness), Math.Max(height, thickness)));
                // When the stroke would meet itself across either axis, no hole remains and the
                // ellipse is filled solid. With width 8, height 4 and thickness 1, the value 2 is
                // below both, so a ring is drawn.
                if (thickness * 2f >= width || thickness * 2f >= height)
                {
                    graphics.FillPath(Brushes.Black, graphicsPath);
                    // Where the shape overlaps the context clip region it is repainted white. The
                    // clone leaves the context's own region unchanged.
                    if (RenderState.ShouldRender() && ScanContext.GetClipRegion() != null)
                    {
                        Region region = ScanContext.GetClipRegion().Clone();
                        try
                        {
                            region.Intersect(graphicsPath);
                            graphics.FillRegion(Brushes.White, region);
                        }
                        finally
                        {
                            if (region != null)
                            {
                                region.Dispose();
                            }
                        }
                    }

                    if (!RenderState.IsDisabled())
                    {
                        ScanContext.AddPath(graphicsPath);
                    }

                    return;
                }

                GraphicsPath innerPath = new GraphicsPath();
                try
                {
                    // The inner ellipse is inset by the thickness on every side. For the 8 by 4
                    // example the hole is 6 by 2, starting one unit in.
                    innerPath.AddEllipse(new RectangleF(LocationTracker.Location.X + thickness, LocationTracker.Location.Y + thickness, Math.Max(width, thickness) - thickness * 2f, Math.Max(height, thickness) - thickness * 2f));
                    Region ring = new Region(innerPath);
                    try
                    {
                        // Complement keeps the parts of the outer ellipse that the inner one does
                        // not cover, which is the ring of the given thickness.
                        ring.Complement(graphicsPath);
                        graphics.FillRegion(Brushes.Black, ring);
                        if (RenderState.ShouldRender() && ScanContext.GetClipRegion() != null)
                        {
                            Region clip = ScanContext.GetClipRegion().Clone();
                            try
                            {
                                clip.Intersect(ring);
                                graphics.FillRegion(Brushes.White, clip);
                            }
                            finally
                            {
                                if (clip != null)
                                {
                                    clip.Dispose();
                                }
                            }
                        }

                        // As in the solid case, the ring is recorded in the context only when
                        // rendering is not disabled.
                        if (!RenderState.IsDisabled())
                        {
                            ScanContext.AddRegion(ring);
                        }
                    }
                    finally
                    {
                        if (ring != null)
                        {
                            ring.Dispose();
                        }
                    }
                }
                finally
                {
                    if (innerPath != null)
                    {
                        innerPath.Dispose();
                    }
                }
            }
            finally
            {
                if (graphicsPath != null)
                {
                    graphicsPath.Dispose();
                }
            }
        }
    }
}
