/*
 * Keeps one cursor position shared by every instance and static caller, and keeps the scan
 * context's integer origin from lying right of or below it. Processing reads the next field up to
 * the scan separator as an "x,y" pair parsed in the scan culture. It turns each number into home
 * position plus value times spacing, minus the origin location. MoveBy shifts the position with
 * the same origin pull-back, and the static constructor starts it at (0,0).
 */
using AsnLicensing;
using BaseLibrary;
using LicenseSupport;
using PointerTracking;
using Startup;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.CompilerServices;
using TextScanning;
using WELVOBEX.ZPL;

namespace CursorPlacement
{
	[LicenseProvider(typeof(AsnLicenseProvider))]
	internal class LabelSettingsHolder : ProcessorBase
	{
		/// <summary>
		/// Static, so Processing, MoveBy, ResetLocation and the Location setter all overwrite the
		/// same value.
		/// </summary>
		private static PointF location;

		internal static PointF Location
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return location;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				location = value;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void ResetLocation()
		{
			location = PointF.Empty;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void MoveBy(float dx, float dy)
		{
			location = new PointF(location.X + dx, location.Y + dy);
			Point point = ScanContext.GetOrigin();
			// Pulls the scan origin back to the cursor whenever the cursor lies left of or above
			// it. Math.Floor rounds down, so 12.7 becomes 12 and -3.5 becomes -4.
			if (point.X > location.X)
			{
				ScanContext.SetOrigin(new Point((int)Math.Floor(location.X), point.Y));
			}
			// The origin is read again so that the X pulled back just above is kept when Y is
			// adjusted.
			point = ScanContext.GetOrigin();
			if (point.Y > location.Y)
			{
				ScanContext.SetOrigin(new Point(point.X, (int)Math.Floor(location.Y)));
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Processing(object state)
		{
			try
			{
				string text = ScanContext.ReadUntil(ScanContext.Separator);
				// X changes only when the first comma field is non-blank and numeric; otherwise it
				// keeps its earlier value.
				if (text.Trim().Length > 0 && text.Split(',')[0].Trim().Length > 0 && ExternalMethods.IsNumber(text.Split(',')[0].Trim()))
				{
					// Example: home 10, value 5, spacing 2, origin 4 gives 10+10-4=16.
					location.X = CursorClamper.GetHomePosition().X + Convert.ToSingle(text.Split(',')[0], ScanContext.GetCulture()) * ScanContext.GetSpacing();
					location.X -= LocationTracker.GetOriginLocation().X;
					Point point = ScanContext.GetOrigin();
					if (point.X > location.X)
					{
						ScanContext.SetOrigin(new Point((int)Math.Floor(location.X), point.Y));
					}
				}
				// Unlike X, Y is not left alone when the second field is missing, blank or
				// non-numeric: the else branch sets it to the fallback Y, so input "12" sets X and
				// resets Y.
				if (text.Split(',').Length > 1 && text.Split(',')[1].Trim().Length > 0 && ExternalMethods.IsNumber(text.Split(',')[1].Trim()))
				{
					location.Y = CursorClamper.GetHomePosition().Y + Convert.ToSingle(text.Split(',')[1], ScanContext.GetCulture()) * ScanContext.GetSpacing();
					location.Y -= LocationTracker.GetOriginLocation().Y;
					Point point2 = ScanContext.GetOrigin();
					if (point2.Y > location.Y)
					{
						ScanContext.SetOrigin(new Point(point2.X, (int)Math.Floor(location.Y)));
					}
				}
				else
				{
					location.Y = LocationTracker.FallbackLocation.Y;
				}
			}
			catch (Exception ex)
			{
				throw ex;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public LabelSettingsHolder()
		{
			LicenseManager.Validate(typeof(LabelSettingsHolder));
			Bootstrapper.Initialize();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static LabelSettingsHolder()
		{
			Initializer.Run();
			Bootstrapper.Initialize();
			location = Point.Empty;
		}
	}
}
