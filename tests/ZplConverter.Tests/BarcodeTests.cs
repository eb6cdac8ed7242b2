using System.Drawing;
using Xunit;

namespace ZplConverter.Tests
{
    /// <summary>
    /// The 1D encoders written from the symbology standards, and BarcodeWriter's geometry.
    /// Elements: '1'/'0' bar/space of one module, 'W'/'w' wide bar/space.
    /// </summary>
    [Collection("converter")]
    public class BarcodeTests
    {
        private static string Encoded(string symbology, string data)
        {
            Licence.Grant();
            switch (symbology)
            {
                case "EAN13": return new CheckDigitCalculator(data).Result();
                case "UPCE": return new Symbologies.UpcE(data).Encoded();
                case "CODE39": return new Symbologies.Code39(data, false).Encoded();
                case "LOGMARS": return new Symbologies.Code39(data, true).Encoded();
                case "CODE93": return new Symbologies.Code93(data).Encoded();
                case "CODE128B": return new Symbologies.Code128(data, BarcodeType.CODE128B).Encoded();
                case "CODE128": return new Symbologies.Code128(data, BarcodeType.CODE128).Encoded();
                case "I2OF5": return new Symbologies.Interleaved2of5(data).Encoded();
                case "MSI": return new Symbologies.Msi(data).Encoded();
                default: return new Symbologies.Plessey(data).Encoded();
            }
        }

        [Theory]
        // Guard, '0' in set A (lead digit 4: ABAABB) ... check digit 1 in set C, guard.
        [InlineData("EAN13", "400638133393", "1010001101", "1100110101")]
        // 0425261: check digit 4 (UPC-A 042100005264), sets BABBAA: '4' in B ... '1' in A, guard.
        [InlineData("UPCE", "0425261", "1010011101", "0011001010101")]
        // * A *, narrow gaps.
        [InlineData("CODE39", "A", "1w10W0W010W0101w10W", "W0101w10W01w10W0W01")]
        // * A B L *: mod 43 check (10 + 11) = 'L'.
        [InlineData("LOGMARS", "AB", "1w10W0W01", "010W0101wW01w10W0W01")]
        // Start, 'T' ... C '+', K '6', stop, termination bar.
        [InlineData("CODE93", "TEST93", "101011110110100110", "1011101101001000101010111101")]
        // Start B, 'A' (33), check 34, stop.
        [InlineData("CODE128B", "A", "1101001000010100011000", "100010110001100011101011")]
        // Start B, 'a', 'b', CODE C, 12, 34, check 95, stop.
        [InlineData("CODE128", "ab1234", "11010010000100101100001001000011010111011110", "1011001110010001011000101111010001100011101011")]
        // Odd count gets a leading 0: start, pair 0/2 interleaved, stop.
        [InlineData("I2OF5", "2", "1010101wW0W01w", "W01")]
        // 12 -> 1255 (two Luhn digits): start, 0001 ... 0101, stop.
        [InlineData("MSI", "12", "W01w1w1wW01w1wW01w", "1wW01wW01w1")]
        // Start 1101, '1' as 1000 (lowest bit first), CRC 11101100, stop 11, termination bar.
        [InlineData("PLESSEY", "1", "W0W01wW0W01w1w1w", "W0W0W01wW0W01w1wW0W01")]
        public void EncoderDrawsTheStandardSymbol(string symbology, string data, string start, string end)
        {
            string encoded = Encoded(symbology, data);
            Assert.StartsWith(start, encoded);
            Assert.EndsWith(end, encoded);
        }

        [Theory]
        [InlineData("12A")]
        [InlineData("")]
        [InlineData("-12")]
        public void DigitsOnlyCheckRefusesOtherText(string data)
        {
            Assert.False(BarcodeWriter.IsNumeric(data));
            Assert.Throws<System.Exception>(() => Encoded("I2OF5", data));
        }

        [Fact]
        public void PharmacodeTakesAnInRangeValueOfFourDigits()
        {
            Licence.Grant();
            new Barcodes.NumericCode("1234");
        }

        [Fact]
        public void TelepenRefusesACharacterOutsideItsTable()
        {
            Licence.Grant();
            Assert.Throws<System.Exception>(() => new TextCodec.TextTranslator("caf\u00e9").GetEncoded());
        }

        private static Bitmap Draw(BarcodeWriter writer)
        {
            Licence.Grant();
            writer.SetBarWidth(2f);
            writer.SetRatio(3f);
            writer.SetBarHeight(50f);
            return (Bitmap)writer.Encode(BarcodeType.CODE39, "A");
        }

        private static bool Dark(Bitmap image, int x, int y)
        {
            return image.GetPixel(x, y).R < 128;
        }

        [Fact]
        public void BarsFollowModuleWidthAndRatioFromTheLeftEdge()
        {
            using (Bitmap image = Draw(new BarcodeWriter()))
            {
                // *A*: 20 narrow elements of 2 px and 9 wide ones of 6 px.
                Assert.Equal(new Size(94, 50), image.Size);
                // '*' begins narrow bar, wide space, narrow bar.
                Assert.True(Dark(image, 0, 25) && Dark(image, 1, 25) && !Dark(image, 2, 25) && !Dark(image, 7, 25) && Dark(image, 8, 25));
            }
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void LabelAddsATextBandBelowOrAbove(bool top)
        {
            BarcodeWriter writer = new BarcodeWriter { IncludeLabel = true, LabelPosition = top ? LabelPosition.TOPCENTER : LabelPosition.BOTTOMCENTER };
            writer.SetModuleSpacing(10f);
            writer.SetLabelGap(4f);
            using (Bitmap image = Draw(writer))
            {
                int band = (int)writer.GetLabelHeight();
                int margin = (int)writer.GetLeftMargin();
                Assert.Equal(writer.LabelFont.Height + 4, band);
                Assert.Equal(50 + band, image.Height);
                Assert.True(margin >= 10 && image.Width >= 94 + 20);
                int barsTop = top ? band : 0;
                Assert.True(Dark(image, margin, barsTop) && Dark(image, margin, barsTop + 49) && !Dark(image, margin - 1, barsTop));
                Assert.False(Dark(image, margin, top ? band - 1 : 50));
            }
        }

        [Fact]
        public void RotationTurnsTheImage()
        {
            using (Bitmap image = Draw(new BarcodeWriter { RotateFlipType = RotateFlipType.Rotate90FlipNone }))
            {
                // Turned clockwise: the bars' left edge is now the top, the wide space below it.
                Assert.Equal(new Size(50, 94), image.Size);
                Assert.True(Dark(image, 25, 0) && Dark(image, 25, 1) && !Dark(image, 25, 2) && Dark(image, 25, 8));
            }
        }
    }
}
