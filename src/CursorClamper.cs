/*
 * Keeps a shared home point, parsed from the scanned input as two comma-separated numbers scaled
 * by the spacing, and widens the frame so that point falls inside it. The point and the pause flag
 * are static, so every instance and caller sees the same values. Pausing starts on, so Processing
 * only moves the point after SetPaused(false). Each Processing call grows the frame size to reach
 * the point and lowers the origin to it, and it never shrinks either one.
 */
using BaseLibrary;
using System;
using TextScanning;
using System.Drawing;
using System.Drawing.Printing;

internal class CursorClamper : ProcessorBase
{
    #region Variables
        private static Point homePosition;

        private static bool paused;
    #endregion

    #region Property internal Point HomePosition
        internal static Point GetHomePosition()
        {
            return homePosition;
        }

        internal static void SetHomePosition(Point value)
        {
            homePosition = value;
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
    static CursorClamper()
    {
        homePosition = Point.Empty;
        // Starts paused, so parameters are consumed but ignored until a caller unpauses.
        paused = true;
    }
    #endregion

    #region Processing(object state)
    public void Processing(System.Object state)
    {
        try
        {
            // Read before the pause check, so the input moves past this entry even when it is
            // ignored.
            string parameters = ScanContext.ReadUntil(ScanContext.Separator);

            if (paused)
                return;

            // Each value is scaled and then rounded half away from zero. For example, "2.5,1" with
            // spacing 3 gives 7.5, stored as 8, and a Y of 3.
            homePosition.X = (int)Math.Round(Convert.ToSingle(parameters.Split(',')[0], ScanContext.GetCulture()) * ScanContext.GetSpacing(), 0, MidpointRounding.AwayFromZero);
            homePosition.Y = (int)Math.Round(Convert.ToSingle(parameters.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing(), 0, MidpointRounding.AwayFromZero);

            //  Check if the ruleset is validate

            //  Width
            if (homePosition.X > ScanContext.GetFrameSize().Width)
            {
                ScanContext.SetFrameSize(new Size(homePosition.X,
                                                  ScanContext.GetFrameSize().Height));
            }

            //  Heigth
            if (homePosition.Y > ScanContext.GetFrameSize().Height)
            {
                ScanContext.SetFrameSize(new Size(ScanContext.GetFrameSize().Width,
                                                  homePosition.Y));
            }

            //  X
            if (ScanContext.GetOrigin().X > homePosition.X)
            {
                ScanContext.SetOrigin(new Point(homePosition.X,
                                                ScanContext.GetOrigin().Y));
            }

            //  Y
            if (ScanContext.GetOrigin().Y > homePosition.Y)
            {
                ScanContext.SetOrigin(new Point(ScanContext.GetOrigin().X,
                                                homePosition.Y));
            }
        }
        catch (Exception ex)
        { throw ex; }
    }
    #endregion
}
