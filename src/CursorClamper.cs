using BaseLibrary;
using System;
using TextScanning;
using System.Drawing;
using System.Drawing.Printing;

/// <summary>
/// Reads an "x,y" pair from the command stream, scales it by the spacing and grows the frame or
/// pulls the origin back so the point fits.
/// </summary>
internal class CursorClamper : ProcessorBase
{
    #region Variables
        private static Point clampedPosition;

        private static bool paused;
    #endregion

    #region Property internal Point ClampedPosition
        internal static Point GetClampedPosition()
        {
            return clampedPosition;
        }

        internal static void SetClampedPosition(Point value)
        {
            clampedPosition = value;
        }
    #endregion

    #region Property internal bool Paused
        internal static bool IsPaused()
        {
            return paused;
        }
        internal static void SetPaused(bool value)
        {
            paused = value;
        }
    #endregion

    #region Initialize class
    /// <summary>
    /// Starts paused, so commands are consumed but ignored until SetPaused(false) is called.
    /// </summary>
    static CursorClamper()
    {
        clampedPosition = Point.Empty;
        paused = true;
    }
    #endregion

    #region Processing(object state)
    public void Processing(System.Object state)
    {
        try
        {
            // The field is read before the pause check so the stream stays in step even while
            // paused.
            string stringarr = ScanContext.ReadUntil(ScanContext.Separator);

            if (paused)
                return;

            // Rounds half away from zero after scaling, e.g. 2.5 * 1 gives 3 and -2.5 gives -3; a
            // missing second value throws at the next line.
            clampedPosition.X = (int)Math.Round(Convert.ToSingle(stringarr.Split(',')[0], ScanContext.GetCulture()) * ScanContext.GetSpacing(), 0, MidpointRounding.AwayFromZero);
            clampedPosition.Y = (int)Math.Round(Convert.ToSingle(stringarr.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing(), 0, MidpointRounding.AwayFromZero);

            //  Check if the ruleset is validate

            //  Width
            if (clampedPosition.X > ScanContext.GetFrameSize().Width)
            {
                // The frame only ever grows here; a smaller position leaves it unchanged.
                ScanContext.SetFrameSize(new Size(clampedPosition.X,
                                                  ScanContext.GetFrameSize().Height));
            }

            //  Heigth
            if (clampedPosition.Y > ScanContext.GetFrameSize().Height)
            {
                ScanContext.SetFrameSize(new Size(ScanContext.GetFrameSize().Width,
                                                  clampedPosition.Y));
            }

            //  X
            if (ScanContext.GetOrigin().X > clampedPosition.X)
            {
                // The origin only ever moves toward smaller values, tracking the lowest point
                // seen.
                ScanContext.SetOrigin(new Point(clampedPosition.X,
                                                ScanContext.GetOrigin().Y));
            }

            //  Y
            if (ScanContext.GetOrigin().Y > clampedPosition.Y)
            {
                ScanContext.SetOrigin(new Point(ScanContext.GetOrigin().X,
                                                clampedPosition.Y));
            }
        }
        catch (Exception ex)
        { throw ex; }
    }
    #endregion
}
