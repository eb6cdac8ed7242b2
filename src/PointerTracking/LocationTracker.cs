/*
 * Keeps one shared current position in static fields. Location is read from LabelSettingsHolder
 * while its point is non-empty, and from this class's fallback point otherwise. Processing reads
 * the next token up to ScanContext.Separator. If the token holds a comma, Processing turns the
 * first two parts into a fallback point measured from the home position and the origin, then pulls
 * the ScanContext origin back to it. MoveBy shifts whichever point Location is reading. Each
 * instance checks the license when it is built.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using BaseLibrary;
using AsnLicensing;
using TextScanning;
using CursorPlacement;

namespace PointerTracking
{
    [LicenseProvider(typeof(AsnLicenseProvider))]
    class LocationTracker : ProcessorBase
    {
        /// <summary>
        /// Location reads this point only while LabelSettingsHolder.Location equals PointF.Empty,
        /// so a holder point at (0,0) also counts as unset.
        /// </summary>
        internal static PointF FallbackLocation;
        /// <summary>
        /// Processing subtracts this point from each parsed position; it is set only through
        /// SetOriginLocation.
        /// </summary>
        private static PointF originLocation;
        internal static PointF Location
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (LabelSettingsHolder.Location != PointF.Empty)
                {
                    return LabelSettingsHolder.Location;
                }
                return FallbackLocation;
            }
            // The setter writes only the fallback point, so while the holder point is non-empty,
            // Location still returns the holder's value after a set.
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                FallbackLocation = value;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static PointF GetOriginLocation()
        {
            return LocationTracker.originLocation;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal static void SetOriginLocation(PointF value)
        {
            LocationTracker.originLocation = value;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void MoveBy(float dx, float dy)
        {
            // Uses the same test as the Location getter, so the shift lands on the point that
            // Location returns.
            if (LabelSettingsHolder.Location != PointF.Empty)
            {
                LabelSettingsHolder.MoveBy(dx, dy);
            }
            else
            {
                // FallbackLocation is a field holding a PointF struct, so these statements change
                // the stored point in place.
                LocationTracker.FallbackLocation.X += dx;
                LocationTracker.FallbackLocation.Y += dy;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object state)
        {
            try
            {
                string text = ScanContext.ReadUntil(ScanContext.Separator);
                // A blank token, or one with no comma, leaves every point unchanged; parts after
                // the second are ignored.
                if (text.Trim().Length > 0)
                {
                    if (text.Split(new char[] { ',' }).Length > 1)
                    {
                        // Each part is scaled by the spacing and added to the label home, e.g.
                        // base 10, part "5", spacing 2 gives 20 before the origin is subtracted.
                        LocationTracker.FallbackLocation.X = CursorClamper.GetHomePosition().X + Convert.ToSingle(text.Split(new char[] { ',' })[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        LocationTracker.FallbackLocation.Y = CursorClamper.GetHomePosition().Y + Convert.ToSingle(text.Split(new char[] { ',' })[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
                        // For example, a scaled position of 20 with an origin X of 4 gives a final
                        // X of 16.
                        LocationTracker.FallbackLocation.X -= LocationTracker.originLocation.X;
                        LocationTracker.FallbackLocation.Y -= LocationTracker.originLocation.Y;
                        // Pulls the layout origin back so it never lies right of or below the new
                        // position; Math.Floor rounds down, so 3.7 becomes 3 and -3.7 becomes -4.
                        if (ScanContext.GetOrigin().X > LocationTracker.FallbackLocation.X)
                        {
                            ScanContext.SetOrigin(new Point((int)Math.Floor(LocationTracker.FallbackLocation.X), ScanContext.GetOrigin().Y));
                        }
                        if (ScanContext.GetOrigin().Y > LocationTracker.FallbackLocation.Y)
                        {
                            ScanContext.SetOrigin(new Point(ScanContext.GetOrigin().X, (int)Math.Floor(LocationTracker.FallbackLocation.Y)));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Parse failures from Convert.ToSingle pass on to the caller.
                throw ex;
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LocationTracker()
        {
            // Validate throws LicenseException when no valid license is granted, so no instance is
            // created.
            LicenseManager.Validate(typeof(LocationTracker));
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LocationTracker()
        {
            LocationTracker.FallbackLocation = PointF.Empty;
            LocationTracker.originLocation = PointF.Empty;
        }
    }
}
