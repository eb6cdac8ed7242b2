/*
 * Checks graphic and font handling. Stored graphics in plain hex, compressed hex, base64 and zlib
 * base64 must decode to the same 16 × 3 dot image. Font names map to cell sizes and font files.
 * The font, field block and hex indicator processors read their parameters and scale them. Tests
 * reuse ScanningTests.StartLabel and Run, so they share that class's static state and its
 * "converter" collection.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using FontMetrics;
using WELVOBEX.ZPL.Commands;
using Xunit;

namespace ZplConverter.Tests
{
    [Collection("converter")]
    public class TextAndImageTests
    {
        // 16 x 3 dots: two full rows, then a row with its left half black.
        private static readonly byte[] Dots = { 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0x00 };

        /// <summary>
        /// Compares every pixel with Dots: two bytes per row, most significant bit as the leftmost
        /// dot. For example, (9,2) reads mask 0x40 of Dots[5], which is 0x00, so the pixel is
        /// white.
        /// </summary>
        private static void AssertDots(Image image)
        {
            Bitmap bitmap = (Bitmap)image;
            Assert.Equal(new Size(16, 3), bitmap.Size);
            for (int y = 0; y < 3; y++)
            {
                for (int x = 0; x < 16; x++)
                {
                    bool black = (Dots[y * 2 + x / 8] & (0x80 >> (x % 8))) != 0;
                    Assert.Equal(black ? Color.Black.ToArgb() : Color.White.ToArgb(), bitmap.GetPixel(x, y).ToArgb());
                }
            }
        }

        [Theory]
        [InlineData("R:LOGO.GRF,6,2,\r\nFFFF\r\nFFFF\r\nFF00\r\n")]
        [InlineData("R:LOGO.GRF,6,2,JF\n:HF,^XZ")]
        [InlineData("R:LOGO.GRF,6,2,!\ngF\nFF,")]
        public void StoredHexGraphicDecodes(string download)
        {
            AssertDots(TextImageConverter.ToImage(download));
        }

        [Fact]
        public void StoredBase64GraphicsDecode()
        {
            AssertDots(TextImageConverter.ToImage("R:LOGO.GRF,6,2,:B64:" + Convert.ToBase64String(Dots) + ":ABCD"));
            byte[] zlib;
            using (MemoryStream stream = new MemoryStream())
            {
                // The two zlib header bytes are written by hand before raw deflate data. No
                // Adler-32 checksum follows, so decoding is expected to work without one.
                stream.Write(new byte[] { 0x78, 0x9C }, 0, 2);
                // leaveOpen keeps the MemoryStream usable after disposing deflate, which flushes
                // the final block before ToArray.
                using (DeflateStream deflate = new DeflateStream(stream, CompressionMode.Compress, true))
                {
                    deflate.Write(Dots, 0, Dots.Length);
                }
                zlib = stream.ToArray();
            }
            AssertDots(TextImageConverter.ToImage("R:LOGO.GRF,6,2,:Z64:" + Convert.ToBase64String(zlib) + ":ABCD"));
        }

        [Fact]
        public void FontCellsFollowTheFontMatrixAndAliasesNameTheirFile()
        {
            Assert.Equal(new SizeF(10, 18), FontCache.GetCellSize("A"));
            Assert.Equal(new SizeF(48, 48), FontCache.GetCellSize("GS"));
            Assert.Equal(FontCache.GetCellSize("0"), FontCache.GetCellSize("Z"));
            // The alias resolves to the file name without drive and extension, and CreateFont then
            // yields the family named here.
            FontCache.AddAlias("Q", "E:LIBERATIONSERIF.TTF");
            Assert.Equal("LIBERATIONSERIF", FontCache.ResolveEntry("Q").Name);
            Assert.Equal("Liberation Serif", FontCache.CreateFont(FontCache.ResolveEntry("Q"), 20).FontFamily.Name);
            // A size of 0 is expected to become 1.
            Assert.Equal(1f, FontCache.CreateFont(FontCache.ResolveEntry("A"), 0).Size);
        }

        [Fact]
        public void DefaultFontScalesLetteredCellsAndTakesNumberedSizes()
        {
            ScanningTests.StartLabel();
            Scaling.SizeScaler.SetDefaultSize(SizeF.Empty);
            // Height 36 with no width keeps font A's 10:18 proportion, giving 20×36, doubled by
            // spacing to 40×72. "0,40,30" gives 30×40 doubled, and a blank font name keeps that
            // result.
            ScanningTests.Run(new Scaling.SizeScaler(), "A,36^FS");
            Assert.Equal(new SizeF(40, 72), Scaling.SizeScaler.GetCellSize());
            ScanningTests.Run(new Scaling.SizeScaler(), "0,40,30^FS");
            Assert.Equal(new SizeF(60, 80), Scaling.SizeScaler.GetCellSize());
            ScanningTests.Run(new Scaling.SizeScaler(), ",40,30^FS");
            Assert.Equal(new SizeF(60, 80), Scaling.SizeScaler.GetCellSize());
        }

        [Fact]
        public void FieldBlockAndHexIndicatorAreReadFromTheirParameters()
        {
            ScanningTests.StartLabel();
            ScanningTests.Run(new Config.ConfigLoader(), "100,3,5,C,2^FS");
            Assert.True(Config.ConfigLoader.GetLoaded());
            // Width, line spacing and hanging indent are doubled by spacing; row count and
            // alignment are taken as written.
            Assert.Equal(new object[] { 200f, 3, 10f, "C", 4f }, new object[] { Config.ConfigLoader.GetWidth(), Config.ConfigLoader.GetRowCount(), Config.ConfigLoader.GetLineSpacing(), Config.ConfigLoader.GetAlignment(), Config.ConfigLoader.GetHangingIndent() });
            // An empty width is expected to fail parsing with FormatException.
            Assert.ThrowsAny<FormatException>(() => ScanningTests.Run(new Config.ConfigLoader(), ",2^FS"));
            ScanningTests.Run(new App.Jobs.Status.ViewState(), "#^FD");
            Assert.True(App.Jobs.Status.ViewState.IsReady());
            Assert.Equal("#", App.Jobs.Status.ViewState.GetStatus());
        }

        [Fact]
        public void EachGlyphIsFittedToTheCellWidth()
        {
            ScanningTests.StartLabel();
            using (Font font = FontCache.CreateFont(FontCache.ResolveEntry("A"), 36))
            {
                TextPathRendering.TextPathBuilder.SetDefaultFont(font);
                using (TextPathRendering.TextPathBuilder.CreateTextPath("W", new SizeF(20, 36)))
                {
                    // Precision 0 compares both values rounded to whole units; "W" is fitted to
                    // the 20-wide cell.
                    Assert.Equal(20f, TextPathRendering.TextPathBuilder.GetOutputSize().Width, 0);
                    Assert.Equal(36f, TextPathRendering.TextPathBuilder.GetOutputSize().Height);
                }
                // With false as the third argument the glyph is not fitted, so the narrow "i"
                // stays under the cell width.
                using (System.Drawing.Drawing2D.GraphicsPath path = TextPathRendering.TextPathBuilder.CreateTextPath("i", new SizeF(20, 36), false))
                {
                    Assert.True(path.GetBounds().Width < 20);
                }
                // With the toggler enabled, an empty string measures zero width at full cell
                // height and yields no points. The finally block restores the toggler because
                // SetEnabled changes static state.
                StateFlags.FlagToggler.SetEnabled(true);
                try
                {
                    Assert.Equal(new SizeF(0, 36), TextPathRendering.TextPathBuilder.MeasureStringSize("", new SizeF(20, 36)));
                    using (System.Drawing.Drawing2D.GraphicsPath path = TextPathRendering.TextPathBuilder.CreateTextPath("", new SizeF(20, 36)))
                    {
                        Assert.Equal(0, path.PointCount);
                    }
                }
                finally
                {
                    StateFlags.FlagToggler.SetEnabled(false);
                }
            }
        }
    }
}
