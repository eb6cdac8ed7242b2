/*
 * Builds GraphicsPath outlines of text fitted to a target character cell, places them using shared
 * location state, and measures how wide such text would be. Every method first measures the text
 * with TextRenderer on a scratch bitmap and derives a horizontal scale: the target character width
 * divided by the font's widest character, as reported by FontCache. The outline is then added with
 * GraphicsPath.AddString and scaled. Each of its points is then lifted by an amount derived from
 * the default font's internal leading. Results are kept in static fields, so the default font must
 * be set before any call, and every caller shares the output size and the published path.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text;

using System.Windows.Forms;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Security.Permissions;
using System.Management;


namespace TextPathRendering
{
  class TextPathBuilder
  {
    /// <summary>
    /// Font used for measuring and outlining unless the toggle branch substitutes another.
    /// CreateTextPath and both bitmap methods dereference it directly, so it has to be set first.
    /// </summary>
    private static Font defaultFont;
    internal static Font GetDefaultFont()
    {
      return defaultFont;
    }
    internal static void SetDefaultFont( Font value)
    {
      defaultFont = value;
    }
    private static SizeF measuredSize;
    internal static SizeF GetMeasuredSize()
    {
      return measuredSize;
    }
    internal static void SetMeasuredSize( SizeF value)
    {
      measuredSize = value;
    }
    /// <summary>
    /// Path published by PrepareTextPath and RenderTextBitmap. Each clears it to null on entry, so
    /// a call that throws leaves null rather than an earlier path. Readers share the same
    /// GraphicsPath object rather than a copy.
    /// </summary>
    private static GraphicsPath currentPath;
    internal static GraphicsPath GetCurrentPath()
    {
      return currentPath;
    }
    private static void SetCurrentPath( GraphicsPath value)
    {
      currentPath = value;
    }
    /// <summary>
    /// Width is the measured text width times the horizontal scale. CreateTextPath stores the
    /// target character height here, while PrepareTextPath stores the measured height plus the
    /// height ratio.
    /// </summary>
    private static SizeF outputSize;
    internal static SizeF GetOutputSize()
    {
      return outputSize;
    }
    private static void SetOutputSize( SizeF value)
    {
      outputSize = value;
    }

    /// <summary>
    /// Returns the width the text would take once scaled to charSize, without building a path.
    /// Example: measured width 60, widest character 12 and charSize width 8 give a scale of 0.667
    /// and a result width of 40. The height is charSize.Height unchanged.
    /// </summary>
    internal static SizeF MeasureStringSize(string text, SizeF charSize)
    {
      Font font;
        font = GetDefaultFont();

      // The substitute font is chosen when the flag is on and the text encodes to more than one
      // byte or its first byte is above 126. Any two-byte text, such as "AB", therefore takes it
      // too. Empty text encodes to no bytes and keeps the default font.
      if (global::StateFlags.FlagToggler.GetEnabled())
        if (global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).Length > 1 || global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).FirstOrDefault() > 126 )
        {
          font = global::FontMetrics.FontCache.CreateFont( global::FontMetrics.FontCache.ResolveEntry(global::Resources2.StringTable.GetString(19924)), (int)GetDefaultFont().Size );
        }
        

        float scale = 0;
        
        SizeF measured = System.Drawing.Size.Empty;
        using (Bitmap bitmap = new Bitmap(
          1,
          1))
        {
          using (Graphics graphics = Graphics.FromImage( bitmap))
          {
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            Size proposedSize = new Size(
              int.MaxValue,
              int.MaxValue);

            // Text equal to one particular string table entry is measured with that entry appended
            // again. NoPadding drops TextRenderer's side padding, and the unbounded proposed size
            // keeps the text on one line.
            measured = System.Windows.Forms.TextRenderer.MeasureText(
              graphics,
              text + (text == global::Resources2.StringTable.GetString(7234)? global::Resources2.StringTable.GetString(7234)
              : ""),
              font,
              proposedSize,
              TextFormatFlags.NoPadding);

            // Dividing by the widest character maps it onto the cell width, so narrower characters
            // keep their proportions.
            int maxWidth = global::FontMetrics.FontCache.MeasureMaxWidth( graphics, font);

            scale = Convert.ToSingle(charSize.Width) / Convert.ToSingle( maxWidth);
          }
        }
        return new SizeF(
            measured.Width * scale,
            charSize.Height);
    }

    /// <summary>
    /// Builds and returns the outline without publishing it; the caller owns the returned path. The
    /// output size is recorded as a side effect.
    /// </summary>
    internal static GraphicsPath CreateTextPath(string text, SizeF charSize, bool scaleWidth = true)
    {
      // Holds charSize so that LayoutContext's location offset can read the cell height.
      var charSizeContext = new CharSizeContext { pCharSize = charSize };

      GraphicsPath graphicsPath = new GraphicsPath();

      float scaleX = 1f;
      Font font = null;

      if (global::StateFlags.FlagToggler.GetEnabled()
        && (global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).Length > 1 || global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).FirstOrDefault() > 126))
      {
        font = global::FontMetrics.FontCache.CreateFont( global::FontMetrics.FontCache.ResolveEntry(global::Resources2.StringTable.GetString(19924)), (int)GetDefaultFont().Size );
      }
      else
      {
        font = GetDefaultFont();
      }

      try
      {
        // These starting values are placeholders: internalLeading and HeightRatio are computed
        // below, and adjust is reset before any offset reads it.
        var layoutContext = new LayoutContext
      {
        CharSizeContext = charSizeContext,
        internalLeading = 0f,
        HeightRatio = 0f,
        adjust = 1.68f
      };

        SizeF sizeF = System.Drawing.Size.Empty;
        using (Bitmap bitmap = new Bitmap(
          1,
          1))
        {
          using (Graphics graphics = Graphics.FromImage( bitmap))
          {
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            Size size = new Size(
              int.MaxValue,
              int.MaxValue);
            sizeF = System.Windows.Forms.TextRenderer.MeasureText(
              graphics,
              text + (text == global::Resources2.StringTable.GetString(7234)? global::Resources2.StringTable.GetString(7234)
              : ""),
              font,
              size,
              TextFormatFlags.NoPadding);

            int maxWidth = global::FontMetrics.FontCache.MeasureMaxWidth( graphics, font);
            // When all three conditions hold, the widest-character width shrinks by the gain
            // fraction, which widens the outline. Example: width 20 with gain 0.25 becomes 15, so
            // a cell width of 10 gives a scale of 0.667 instead of 0.5.
            if (text == global::Resources2.StringTable.GetString(6972) && !font.Name.StartsWith( global::Resources2.StringTable.GetString(19970)) && global::TextScanning.ScanContext.GetGain() > 0f)
            {
              maxWidth -= (int)(maxWidth * global::TextScanning.ScanContext.GetGain());
            }
            // With scaleWidth false, scaleX stays 1 and the outline keeps the font's natural
            // width.
            if (scaleWidth)
            {
              scaleX = Convert.ToSingle(charSizeContext.pCharSize.Width) / Convert.ToSingle( maxWidth);
            }
          }
        }
        // Converts design units to the em size and takes internal leading as ascent plus descent
        // minus the em size. Example: size 10, em height 2048, ascent 1854 and descent 434 give a
        // leading of about 1.17. These metrics come from the default font even when the substitute
        // font drew the text.
        float emScale = GetDefaultFont().Size / GetDefaultFont().FontFamily.GetEmHeight(GetDefaultFont().Style);
        float ascent = emScale * GetDefaultFont().FontFamily.GetCellAscent(GetDefaultFont().Style);
        float descent = emScale * GetDefaultFont().FontFamily.GetCellDescent(GetDefaultFont().Style);

        layoutContext.internalLeading = ascent + descent - GetDefaultFont().Size;

        // Under the same substitution test the leading is multiplied by 2.5, which deepens the
        // upward shift; both branches add the string identically.
        if (global::StateFlags.FlagToggler.GetEnabled()
          && (global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).Length > 1 || global::Encodings.DefaultEncodingHolder.DefaultEncoding().GetBytes(text).FirstOrDefault() > 126))
          {
            layoutContext.internalLeading *= 2.5f;

            // GenericTypographic adds no extra spacing, and the unbounded layout rectangle
            // prevents wrapping, so the outline starts at the origin.
            graphicsPath.AddString(text, font.FontFamily, (int)font.Style, font.Size, new RectangleF(0f, 0f, float.MaxValue, float.MaxValue),
              StringFormat.GenericTypographic);
          }
          else
          { 
            graphicsPath.AddString(text, font.FontFamily, (int)font.Style, font.Size, new RectangleF(0f, 0f, float.MaxValue, float.MaxValue),
              StringFormat.GenericTypographic);
          }
          
        // The ratio of measured height to cell height only sets the size of the vertical shift;
        // this method scales the path in X alone.
        layoutContext.HeightRatio = sizeF.Height / charSizeContext.pCharSize.Height;
        using (Matrix matrix = new Matrix())
        {
          matrix.Scale(
            scaleX,
            1f,
            MatrixOrder.Prepend);
          graphicsPath.Transform(matrix);
        }

        #region adjust
        // Offsets use a 1.68 factor, reduced to 1 when fixed character width is on and the font
        // name contains a particular string table entry.
        layoutContext.adjust = 1.68f;

        if (WELVOBEX.ZPL.ZplConverter.Information.UseFixedCharWidth
          && font.Name.IndexOf( global::Resources2.StringTable.GetString(19994)) >= 0)
        {
          layoutContext.adjust = 1f;
        }
        #endregion



        if (graphicsPath.GetBounds() != RectangleF.Empty)
        {
          // Offset precedence: with a loaded config, only the leading shift is applied. Otherwise,
          // a non-empty label location with no page rotation places the text at that location. In
          // every other case the text is placed at the tracked pointer location.
          // The path is replaced by its offset copy and released once the copy is built.
          using (GraphicsPath original = graphicsPath)
          if (global::Config.ConfigLoader.GetLoaded())
          {
            // Rebuilding from PathPoints and PathTypes keeps the figure and curve markers while
            // every point moves.
            graphicsPath = new GraphicsPath(
              (from _pt in graphicsPath.PathPoints
               select layoutContext.ApplyLeadingOffset(_pt)).ToArray<PointF>(), graphicsPath.PathTypes);
          }
          else
            if (global::CursorPlacement.LabelSettingsHolder.Location != PointF.Empty && global::PageLayout.PageLayoutComponent.Rotation() == 0)
          {
            // Example: leading 1.17, ratio 1.5 and adjust 1.68 give a lift of about 2.95. With
            // location (100, 50) and a cell height of 20, each Y becomes Y − 2.95 + 50 − 16.
            graphicsPath = new GraphicsPath(
              (from _pt in graphicsPath.PathPoints
               select layoutContext.ApplyLocationOffset(_pt)).ToArray<PointF>(), graphicsPath.PathTypes);
          }
          else
          {
            graphicsPath = new GraphicsPath(
              (from _pt in graphicsPath.PathPoints
               select layoutContext.ApplyTargetOffset(_pt)).ToArray<PointF>(), graphicsPath.PathTypes);
          }
          
        }

        // Height is the target cell height, not the measured one.
        SizeF scaledSize = new SizeF(
            sizeF.Width * scaleX,
            charSizeContext.pCharSize.Height);
        SetOutputSize( scaledSize);


      }
      catch (Exception ex)
      {
        throw ex;
      }
      return graphicsPath;
    }

    /// <summary>
    /// Builds the outline with both axes scaled and positioned at the tracked pointer, then
    /// publishes it and records the output size. The img variable is never assigned, so the return
    /// value is null and results are read through GetCurrentPath and GetOutputSize.
    /// </summary>
    internal static Bitmap PrepareTextPath(string input, Size charSize)
    {
      SetCurrentPath( null);

      Bitmap img = null;


      string text = input;

      // Here the appended copy reaches the outline itself, not only the measurement.
      if (text == global::Resources2.StringTable.GetString(7234))
      {
        text += global::Resources2.StringTable.GetString(7234);
      }
      float scaleX = 0;


      try
      {

        var baselineContext = new BaselineContext();

        SizeF sizeF = System.Drawing.Size.Empty;
        // The bitmap only supplies a Graphics for measuring; its size does not limit the result.
        using (Bitmap bitmap = new Bitmap(
          1000,
          1000))
        {
          using (Graphics graphics = Graphics.FromImage( bitmap))
          {
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            Size size = new Size(
              int.MaxValue,
              int.MaxValue);
            sizeF = System.Windows.Forms.TextRenderer.MeasureText(
              graphics,
              text,
              GetDefaultFont(),
              size,
              TextFormatFlags.NoPadding);

            int maxWidth = global::FontMetrics.FontCache.MeasureMaxWidth( graphics, GetDefaultFont());

            scaleX = Convert.ToSingle(charSize.Width) / Convert.ToSingle( maxWidth);
          }
        }
       // No font substitution happens in this method; all metrics and the outline use the default
       // font.
       float emScale = GetDefaultFont().Size / GetDefaultFont().FontFamily.GetEmHeight(GetDefaultFont().Style);
        float ascent = emScale * GetDefaultFont().FontFamily.GetCellAscent(GetDefaultFont().Style);
        float descent = emScale * GetDefaultFont().FontFamily.GetCellDescent(GetDefaultFont().Style);

          

          baselineContext.internalLeading = ascent + descent - GetDefaultFont().Size;


       var graphicsPath = new GraphicsPath();



       graphicsPath.Reset();

       graphicsPath.AddString(text, GetDefaultFont().FontFamily, (int)GetDefaultFont().Style, GetDefaultFont().Size, new RectangleF(0f, 0f, float.MaxValue, float.MaxValue),
         StringFormat.GenericTypographic);


       // Unlike CreateTextPath, this ratio also scales the path vertically.
       baselineContext.HeightRatio = sizeF.Height / charSize.Height;
       // The outline is made 0.01 wider than an exact fit. Example: a scale of 0.5 becomes 0.51,
       // making the outline 2% wider.
       float widenedScaleX = scaleX + 0.01f;
       using (Matrix matrix = new Matrix())
       {
         matrix.Scale(
           widenedScaleX,
           baselineContext.HeightRatio,
           MatrixOrder.Append);
         graphicsPath.Transform(matrix);
       }
       // Each point moves to the tracked pointer location and is lifted by leading × ratio × 1.75.
       if (graphicsPath.GetBounds() != RectangleF.Empty)
       {
         using (GraphicsPath original = graphicsPath)
         graphicsPath = new GraphicsPath(
           (from _pt in graphicsPath.PathPoints
            select baselineContext.ApplyPivotOffset(_pt)).ToArray<PointF>(), graphicsPath.PathTypes);
       }
       SetCurrentPath( graphicsPath);

       // Width rounds to the nearest integer using the unwidened scale, while height truncates.
       // Example: 61.3 × 0.5 = 30.65 gives 31; 17.6 + 0.88 = 18.48 gives 18.
       SizeF scaledSize = new Size(
           Convert.ToInt32(sizeF.Width * scaleX),
           (int)(sizeF.Height + baselineContext.HeightRatio));
       SetOutputSize ( scaledSize);

      }
      catch (Exception ex)
      {
        throw ex;
      }

      return img;
    }

    /// <summary>
    /// Builds the same scaled outline as PrepareTextPath, but only lifts it by the leading and does
    /// not move it to any location, so it sits near the bitmap's origin. It fills the outline in
    /// black into a new bitmap, which the caller owns. The output size is not updated.
    /// </summary>
    internal static Bitmap RenderTextBitmap(string input, Size charSize, bool option = false)
    {
      SetCurrentPath( null);

      Bitmap img = null;

      string text = input;

      if (text == global::Resources2.StringTable.GetString(7234))
      {
        text += global::Resources2.StringTable.GetString(7234);
      }
      float scaleX = 0;

      try
      {
        var ascentContext = new AscentContext();

        SizeF sizeF = System.Drawing.Size.Empty;
        using (Bitmap bitmap = new Bitmap(
          1000,
          1000))
        {
          using (Graphics graphics = Graphics.FromImage( bitmap))
          {
            graphics.PageUnit = GraphicsUnit.Pixel;
            graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            graphics.SmoothingMode = SmoothingMode.HighQuality;
            Size size = new Size(
              int.MaxValue,
              int.MaxValue);
            sizeF = System.Windows.Forms.TextRenderer.MeasureText(
              graphics,
              text,
              GetDefaultFont(),
              size,
              TextFormatFlags.NoPadding);

            int maxWidth = global::FontMetrics.FontCache.MeasureMaxWidth( graphics, GetDefaultFont());

            scaleX = Convert.ToSingle(charSize.Width) / Convert.ToSingle( maxWidth);
          }
        }
        float emScale = GetDefaultFont().Size / GetDefaultFont().FontFamily.GetEmHeight(GetDefaultFont().Style);
        float ascent = emScale * GetDefaultFont().FontFamily.GetCellAscent(GetDefaultFont().Style);
        float descent = emScale * GetDefaultFont().FontFamily.GetCellDescent(GetDefaultFont().Style);

        

       ascentContext.internalLeading = ascent + descent - GetDefaultFont().Size;

       var graphicsPath = new GraphicsPath();



       graphicsPath.Reset();

       graphicsPath.AddString(text, GetDefaultFont().FontFamily, (int)GetDefaultFont().Style, GetDefaultFont().Size, new RectangleF(0f, 0f, float.MaxValue, float.MaxValue),
         StringFormat.GenericTypographic);


       ascentContext.HeightRatio = sizeF.Height / charSize.Height;
       float widenedScaleX = scaleX + 0.01f;
       using (Matrix matrix = new Matrix())
       {
         matrix.Scale(
           widenedScaleX,
           ascentContext.HeightRatio,
           MatrixOrder.Append);
         graphicsPath.Transform(matrix);
       }
       if (graphicsPath.GetBounds() != RectangleF.Empty)
       {
         using (GraphicsPath original = graphicsPath)
         graphicsPath = new GraphicsPath(
           (from _pt in graphicsPath.PathPoints
            select ascentContext.ApplyAscentOffset(_pt)).ToArray<PointF>(), graphicsPath.PathTypes);
       }

       // The path is published only while rendering is enabled; otherwise it is disposed after
       // drawing.
       if (global::RenderState.IsDisabled() == false)
       {
         SetCurrentPath( graphicsPath);
       }

        // Width is the measured width times the unwidened scale and height is the measured height,
        // so the 0.01 widening can reach the right edge.
        img = new Bitmap(
            Convert.ToInt32(sizeF.Width * scaleX),
            (int)sizeF.Height);

        using (Graphics imageGraphics = Graphics.FromImage(img))
        {
            imageGraphics.PageUnit = GraphicsUnit.Pixel;
            imageGraphics.PixelOffsetMode = PixelOffsetMode.HighQuality;
            imageGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            imageGraphics.SmoothingMode = SmoothingMode.HighQuality;

            // The hint applies to text drawing calls; FillPath draws the outline as a shape, with
            // antialiasing set by SmoothingMode.
            imageGraphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            using (var brush = new SolidBrush(Color.Black))
            {
              imageGraphics.FillPath(brush, graphicsPath);
            }
        }
        // An unpublished path has no other owner, so it is released once drawn.
        if (global::RenderState.IsDisabled())
          graphicsPath.Dispose();




      }
      catch (Exception ex)
      {
        throw ex;
      }





      return img;
    }

    /// <summary>
    /// NoInlining keeps this method as a real call rather than letting the JIT fold its constant
    /// into callers.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsDisabled()
    {
      return false;
    }

    /// <summary>
    /// Reference wrapper that lets LayoutContext read the cell size.
    /// </summary>
    private sealed class CharSizeContext
    {
      public SizeF pCharSize;
    }

    /// <summary>
    /// Carries the values shared by the three offset modes of CreateTextPath, which all lift Y by
    /// internalLeading × HeightRatio × adjust.
    /// </summary>
    private sealed class LayoutContext
    {
      public CharSizeContext CharSizeContext;
      public float internalLeading;
      public float HeightRatio;
      public float adjust;

      public PointF ApplyLeadingOffset(PointF _pt)
      {
        return new PointF(_pt.X, _pt.Y - internalLeading * HeightRatio * adjust);
      }

      public PointF ApplyLocationOffset(PointF _pt)
      {
        return new PointF(
            _pt.X + global::CursorPlacement.LabelSettingsHolder.Location.X,
            _pt.Y - internalLeading * HeightRatio * adjust
            + global::CursorPlacement.LabelSettingsHolder.Location.Y - CharSizeContext.pCharSize.Height * 0.8f);
      }

      /// <summary>
      /// Reads the tracker location at every call, so all points use whatever location it holds
      /// while the path is rebuilt.
      /// </summary>
      public PointF ApplyTargetOffset(PointF _pt)
      {
        return new PointF(
            _pt.X + global::PointerTracking.LocationTracker.Location.X,
            _pt.Y - internalLeading * HeightRatio * adjust
            + global::PointerTracking.LocationTracker.Location.Y);
      }
    }

    /// <summary>
    /// Offsets for PrepareTextPath, using a fixed 1.75 factor in place of adjust.
    /// </summary>
    private sealed class BaselineContext
    {
      public float internalLeading;
      public float HeightRatio;

      public PointF ApplyPivotOffset(PointF _pt)
      {
        return new PointF(
            _pt.X + global::PointerTracking.LocationTracker.Location.X,
            _pt.Y - internalLeading * HeightRatio * 1.75f + global::PointerTracking.LocationTracker.Location.Y);
      }
    }

    /// <summary>
    /// Offsets for RenderTextBitmap: a vertical lift only, with the same 1.75 factor.
    /// </summary>
    private sealed class AscentContext
    {
      public float internalLeading;
      public float HeightRatio;

      public PointF ApplyAscentOffset(PointF _pt)
      {
        return new PointF(_pt.X, _pt.Y - internalLeading * HeightRatio * 1.75f);
      }
    }
  }
}
