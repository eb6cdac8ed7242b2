/*
 * Drives single command processors as the converter does. Run puts parameter text into the static
 * ScanContext and calls Processing, with null Graphics for a measuring pass and a real Graphics
 * for drawing. Scanner, frame, origin and processor state are static, so StartLabel clears them,
 * and the shared "converter" collection keeps xUnit from running these tests alongside the other
 * classes. Tests check scanning rules, the doubling of coordinates by spacing, frame growth, and
 * pixels drawn into small bitmaps.
 */
using System;
using System.Drawing;
using TextScanning;
using Xunit;

namespace ZplConverter.Tests
{
    /// <summary>
    /// The reading rules every command processor rests on, and the processors' own rules for
    /// position and frame, driven as the converter drives them. The command prefix is set through
    /// the ^CC processor, the program's own way to change it.
    /// </summary>
    [Collection("converter")]
    public class ScanningTests
    {
        /// <summary>
        /// ZplCode holds only the parameters and the prefix of the next command that ends them.
        /// </summary>
        internal static void Run(BaseLibrary.ProcessorBase processor, string code, Graphics graphics = null)
        {
            ScanContext.ZplCode = code;
            processor.Processing(graphics);
        }

        internal static void StartLabel()
        {
            Licence.Grant();
            Run(new StampReset.ImagePathResetter(), "^");
            // Each reset below clears static state a previous test may leave. CursorClamper's home
            // is not among them, which is why the label-home test restores it itself.
            ScanContext.SetFrameSize(Size.Empty);
            ScanContext.SetOrigin(Point.Empty);
            ScanContext.SetClipRegion(null);
            RenderState.SetForceRender(false);
            Config.ConfigLoader.SetLoaded(false);
            CursorPlacement.LabelSettingsHolder.ResetLocation();
            PointerTracking.LocationTracker.Location = PointF.Empty;
            PointerTracking.LocationTracker.SetOriginLocation(PointF.Empty);
        }

        [Fact]
        public void ReadUntilStopsBeforeTheSeparatorAndNeverConsumesIt()
        {
            ScanContext.ZplCode = "10,20^FS";
            // ReadUntil returns the text up to the separator and leaves the position on it, here
            // 5. Repeated calls, even with "~" as the separator, then return "" without moving.
            Assert.Equal("10,20", ScanContext.ReadUntil("^"));
            Assert.Equal("", ScanContext.ReadUntil("^"));
            Assert.Equal(5, ScanContext.GetPosition());
            Assert.Equal("", ScanContext.ReadUntil("~"));
            Assert.Equal(5, ScanContext.GetPosition());
            // With no separator, a single character is read, here the prefix. PeekChars asks for 5
            // but gets only the two left, without advancing.
            Assert.Equal("^", ScanContext.ReadUntil());
            Assert.Equal("FS", ScanContext.PeekChars(5));
            ScanContext.ReadUntil();
            ScanContext.ReadUntil();
            // Once F and S are read, reading past the end throws rather than returning empty.
            Assert.Throws<ArgumentOutOfRangeException>(() => ScanContext.ReadUntil());
        }

        [Fact]
        public void FieldOriginIsScaledBySpacingAndPullsTheOriginBack()
        {
            StartLabel();
            Run(new PointerTracking.LocationTracker(), "10,20^FS");
            Assert.Equal(new PointF(20, 40), PointerTracking.LocationTracker.Location);
            Run(new PointerTracking.LocationTracker(), "-5,3^FS");
            // The negative x of -5 is doubled and moved into the origin as -10, while the positive
            // y of 3 leaves origin y at 0.
            Assert.Equal(new Point(-10, 0), ScanContext.GetOrigin());
        }

        [Fact]
        public void BoxGrowsTheFrameWhenMeasuringAndDrawsOnlyOnGraphics()
        {
            StartLabel();
            Run(new PointerTracking.LocationTracker(), "5,5^FS");
            // The 20×10 box with border 2 is doubled to 40×20 at (10,10) and ends at (50,30),
            // which the measuring pass records as the frame size.
            Run(new RoundedBorderRenderer(), "20,10,2^FS");
            Assert.Equal(new Size(50, 30), ScanContext.GetFrameSize());
            using (Bitmap image = new Bitmap(60, 40))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                Run(new RoundedBorderRenderer(), "20,10,2^FS", graphics);
                // x 12 lies within the 4-dot left border starting at 10; (30,20) is inside the
                // hollow and (55,35) is outside the box.
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(12, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(30, 20).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(55, 35).ToArgb());
            }
        }

        [Fact]
        public void BoxRoundsItsCornersOnceAndTakesItsColour()
        {
            StartLabel();
            using (Bitmap image = new Bitmap(80, 80))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                // Rounding 8 on a filled 40 x 40 box, 80 x 80 at spacing 2: corner arcs of radius 20.
                Run(new RoundedBorderRenderer(), "40,40,40,B,8^FS", graphics);
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(2, 2).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(8, 8).ToArgb());
                // The colour field that selects white draws a white border over it.
                Run(new PointerTracking.LocationTracker(), "10,10^FS");
                // The origin doubles to (20,20) and the border is 4 wide, so (21,30) turns white
                // over the earlier black box while the interior point (30,30) stays black.
                Run(new RoundedBorderRenderer(), "20,10,2," + Resources2.StringTable.Get(116) + "^FS", graphics);
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(21, 30).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(30, 30).ToArgb());
            }
        }

        [Theory]
        [InlineData("GC", "20,4", 48, 48, 20, 2, 20, 20)]
        [InlineData("GE", "30,20,4", 68, 48, 30, 3, 30, 20)]
        [InlineData("GD", "20,20,4", 48, 48, 24, 20, 4, 20)]
        public void ShapesGrowTheFrameAndFillTheirOutline(string command, string parameters, int width, int height, int blackX, int blackY, int whiteX, int whiteY)
        {
            StartLabel();
            // Each shape comes from the converter's own command table and runs twice: first with
            // null Graphics to set the frame, then drawing. One pixel lies on the outline, the
            // other outside it or in its hollow.
            BaseLibrary.ProcessorBase shape = WELVOBEX.ZPL.ZplConverter.CreateCommands()[command];
            Run(shape, parameters + "^FS");
            Assert.Equal(new Size(width, height), ScanContext.GetFrameSize());
            using (Bitmap image = new Bitmap(width, height))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                Run(shape, parameters + "^FS", graphics);
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(blackX, blackY).ToArgb());
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(whiteX, whiteY).ToArgb());
            }
        }

        [Fact]
        public void ReversedFieldWhitensWhereItOverlapsEarlierShapes()
        {
            StartLabel();
            using (Bitmap image = new Bitmap(80, 80))
            using (Graphics graphics = Graphics.FromImage(image))
            {
                graphics.Clear(Color.White);
                Run(new RoundedBorderRenderer(), "30,30,30^FS", graphics);
                // With RenderState run before it, the dot drawn over the filled 60×60 box clears
                // (20,20), while (50,50), beyond the dot, stays black.
                Run(new RenderState(), "^FS");
                Run(new Rendering.DotRenderer(), "20,20^FS", graphics);
                Assert.Equal(Color.White.ToArgb(), image.GetPixel(20, 20).ToArgb());
                Assert.Equal(Color.Black.ToArgb(), image.GetPixel(50, 50).ToArgb());
            }
        }

        [Fact]
        public void LabelHomeIsIgnoredWhilePausedAndShiftsLaterFields()
        {
            StartLabel();
            CursorClamper.SetPaused(true);
            // While paused, the 7,7 home is ignored.
            Run(new CursorClamper(), "7,7^FS");
            Assert.Equal(Point.Empty, CursorClamper.GetHomePosition());
            CursorClamper.SetPaused(false);
            Run(new CursorClamper(), "10,10^FS");
            Run(new PointerTracking.LocationTracker(), "1,2^FS");
            // Home 10,10 and field 1,2 are both doubled and added: 20+2 and 20+4.
            Assert.Equal(new PointF(22, 24), PointerTracking.LocationTracker.Location);
            // StartLabel does not clear the home, so it is reset here.
            CursorClamper.SetHomePosition(Point.Empty);
        }
    }
}
