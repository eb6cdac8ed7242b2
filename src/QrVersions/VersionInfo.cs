namespace QrVersions
{
    /// <summary>
    /// One QR Code version (1 to 40) with its error-correction block structure, after ISO/IEC
    /// 18004 tables 1 and 9. Levels are indexed by MarkerKind's code: L 0, M 1, Q 2, H 3.
    /// </summary>
    internal sealed class VersionInfo
    {
        /// <summary>
        /// Error-correction codewords per block, one row per level, versions 1 to 40.
        /// </summary>
        private static readonly int[][] ecCodewordsPerBlock =
        {
            new[] { 7, 10, 15, 20, 26, 18, 20, 24, 30, 18, 20, 24, 26, 30, 22, 24, 28, 30, 28, 28, 28, 28, 30, 30, 26, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new[] { 10, 16, 26, 18, 24, 16, 18, 22, 22, 26, 30, 22, 22, 24, 24, 28, 28, 26, 26, 26, 26, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28, 28 },
            new[] { 13, 22, 18, 26, 18, 24, 18, 22, 20, 24, 28, 26, 24, 20, 30, 24, 28, 28, 26, 30, 28, 30, 30, 30, 30, 28, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 },
            new[] { 17, 28, 22, 16, 22, 28, 26, 26, 24, 28, 24, 28, 22, 24, 24, 30, 28, 28, 26, 28, 30, 24, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30 }
        };

        /// <summary>
        /// Number of error-correction blocks, one row per level, versions 1 to 40. Where the data
        /// codewords do not divide evenly, the last blocks hold one data codeword more.
        /// </summary>
        private static readonly int[][] blockCounts =
        {
            new[] { 1, 1, 1, 1, 1, 2, 2, 2, 2, 4, 4, 4, 4, 4, 6, 6, 6, 6, 7, 8, 8, 9, 9, 10, 12, 12, 12, 13, 14, 15, 16, 17, 18, 19, 19, 20, 21, 22, 24, 25 },
            new[] { 1, 1, 1, 2, 2, 4, 4, 4, 5, 5, 5, 8, 9, 9, 10, 10, 11, 13, 14, 16, 17, 17, 18, 20, 21, 23, 25, 26, 28, 29, 31, 33, 35, 37, 38, 40, 43, 45, 47, 49 },
            new[] { 1, 1, 2, 2, 4, 4, 6, 6, 8, 8, 8, 10, 12, 16, 12, 17, 16, 18, 21, 20, 23, 23, 25, 27, 29, 34, 34, 35, 38, 40, 43, 45, 48, 51, 53, 56, 59, 62, 65, 68 },
            new[] { 1, 1, 2, 4, 4, 4, 5, 6, 8, 8, 11, 11, 16, 16, 18, 16, 19, 21, 25, 25, 25, 34, 30, 32, 35, 37, 40, 42, 45, 48, 51, 54, 57, 60, 63, 66, 70, 74, 77, 81 }
        };

        private readonly int versionNumber;

        /// <summary>
        /// Valid numbers are 1 to 40; the table getters throw IndexOutOfRangeException for others.
        /// </summary>
        internal VersionInfo(int number)
        {
            versionNumber = number;
        }

        internal int GetVersionNumber()
        {
            return versionNumber;
        }

        internal int GetDimension()
        {
            return 17 + 4 * versionNumber;
        }

        /// <summary>
        /// Codewords of the symbol: the modules left by the function patterns, in whole bytes (26
        /// for version 1, 3706 for version 40); the rest are remainder bits.
        /// </summary>
        internal int GetTotalCodewords()
        {
            int modules = (16 * versionNumber + 128) * versionNumber + 64;
            if (versionNumber >= 2)
            {
                int alignments = versionNumber / 7 + 2;
                modules -= (25 * alignments - 10) * alignments - 55;
            }
            if (versionNumber >= 7)
            {
                modules -= 36;
            }
            return modules / 8;
        }

        internal int GetEcCodewordsPerBlock(MarkerKinds.MarkerKind level)
        {
            return ecCodewordsPerBlock[level.GetCode()][versionNumber - 1];
        }

        internal int GetBlockCount(MarkerKinds.MarkerKind level)
        {
            return blockCounts[level.GetCode()][versionNumber - 1];
        }

        internal int GetDataCodewords(MarkerKinds.MarkerKind level)
        {
            return GetTotalCodewords() - GetEcCodewordsPerBlock(level) * GetBlockCount(level);
        }

        /// <summary>
        /// Row and column centres of the alignment patterns (ISO/IEC 18004 annex E): 6, then evenly
        /// spaced up to size - 7 by an even step; version 1 has none.
        /// </summary>
        internal int[] GetAlignmentCenters()
        {
            if (versionNumber == 1)
            {
                return new int[0];
            }
            int count = versionNumber / 7 + 2;
            int step = versionNumber == 32 ? 26 : (versionNumber * 4 + count * 2 + 1) / (count * 2 - 2) * 2;
            int[] centers = new int[count];
            centers[0] = 6;
            for (int i = count - 1, position = GetDimension() - 7; i >= 1; i--, position -= step)
            {
                centers[i] = position;
            }
            return centers;
        }
    }
}
