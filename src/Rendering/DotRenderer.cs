/*
 * Draws a dot at the tracked pointer location after growing the shared frame size to fit it. A
 * null argument only grows the frame. With a Graphics, the dot is filled black as a disc or ring,
 * and its part inside the clip region may be whitened. The shape is then stored in the scan
 * context unless rendering is disabled.
 */
using BaseLibrary;

using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace Rendering {
	class DotRenderer : ProcessorBase {
		public void Processing(object graphicsObject) {
			Graphics graphics = null;
			if(graphicsObject != null) graphics = (Graphics)graphicsObject;
			
			string parameters = TextScanning.ScanContext.ReadUntil(TextScanning.ScanContext.Separator);
			float radius = 3;
			float outLine = 1;
			
			// An empty first field keeps the default radius of 3.
			if(parameters.Split(new char[] {','})[0].Length > 0)
				radius = Convert.ToSingle(parameters.Split(new char[] {','})[0], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing();
			
			// Any second field is parsed, so one that is present but empty throws a
			// FormatException.
			if(parameters.Split(new char[] {','}).Length > 1)
				outLine = Convert.ToSingle(parameters.Split(new char[] {','})[1], TextScanning.ScanContext.GetCulture()) * TextScanning.ScanContext.GetSpacing();
			
			Size frameSize = TextScanning.ScanContext.GetFrameSize();
			// The frame grows to the rounded-up far edge: at X 10.5 with radius 8 and outline 1,
			// the width becomes Math.Ceiling(19.5), so 20.
			if(frameSize.Width < PointerTracking.LocationTracker.Location.X + radius + outLine) {
				PointF location = PointerTracking.LocationTracker.Location;
				TextScanning.ScanContext.SetFrameSize(new Size((int)Math.Ceiling(location.X + radius + outLine), TextScanning.ScanContext.GetFrameSize().Height));
			}
			
			if(TextScanning.ScanContext.GetFrameSize().Height < PointerTracking.LocationTracker.Location.Y + radius + outLine)
				TextScanning.ScanContext.SetFrameSize(new Size(TextScanning.ScanContext.GetFrameSize().Width, (int)Math.Ceiling(PointerTracking.LocationTracker.Location.Y + radius + outLine)));
			
			if(graphics == null) return;

			using(GraphicsPath path = new GraphicsPath()) {
				// The ellipse's width and height are the larger of radius and outline, so the
				// radius value serves as the full diameter.
				path.AddEllipse(new RectangleF(PointerTracking.LocationTracker.Location.X, PointerTracking.LocationTracker.Location.Y, Math.Max(radius, outLine), Math.Max(radius, outLine)));

				// A ring is drawn only when the inner ellipse has room: the defaults of radius 3
				// and outline 1 give 2 < 3, a ring with inner size 1, while outline 2 gives a
				// solid disc.
				if(outLine * 2 >= radius) {
					graphics.FillPath(Brushes.Black, path);
					if(global::RenderState.ShouldRender() && TextScanning.ScanContext.GetClipRegion() != null){
						// The clip region is cloned because Intersect changes the region it is
						// called on, which would alter the shared clip.
						using(Region clipCloneRegion = TextScanning.ScanContext.GetClipRegion().Clone()) {
							clipCloneRegion.Intersect(path);
							graphics.FillRegion(Brushes.White, clipCloneRegion);
						}
					}
					
					if(!global::RenderState.IsDisabled())
						TextScanning.ScanContext.AddPath(path);
				} else {
					using(GraphicsPath innerPath = new GraphicsPath()) {
						innerPath.AddEllipse(new RectangleF(PointerTracking.LocationTracker.Location.X + outLine, PointerTracking.LocationTracker.Location.Y + outLine,
							Math.Max(radius, outLine) - outLine * 2, Math.Max(radius, outLine) - outLine * 2));

						using(Region region = new Region(innerPath)) {
							region.Complement(path);
							graphics.FillRegion(Brushes.Black, region);
							
							if(global::RenderState.ShouldRender() && TextScanning.ScanContext.GetClipRegion() != null){
								using(Region clipCloneRegion = TextScanning.ScanContext.GetClipRegion().Clone()) {
									clipCloneRegion.Intersect(region);
									graphics.FillRegion(Brushes.White, clipCloneRegion);
								}
							}
							
							if(!global::RenderState.IsDisabled())
								TextScanning.ScanContext.AddRegion(region);
						}
					}
				}
			}
		}
	}
}
