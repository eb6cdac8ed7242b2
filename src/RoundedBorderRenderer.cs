/*
 * Reads a box from the scanned input as width and height plus optional thickness, colour and
 * rounding, scaled by the spacing, and draws it as a rounded border at the tracked pointer
 * location. The frame size is grown first so the box fits, and when no Graphics is passed that
 * sizing is all that happens. With a Graphics it builds the outer rounded path and fills either
 * the whole shape or the ring between it and an inset path. It then paints white over any part
 * inside the clip region when RenderState allows rendering, and hands the shape to ScanContext
 * unless rendering is disabled.
 */
using BaseLibrary;
using Resources2;
using System;
using TextScanning;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

internal class RoundedBorderRenderer : ProcessorBase
{
    #region Variables
    private static Rectangle bounds = Rectangle.Empty;

    /// <summary>
    /// Thickness of the most recent box, shared by all instances.
    /// </summary>
    private static float lastWidth;
    #endregion

    #region Property public float LastWidth
    public static float GetLastWidth()
    {
        return lastWidth;
    }

    public static void SetLastWidth(float value)
    {
        lastWidth = value;
    }
    #endregion

    #region Processing(object graphicsObject)
    public void Processing(object graphicsObject)
    {
        Graphics graphics = null;
        if (graphicsObject != null)
        {
            graphics = (Graphics)graphicsObject;
        }

        // Parameters are width,height[,thickness[,colour[,rounding]]]; the first two must parse or
        // the call throws.
        string parameters = ScanContext.ReadUntil(ScanContext.Separator);

        #region Set StandardValues
        float _width = Convert.ToSingle(parameters.Split(',')[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
        float _height = Convert.ToSingle(parameters.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
        // Default thickness is one unit of spacing, kept when the third field is empty or fails to
        // parse.
        float _thickness = 1f * ScanContext.GetSpacing();
        Color _color = Color.Black;
        float _round = 0f;

        if (parameters.Split(',').Length > 2)
        {
            if (parameters.Split(',')[2].Length > 0)
            {
                try
                {
                    _thickness = Convert.ToSingle(parameters.Split(',')[2], ScanContext.GetCulture()) * ScanContext.GetSpacing() + 0f;
                }
                catch { }
            }
        }

        // Recorded after parsing but before the sides are clamped to it.
        SetLastWidth(_thickness);

        // Each side is at least the thickness, e.g. a scaled width of 1 with thickness 3 becomes
        // 3.
        _width = Math.Max(_width, _thickness);
        _height = Math.Max(_height, _thickness);

        if (parameters.Split(',').Length > 3)
        {
            // Only an exact match with this string table entry selects white; any other value
            // keeps black.
            if (parameters.Split(',')[3] == StringTable.Get(116))
            {
                _color = Color.White;
            }
        }

        if (parameters.Split(',').Length > 4)
        {
            if (parameters.Split(',')[4].Trim().Length > 0)
            {
                try
                {
                    // Rounding is a scale of 0 to 8 against half the shorter side, e.g. value 4 on
                    // an 80 by 40 box gives 4/8 * 20 = 10; the sides already carry the spacing.
                    _round = Convert.ToSingle(parameters.Split(',')[4], ScanContext.GetCulture());
                    _round = _round / 8f * (Math.Min(_width, _height) / 2f);
                }
                catch { }
            }
        }

        #endregion

        // Grows the frame width, rounding up, so the right edge at pointer X plus width lies
        // inside; e.g. X 10 and width 5.2 give at least 16.
        if (PointerTracking.LocationTracker.Location.X + _width > ScanContext.GetFrameSize().Width)
        {
            ScanContext.SetFrameSize(new Size((int)Math.Ceiling(PointerTracking.LocationTracker.Location.X + _width), ScanContext.GetFrameSize().Height));
        }

        if (ScanContext.GetFrameSize().Height < PointerTracking.LocationTracker.Location.Y + _height)
        {
            ScanContext.SetFrameSize(new Size(ScanContext.GetFrameSize().Width, (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + _height)));
        }

        if (graphics == null)
            return;

        using (Pen pen = new Pen(_color))
        using (Brush brush = new SolidBrush(_color))
        {
            pen.Width = _thickness;
            // A rounding of zero or less becomes 1, so every corner arc has a nonzero box and the
            // corners look almost square.
            if (_round <= 0)
            {
                _round = 1;
            }
            pen.Alignment = PenAlignment.Inset;

            using (GraphicsPath graphicsPath = new GraphicsPath())
            {
                #region Generate original path

                // The four arcs run clockwise from the top-left corner, each in a square of side
                // _round at a corner of the box, and CloseFigure joins them with straight edges.
                graphicsPath.AddArc(PointerTracking.LocationTracker.Location.X, PointerTracking.LocationTracker.Location.Y, _round, _round, 180f, 90f);
                graphicsPath.AddArc(PointerTracking.LocationTracker.Location.X + _width - _round, PointerTracking.LocationTracker.Location.Y, _round, _round, 270f, 90f);
                graphicsPath.AddArc(PointerTracking.LocationTracker.Location.X + _width - _round, PointerTracking.LocationTracker.Location.Y + _height - _round, _round, _round, 0f, 90f);
                graphicsPath.AddArc(PointerTracking.LocationTracker.Location.X, PointerTracking.LocationTracker.Location.Y + _height - _round, _round, _round, 90f, 90f);
                graphicsPath.CloseFigure();

                #endregion

                #region Draw path
                {
                    // When twice the thickness reaches either side, no hollow remains inside, so
                    // the whole shape is filled; e.g. width 10 and thickness 5 give 10 >= 10.
                    if (_thickness * 2 >= _width || _thickness * 2 >= _height)
                    {
                        graphics.FillPath(brush, graphicsPath);
                        // Paints white over the part of the shape inside the clip region, after
                        // the fill so it covers it.
                        if (RenderState.ShouldRender() && ScanContext.GetClipRegion() != null)
                        {
                            using (Region region = ScanContext.GetClipRegion().Clone())
                            {
                                region.Intersect(graphicsPath);
                                graphics.FillRegion(Brushes.White, region);
                            }
                        }

                        if (!RenderState.IsDisabled())
                        {
                            ScanContext.AddPath(graphicsPath);
                        }
                    }
                    else
                    {
                        using (GraphicsPath rect = new GraphicsPath())
                        {
                            // The inner path is inset by the thickness on every side and uses the
                            // same corner size as the outer one.
                            rect.AddArc(
                                    PointerTracking.LocationTracker.Location.X + _thickness,
                                    PointerTracking.LocationTracker.Location.Y + _thickness,
                                    _round,
                                    _round,
                                    180f,
                                    90f);
                            rect.AddArc(
                                    PointerTracking.LocationTracker.Location.X + _width - _round - _thickness,
                                    PointerTracking.LocationTracker.Location.Y + _thickness,
                                    _round,
                                    _round,
                                    270f,
                                    90f);
                            rect.AddArc(
                                    PointerTracking.LocationTracker.Location.X + _width - _round - _thickness,
                                    PointerTracking.LocationTracker.Location.Y + _height - _round - _thickness,
                                    _round,
                                    _round,
                                    0f,
                                    90f);
                            rect.AddArc(
                                    PointerTracking.LocationTracker.Location.X + _thickness,
                                    PointerTracking.LocationTracker.Location.Y + _height - _round - _thickness,
                                    _round,
                                    _round,
                                    90f,
                                    90f);
                            rect.CloseFigure();

                            using (Region region = new Region(rect))
                            {
                                // Complement leaves the part of the outer path outside the inner
                                // shape, which is the ring that forms the border.
                                region.Complement(graphicsPath);
                                graphics.FillRegion(brush, region);

                                // Same white overlay as the filled case, limited here to the ring.
                                if (RenderState.ShouldRender() && ScanContext.GetClipRegion() != null)
                                {
                                    using (Region _region = ScanContext.GetClipRegion().Clone())
                                    {
                                        _region.Intersect(region);
                                        graphics.FillRegion(Brushes.White, _region);
                                    }
                                }

                                if (!RenderState.IsDisabled())
                                {
                                    ScanContext.AddRegion(region);
                                }
                            }
                        }
                    }
                }
                #endregion
            }
        }
    }
    #endregion
}
