/*
 * Draws a slanted four-sided bar at the tracked pointer location, with its size read as
 * comma-separated values from the shared scan context. Processing reads the sizes, scales them by
 * the context spacing and enlarges the context frame so the shape fits. With no graphics object it
 * stops there, so the call only measures. With graphics it fills the shape black and, when
 * rendering is on, paints the shape's overlap with the context clip region white. It then hands
 * the path to the context unless rendering is disabled. The constructor validates the component
 * license first.
 */
#pragma warning disable 1591

namespace Overlay
{
    [global::System.ComponentModel.LicenseProvider(typeof(global::AsnLicensing.ComponentLicenseProvider))]
    internal class CalloutRenderer : global::BaseLibrary.ProcessorBase
    {
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public CalloutRenderer ()
        {
            // Throws a LicenseException when no valid license is available, so no instance exists
            // without one. The bootstrapper runs only after this check passes.
            global::System.ComponentModel.LicenseManager.Validate(typeof (global::Overlay.CalloutRenderer));
            global::LicenseSupport.Bootstrapper.Run();
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void Processing (object graphicsObject)
        {
            global::System.Drawing.Graphics graphics = null;
            // A null argument means measure only: the sizes are still parsed and the frame still
            // grows, but nothing is drawn.
            if (graphicsObject != null)
            {
                graphics = (global::System.Drawing.Graphics) graphicsObject;
            }
            // Consumes the next field up to the separator, so each call advances the shared read
            // position. The fields are width, height, optional thickness, a fourth value this
            // method never reads, and optional orientation.
            string parameters = global::TextScanning.ScanContext.ReadUntil(global::TextScanning.ScanContext.Separator);
            // Width and height are required. With fewer than two fields the index throws, and
            // non-numeric text makes the conversion throw. For example, "10,20" at spacing 1.5
            // gives width 15 and height 30.
            float width = global::System.Convert.ToSingle(parameters.Split(new char[]
                    {
                        ','
                    })[0], global::TextScanning.ScanContext.GetCulture()) * global::TextScanning.ScanContext.GetSpacing();
            float height = global::System.Convert.ToSingle(parameters.Split(new char[]
                    {
                        ','
                    })[1], global::TextScanning.ScanContext.GetCulture()) * global::TextScanning.ScanContext.GetSpacing();
            // Thickness defaults to 1 and is scaled like the other sizes when it is given. The
            // orientation default comes from the string table.
            float thickness = 1f;
            string orientation = global::Resources2.StringTable.Get(8918);
            if (parameters.Split(new char[]
                        {
                            ','
                        }).Length > 2)
            {
                thickness = global::System.Convert.ToSingle(parameters.Split(new char[]
                        {
                            ','
                        })[2], global::TextScanning.ScanContext.GetCulture()) * global::TextScanning.ScanContext.GetSpacing();
            }
            if (parameters.Split(new char[]
                        {
                            ','
                        }).Length > 4)
            {
                orientation = parameters.Split(new char[]
                        {
                            ','
                        })[4];
            }
            // The frame only ever grows. With location (5,5), width 15 and thickness 3, it must be
            // at least 23 wide. Math.Round rounds half to even, so 22.5 becomes 22.
            if (global::TextScanning.ScanContext.GetFrameSize().Width < global::PointerTracking.LocationTracker.Location.X + width + thickness)
            {
                global::System.Drawing.PointF location = global::PointerTracking.LocationTracker.Location;
                global::TextScanning.ScanContext.SetFrameSize(new global::System.Drawing.Size((int) global::System.Math.Round(location.X + width + thickness), global::TextScanning.ScanContext.GetFrameSize().Height));
            }
            // This check reads the frame width that may have just been enlarged. At Y 5 with
            // height 30 and thickness 3, the frame must be 38 high.
            if (global::TextScanning.ScanContext.GetFrameSize().Height < global::PointerTracking.LocationTracker.Location.Y + height + thickness)
            {
                global::TextScanning.ScanContext.SetFrameSize(new global::System.Drawing.Size(global::TextScanning.ScanContext.GetFrameSize().Width, (int) global::System.Math.Round(global::PointerTracking.LocationTracker.Location.Y + height + thickness)));
            }
            if (graphics == null)
            {
                return;
            }
            global::System.Drawing.Drawing2D.GraphicsPath path = new global::System.Drawing.Drawing2D.GraphicsPath();
            try
            {
                // Either matching orientation starts the top edge at X and slants right going
                // down. Any other value mirrors this: width 15 and thickness 3 at (5,5) give a top
                // edge (20,5)-(23,5) and a bottom edge (8,35)-(5,35).
                if (orientation == global::Resources2.StringTable.Get(92) || orientation == global::Resources2.StringTable.Get(9312))
                {
                    path.AddLines(new global::System.Drawing.PointF[]
                        {
                            new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X, global::PointerTracking.LocationTracker.Location.Y), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + thickness, global::PointerTracking.LocationTracker.Location.Y), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + width + thickness, global::PointerTracking.LocationTracker.Location.Y + height), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + width, global::PointerTracking.LocationTracker.Location.Y + height)
                        });
                }
                else
                {
                    path.AddLines(new global::System.Drawing.PointF[]
                        {
                            new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + width, global::PointerTracking.LocationTracker.Location.Y), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + width + thickness, global::PointerTracking.LocationTracker.Location.Y), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X + thickness, global::PointerTracking.LocationTracker.Location.Y + height), new global::System.Drawing.PointF(global::PointerTracking.LocationTracker.Location.X, global::PointerTracking.LocationTracker.Location.Y + height)
                        });
                }
                graphics.FillPath(global::System.Drawing.Brushes.Black, path);
                if (global::RenderState.ShouldRender() && global::TextScanning.ScanContext.GetClipRegion() != null)
                {
                    // The region is cloned so that the intersection leaves the context's own clip
                    // unchanged. Only the clone is disposed here.
                    global::System.Drawing.Region clip = global::TextScanning.ScanContext.GetClipRegion().Clone();
                    try
                    {
                        clip.Intersect(path);
                        graphics.FillRegion(global::System.Drawing.Brushes.White, clip);
                    }
                    finally
                    {
                        if (clip != null)
                        clip.Dispose();
                    }
                }
                // When rendering is disabled, the path is not registered, but the black fill above
                // still happens.
                if (!global::RenderState.IsDisabled())
                {
                    global::TextScanning.ScanContext.AddPath(path);
                }
            }
            finally
            {
                if (path != null)
                path.Dispose();
            }
        }
        [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static CalloutRenderer()
        {
            global::Startup.Initializer.Initialize();
        }
    }
}
