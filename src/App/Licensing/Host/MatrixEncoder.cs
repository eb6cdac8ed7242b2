using System;
using System.Globalization;
using App.Collections.Bits;
using CursorTypes;
using ErrorCorrection;
using Galois;
using GaloisPolynomials;
using MarkerKinds;
using QrMasking;
using SignedByteBuffers;
using QrVersions;

namespace App.Licensing.Host
{
    /// <summary>
    /// QR Code encoder after ISO/IEC 18004: one segment in numeric, alphanumeric or byte mode, in
    /// the smallest version that holds it at the given level, with Reed-Solomon blocks interleaved
    /// into the matrix under the mask of lowest penalty. The result goes into the DeviceState.
    /// </summary>
    internal static class MatrixEncoder
    {
        /// <summary>
        /// The 45 characters of alphanumeric mode, each at its value.
        /// </summary>
        private const string Alphanumeric = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

        /// <summary>
        /// AIM ECI designator for UTF-8. EncodingModes.InstanceFactory has no entry for it.
        /// </summary>
        private const int Utf8Eci = 26;

        internal static void Encode(string text, MarkerKind level, DeviceControl.DeviceState state)
        {
            SessionHandle mode = ChooseMode(text);
            byte[] bytes = null;
            bool eci = false;
            if (mode == SessionHandle.Byte)
            {
                // Byte mode reads as ISO 8859-1 unless an ECI says otherwise, so only text beyond
                // it is written as UTF-8 behind an ECI header.
                eci = !IsLatin1(text);
                bytes = eci ? Conversions.ConversionHelper.StringToUtf8Bytes(text) : System.Text.Encoding.GetEncoding(28591).GetBytes(text);
            }
            int payload = (eci ? 12 : 0) + AppendPayload(null, 0, mode, text, bytes);
            VersionInfo version = null;
            for (int number = 1; number <= 40 && version == null; number++)
            {
                VersionInfo candidate = new VersionInfo(number);
                if (payload + 4 + mode.GetCharacterCountBits(candidate) <= candidate.GetDataCodewords(level) * 8)
                {
                    version = candidate;
                }
            }
            if (version == null)
            {
                throw new ValidationException("Data too big for a QR Code of version 40 at this level: " + payload + " bits");
            }

            int capacity = version.GetDataCodewords(level) * 8;
            FlagBitSet bits = new FlagBitSet(capacity);
            int position = 0;
            if (eci)
            {
                position = Put(bits, position, SessionHandle.Eci.GetBits(), 4);
                position = Put(bits, position, Utf8Eci, 8);
            }
            position = Put(bits, position, mode.GetBits(), 4);
            position = Put(bits, position, bytes == null ? text.Length : bytes.Length, mode.GetCharacterCountBits(version));
            position = AppendPayload(bits, position, mode, text, bytes);
            // The terminator (up to four zero bits) and the zero bits up to a byte boundary are
            // already clear; pad codewords 11101100 and 00010001 fill the rest in turn.
            position = (Math.Min(position + 4, capacity) + 7) / 8 * 8;
            for (int pad = 0xEC; position < capacity; pad ^= 0xEC ^ 0x11)
            {
                position = Put(bits, position, pad, 8);
            }

            SByteBuffer codewords = Interleave(bits, version, level);
            CursorPosition best = null;
            int bestMask = 0;
            int bestPenalty = int.MaxValue;
            for (int mask = 0; mask < 8; mask++)
            {
                CursorPosition matrix = BuildMatrix(codewords, version, level, mask);
                int penalty = MaskPenaltyCalculator.ComputePenalty(matrix) + MaskPenaltyCalculator.BlockPenalty(matrix) + MaskPenaltyCalculator.FinderPatternPenalty(matrix) + MaskPenaltyCalculator.DarkBalancePenalty(matrix);
                if (penalty < bestPenalty)
                {
                    best = matrix;
                    bestMask = mask;
                    bestPenalty = penalty;
                }
            }

            int blocks = version.GetBlockCount(level);
            state.SetMode(mode);
            state.SetLevel(level);
            state.Version = version.GetVersionNumber();
            state.SetDimension(version.GetDimension());
            state.SetMaskPattern(bestMask);
            state.SetTotalBytes(version.GetTotalCodewords());
            state.SetDataBytes(capacity / 8);
            state.SetEcBytes(version.GetEcCodewordsPerBlock(level) * blocks);
            state.SetBlockCount(blocks);
            state.SetMatrix(best);
        }

        private static SessionHandle ChooseMode(string text)
        {
            bool numeric = true;
            bool alphanumeric = true;
            foreach (char c in text)
            {
                numeric &= c >= '0' && c <= '9';
                alphanumeric &= Alphanumeric.IndexOf(c) >= 0;
            }
            return numeric ? SessionHandle.Numeric : alphanumeric ? SessionHandle.Alphanumeric : SessionHandle.Byte;
        }

        private static bool IsLatin1(string text)
        {
            foreach (char c in text)
            {
                if (c > '\u00FF')
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Writes the characters of one segment from position on and returns the position after
        /// them; with bits null it only counts. Numeric packs 3 digits in 10 bits (2 in 7, 1 in 4),
        /// alphanumeric 2 characters in 11 bits (1 in 6), byte mode 8 bits a byte.
        /// </summary>
        private static int AppendPayload(FlagBitSet bits, int position, SessionHandle mode, string text, byte[] bytes)
        {
            if (mode == SessionHandle.Numeric)
            {
                for (int i = 0; i < text.Length; i += 3)
                {
                    int digits = Math.Min(3, text.Length - i);
                    position = Put(bits, position, int.Parse(text.Substring(i, digits), CultureInfo.InvariantCulture), digits * 3 + 1);
                }
            }
            else if (mode == SessionHandle.Alphanumeric)
            {
                for (int i = 0; i < text.Length; i += 2)
                {
                    position = i + 1 < text.Length ? Put(bits, position, Alphanumeric.IndexOf(text[i]) * 45 + Alphanumeric.IndexOf(text[i + 1]), 11) : Put(bits, position, Alphanumeric.IndexOf(text[i]), 6);
                }
            }
            else
            {
                foreach (byte value in bytes)
                {
                    position = Put(bits, position, value, 8);
                }
            }
            return position;
        }

        /// <summary>
        /// Writes the low count bits of value, most significant first.
        /// </summary>
        private static int Put(FlagBitSet bits, int position, int value, int count)
        {
            for (int i = count - 1; i >= 0; i--, position++)
            {
                if (bits != null && ((value >> i) & 1) != 0)
                {
                    bits.Set(position);
                }
            }
            return position;
        }

        /// <summary>
        /// Splits the data codewords into the version's blocks (the last ones one codeword longer
        /// where they do not divide evenly), adds each block's error-correction codewords and
        /// interleaves them: the data codewords column by column, then the EC codewords.
        /// </summary>
        private static SByteBuffer Interleave(FlagBitSet bits, VersionInfo version, MarkerKind level)
        {
            int dataCodewords = version.GetDataCodewords(level);
            int blocks = version.GetBlockCount(level);
            int ecCount = version.GetEcCodewordsPerBlock(level);
            int shortBlocks = blocks - dataCodewords % blocks;
            int shortLength = dataCodewords / blocks;
            GaloisField field = GaloisField.QrCodeField;
            // Generator polynomial: the product of (x - a^i) for i from 0 to ecCount - 1.
            GfPolynomial generator = field.GetOne();
            for (int i = 0; i < ecCount; i++)
            {
                generator = generator.Multiply(new GfPolynomial(field, new[] { 1, field.Exp(i) }));
            }
            int[][] data = new int[blocks][];
            int[][] ec = new int[blocks][];
            for (int b = 0, offset = 0; b < blocks; b++)
            {
                data[b] = new int[shortLength + (b < shortBlocks ? 0 : 1)];
                for (int i = 0; i < data[b].Length; i++, offset++)
                {
                    for (int j = 0; j < 8; j++)
                    {
                        data[b][i] = data[b][i] << 1 | (bits.IsSet(offset * 8 + j) ? 1 : 0);
                    }
                }
                // The EC codewords are the remainder of data(x) * x^ecCount divided by the
                // generator, written to ecCount places.
                int[] remainder = new GfPolynomial(field, data[b]).ShiftAndScale(ecCount, 1).DivideWithRemainder(generator)[1].GetCoefficients();
                ec[b] = new int[ecCount];
                Array.Copy(remainder, 0, ec[b], ecCount - remainder.Length, remainder.Length);
            }
            SByteBuffer codewords = new SByteBuffer();
            for (int i = 0; i <= shortLength; i++)
            {
                for (int b = 0; b < blocks; b++)
                {
                    if (i < data[b].Length)
                    {
                        codewords.Append(data[b][i]);
                    }
                }
            }
            for (int i = 0; i < ecCount; i++)
            {
                for (int b = 0; b < blocks; b++)
                {
                    codewords.Append(ec[b][i]);
                }
            }
            return codewords;
        }

        /// <summary>
        /// Builds the symbol for one mask: function patterns, format and version information, then
        /// the codewords in two-module columns from the bottom right, masked.
        /// </summary>
        private static CursorPosition BuildMatrix(SByteBuffer codewords, VersionInfo version, MarkerKind level, int mask)
        {
            int size = version.GetDimension();
            CursorPosition matrix = new CursorPosition(size, size);
            matrix.Clear(-1);
            PlaceFinder(matrix, 0, 0);
            PlaceFinder(matrix, size - 7, 0);
            PlaceFinder(matrix, 0, size - 7);
            // Alignment patterns go where no finder lies: their centre cell is still empty.
            int[] centers = version.GetAlignmentCenters();
            foreach (int x in centers)
            {
                foreach (int y in centers)
                {
                    if (matrix.Get(x, y) == -1)
                    {
                        for (int dy = -2; dy <= 2; dy++)
                        {
                            for (int dx = -2; dx <= 2; dx++)
                            {
                                matrix.Set(x + dx, y + dy, Math.Max(Math.Abs(dx), Math.Abs(dy)) == 1 ? 0 : 1);
                            }
                        }
                    }
                }
            }
            for (int i = 8; i < size - 8; i++)
            {
                matrix.Set(i, 6, (i + 1) % 2);
                matrix.Set(6, i, (i + 1) % 2);
            }
            matrix.Set(8, size - 8, 1);

            int format = Bch(level.GetBits() << 3 | mask, 0x537, 10) ^ 0x5412;
            for (int i = 0; i < 15; i++)
            {
                int bit = (format >> i) & 1;
                matrix.Set(8, i < 6 ? i : i < 8 ? i + 1 : size - 15 + i, bit);
                matrix.Set(i < 8 ? size - 1 - i : i == 8 ? 7 : 14 - i, 8, bit);
            }
            if (version.GetVersionNumber() >= 7)
            {
                int versionBits = Bch(version.GetVersionNumber(), 0x1F25, 12);
                for (int i = 0; i < 18; i++)
                {
                    matrix.Set(size - 11 + i % 3, i / 3, (versionBits >> i) & 1);
                    matrix.Set(i / 3, size - 11 + i % 3, (versionBits >> i) & 1);
                }
            }

            int index = 0;
            int length = codewords.GetCount() * 8;
            for (int right = size - 1; right >= 1; right -= 2)
            {
                // The vertical timing pattern takes column 6 out of the pairs.
                if (right == 6)
                {
                    right = 5;
                }
                bool upward = ((right + 1) & 2) == 0;
                for (int step = 0; step < size; step++)
                {
                    int y = upward ? size - 1 - step : step;
                    for (int x = right; x >= right - 1; x--)
                    {
                        if (matrix.Get(x, y) != -1)
                        {
                            continue;
                        }
                        // Remainder modules past the last codeword are light before masking.
                        int bit = index < length ? (codewords.GetUnsignedByte(index >> 3) >> (7 - (index & 7))) & 1 : 0;
                        index++;
                        matrix.Set(x, y, MaskPenaltyCalculator.ShouldApplyMask(mask, x, y) ? bit ^ 1 : bit);
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// A 7x7 finder pattern at (left, top) with its light separator around it, clipped to the
        /// matrix.
        /// </summary>
        private static void PlaceFinder(CursorPosition matrix, int left, int top)
        {
            for (int dy = -1; dy <= 7; dy++)
            {
                for (int dx = -1; dx <= 7; dx++)
                {
                    int x = left + dx;
                    int y = top + dy;
                    if (x >= 0 && y >= 0 && x < matrix.GetWidth() && y < matrix.GetHeight())
                    {
                        int ring = Math.Max(Math.Abs(dx - 3), Math.Abs(dy - 3));
                        matrix.Set(x, y, ring == 2 || ring == 4 ? 0 : 1);
                    }
                }
            }
        }

        /// <summary>
        /// Appends to value the remainder of value * x^degree divided by the BCH generator.
        /// </summary>
        private static int Bch(int value, int generator, int degree)
        {
            int remainder = value << degree;
            for (int i = 30; i >= degree; i--)
            {
                if (((remainder >> i) & 1) != 0)
                {
                    remainder ^= generator << (i - degree);
                }
            }
            return value << degree | remainder;
        }
    }
}
