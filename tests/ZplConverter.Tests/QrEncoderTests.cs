/*
 * Checks QR symbols built by FontFlagsBuilder against the symbol layout alone: side length from
 * version, both format-information copies, the version blocks from version 7 on, and the data read
 * back from the modules. Each case reads both format copies, compares them, checks them as BCH
 * codewords and decodes level and mask. Read then walks the grid, unmasks it, deinterleaves the
 * blocks, checks Reed-Solomon syndromes and decodes the single segment for comparison with the
 * input. Licence.Grant is called first in each test. The tests share the "converter" collection,
 * which xUnit runs one test at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using App.Licensing.Host;
using Xunit;

namespace ZplConverter.Tests
{
    [Collection("converter")]
    public class QrEncoderTests
    {
        /// <summary>
        /// The 45 alphanumeric-mode characters in value order. Read indexes this string with a
        /// pair's value div and mod 45, or with a single 6-bit value.
        /// </summary>
        private const string Alphanumeric = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

        /// <summary>
        /// Each string fills a version to the last character (ISO/IEC 18004 table 7) at the first
        /// level and overflows it at the second. Level codes: L 0, M 1, Q 2, H 3.
        /// </summary>
        [Theory]
        [InlineData("31415926535897932384626433832795028841971", 0, 1)]
        [InlineData("31415926535897932384626433832795028841971", 1, 2)]
        [InlineData("HELLO WORLD $%*+-./:", 1, 1)]
        [InlineData("HELLO WORLD $%*+-./:", 3, 2)]
        [InlineData("Grüße aus Zürich, 1 ~ 2; ", 1, 7)]
        [InlineData("Grüße aus Zürich, 1 ~ 2; ", 3, 10)]
        public void GridCarriesLevelMaskVersionAndData(string pattern, int code, int version)
        {
            Licence.Grant();
            // From version 7 the pattern is repeated five times and cut to 119 characters. For
            // example, the 25-character byte-mode pattern gives 125 characters, trimmed to 119.
            string text = version < 7 ? pattern : string.Concat(Enumerable.Repeat(pattern, 5)).Substring(0, 119);
            MarkerKinds.MarkerKind level = Markers.MarkerKindConverter.FromCode((ZplFlags.MarkerCode)code);
            Matrices.BoolMatrix grid = new FontFlagsBuilder((ZplFlags.MarkerCode)code).Encode(text).GetGrid();
            // Dimension is the side in modules: 17 + 4 × version, so 21 for version 1 and 45 for
            // version 7.
            int size = grid.Dimension();
            Assert.Equal(17 + 4 * version, size);

            // Both copies of the format information, bit 0 first (ISO/IEC 18004 figure 25).
            int[] xs = { 8, 8, 8, 8, 8, 8, 8, 8, 7, 5, 4, 3, 2, 1, 0 };
            int[] ys = { 0, 1, 2, 3, 4, 5, 7, 8, 8, 8, 8, 8, 8, 8, 8 };
            int first = 0, second = 0;
            for (int i = 0; i < 15; i++)
            {
                first |= (grid[xs[i], ys[i]] ? 1 : 0) << i;
                // Second copy: bits 0–7 run leftwards along row 8 from the right edge, and bits
                // 8–14 run down column 8 to the bottom edge. In a 21-module symbol, bit 8 sits at
                // (8, 14).
                second |= (grid[i < 8 ? size - 1 - i : 8, i < 8 ? 8 : size - 15 + i] ? 1 : 0) << i;
            }
            Assert.Equal(first, second);
            // Removing the fixed mask 0x5412 must leave a codeword of the (15,5) BCH code with
            // generator 0x537, so the division remainder must be zero.
            Assert.True(IsBchCode(first ^ 0x5412, 0x537, 10));
            QrDecoding.FormatInformation format = QrDecoding.FormatInformation.Decode(first);
            Assert.Same(level, format.ErrorCorrectionLevel());
            if (version >= 7)
            {
                int versionBits = 0;
                for (int i = 0; i < 18; i++)
                {
                    // Bit i comes from column size-11+i%3, row i/3 in the top-right block, and
                    // from the transposed spot in the bottom-left block. The AND counts a bit only
                    // when both copies are dark; bit 4, for example, sits at (size-10, 1).
                    versionBits |= (grid[size - 11 + i % 3, i / 3] && grid[i / 3, size - 11 + i % 3] ? 1 : 0) << i;
                }
                // The top six of the 18 bits carry the version number; the lower 12 are the check
                // bits that IsBchCode verifies next.
                Assert.Equal(version, versionBits >> 12);
                Assert.True(IsBchCode(versionBits, 0x1F25, 12));
            }
            // The mask from the decoded format is used, so the grid is unmasked the way the format
            // copies claim.
            Assert.Equal(text, Read(grid, new QrVersions.VersionInfo(version), level, format.DataMask()));
        }

        [Fact]
        public void TextBeyondVersion40IsRefused()
        {
            Licence.Grant();
            // 2954 lowercase characters need byte mode and exceed 2953 bytes, the most the largest
            // version holds even at the lowest level, so no level fits them.
            Assert.Throws<ValidationException>(() => new FontFlagsBuilder(ZplFlags.MarkerCode.Solid).Encode(new string('x', 2954)));
        }

        /// <summary>
        /// Divides word by generator over GF(2), clearing each set bit from 30 down to degree with
        /// a shifted XOR; a zero remainder means word is a multiple of the generator. For example,
        /// word 0x537 with degree 10 has bit 10 set, one XOR leaves 0, and the result is true.
        /// </summary>
        private static bool IsBchCode(int word, int generator, int degree)
        {
            for (int i = 30; i >= degree; i--)
            {
                if (((word >> i) & 1) != 0)
                {
                    word ^= generator << (i - degree);
                }
            }
            return word == 0;
        }

        /// <summary>
        /// Reads the codewords in the standard's module order, unmasked, checks each block's
        /// Reed-Solomon syndromes and decodes the one segment.
        /// </summary>
        private static string Read(Matrices.BoolMatrix grid, QrVersions.VersionInfo info, MarkerKinds.MarkerKind level, int mask)
        {
            int size = grid.Dimension();
            int[] c = info.GetAlignmentCenters();
            // Function modules are: timing row and column 6; finders with separators and format
            // areas, including the dark module beside the bottom-left finder; version blocks from
            // version 7; and 5×5 alignment patterns, except at the three centre pairs that overlap
            // finders.
            Func<int, int, bool> isFunction = (x, y) => x == 6 || y == 6 || (x < 9 && (y < 9 || y >= size - 8)) || (x >= size - 8 && y < 9)
                || (info.GetVersionNumber() >= 7 && ((x >= size - 11 && y < 6) || (y >= size - 11 && x < 6)))
                || c.Any(cx => c.Any(cy => Math.Abs(x - cx) <= 2 && Math.Abs(y - cy) <= 2 && !(cx == 6 && cy == 6) && !(cx == 6 && cy == size - 7) && !(cx == size - 7 && cy == 6)));
            int[] codewords = new int[info.GetTotalCodewords()];
            int index = 0;
            // Walks two-column strips from the right edge. Strip 6 is moved to 5, so the remaining
            // strips are 3 and 1.
            for (int right = size - 1; right >= 1; right -= 2)
            {
                right = right == 6 ? 5 : right;
                for (int step = 0; step < size; step++)
                {
                    for (int x = right; x >= right - 1; x--)
                    {
                        // ((right+1)&2)==0 selects upward travel. For size 21, strip 20 goes up,
                        // 18 down, 8 up and 5 down, alternating across the symbol.
                        int y = ((right + 1) & 2) == 0 ? size - 1 - step : step;
                        // The index cap stops reading before the remainder bits that follow the
                        // last codeword.
                        if (!isFunction(x, y) && index < codewords.Length * 8)
                        {
                            bool dark = grid[x, y] ^ QrMasking.MaskPenaltyCalculator.ShouldApplyMask(mask, x, y);
                            // Bits fill each codeword most significant first.
                            codewords[index >> 3] |= (dark ? 1 : 0) << (7 - (index & 7));
                            index++;
                        }
                    }
                }
            }
            int blocks = info.GetBlockCount(level), ec = info.GetEcCodewordsPerBlock(level), data = info.GetDataCodewords(level);
            // Long blocks carry one extra data codeword and come after the short ones. For
            // example, 62 data codewords in 4 blocks give shortLength 15, two blocks of 15, then
            // two of 16.
            int shortBlocks = blocks - data % blocks, shortLength = data / blocks;
            Galois.GaloisField field = Galois.GaloisField.QrCodeField;
            List<bool> bits = new List<bool>();
            for (int b = 0; b < blocks; b++)
            {
                int length = shortLength + (b < shortBlocks ? 0 : 1);
                int[] block = new int[length + ec];
                for (int i = 0; i < length; i++)
                {
                    // Data codewords are interleaved column-wise: codeword i of block b is at
                    // i*blocks+b. A long block's extra codeword follows all full rows, at
                    // shortLength*blocks + (b - shortBlocks).
                    block[i] = codewords[i < shortLength ? i * blocks + b : shortLength * blocks + b - shortBlocks];
                    bits.AddRange(Enumerable.Range(0, 8).Select(j => ((block[i] >> (7 - j)) & 1) == 1));
                }
                for (int j = 0; j < ec; j++)
                {
                    // Error-correction codewords follow all data codewords and are interleaved the
                    // same way.
                    block[length + j] = codewords[data + j * blocks + b];
                }
                GaloisPolynomials.GfPolynomial received = new GaloisPolynomials.GfPolynomial(field, block);
                // A valid Reed-Solomon block evaluates to zero at the first ec powers of the
                // field's generator, so any nonzero value marks a wrong or misplaced codeword.
                Assert.All(Enumerable.Range(0, ec), i => Assert.Equal(0, received.Evaluate(field.Exp(i))));
            }
            int position = 0;
            // take reads n bits, most significant first, and advances the shared position.
            Func<int, int> take = n => Enumerable.Range(0, n).Aggregate(0, (v, i) => v << 1 | (bits[position++] ? 1 : 0));
            ErrorCorrection.SessionHandle mode = ErrorCorrection.SessionHandle.FromBits(take(4));
            int count = take(mode.GetCharacterCountBits(info));
            StringBuilder text = new StringBuilder();
            while (text.Length < count)
            {
                int left = count - text.Length;
                if (mode == ErrorCorrection.SessionHandle.Numeric)
                {
                    // Numeric groups of 3, 2 or 1 digits take min(3,left)*3+1 = 10, 7 or 4 bits,
                    // zero-padded to the group width; value 7 in a 3-digit group gives "007".
                    text.Append(take(Math.Min(3, left) * 3 + 1).ToString("D" + Math.Min(3, left)));
                }
                else if (mode == ErrorCorrection.SessionHandle.Alphanumeric && left >= 2)
                {
                    int pair = take(11);
                    text.Append(Alphanumeric[pair / 45]).Append(Alphanumeric[pair % 45]);
                }
                else
                {
                    // Byte mode turns each byte into the char with the same code, so the byte-mode
                    // cases match only if the encoder wrote one byte per character equal to its
                    // code point.
                    text.Append(mode == ErrorCorrection.SessionHandle.Alphanumeric ? Alphanumeric[take(6)] : (char)take(8));
                }
            }
            return text.ToString();
        }
    }
}
