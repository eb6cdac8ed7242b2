namespace SignalTuning
{
    using BaseLibrary;
    using Resources2;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using TextScanning;

    /// <summary>
    /// Holds bar code settings read from label commands: bar depth (1 to 10), wide-to-narrow scale
    /// (2.0 to 3.0), a count capped at 3200, and an optional fixed ratio that overrides the table.
    /// </summary>
    internal class SignalTuner : ProcessorBase
    {
        private static float level;
        private static float[] valuesA;
        private static float[] valuesB;
        private static int count;
        private static float depth;
        private static float[,] rateTable;
        internal static float FixedRate;
        private static float scale;

        static SignalTuner()
        {
            level = 0f;
            valuesA = new float[11];
            valuesB = new float[11];
            count = 10;
            depth = 2f;
            // Rows follow the scale in tenths from 2.0 (row 0) to 3.0 (row 10). Columns follow the
            // depth from 1 (column 0) to 10 (column 9). Each cell is the ratio used for that pair.
            rateTable = new float[,]
            {
                { 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f },
                { 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2f, 2.1f },
                { 2f, 2f, 2f, 2.1f, 2.2f, 2.16f, 2.1f, 2.12f, 2.1f, 2.2f },
                { 2f, 2f, 2.3f, 2.25f, 2.2f, 2.16f, 2.28f, 2.25f, 2.2f, 2.3f },
                { 2f, 2f, 2.3f, 2.25f, 2.4f, 2.3f, 2.28f, 2.37f, 2.3f, 2.4f },
                { 2f, 2.5f, 2.3f, 2.5f, 2.4f, 2.5f, 2.4f, 2.5f, 2.4f, 2.5f },
                { 2f, 2.5f, 2.3f, 2.5f, 2.6f, 2.5f, 2.57f, 2.5f, 2.5f, 2.6f },
                { 2f, 2.5f, 2.6f, 2.5f, 2.6f, 2.6f, 2.57f, 2.65f, 2.6f, 2.7f },
                { 2f, 2.5f, 2.6f, 2.75f, 2.8f, 2.6f, 2.7f, 2.75f, 2.7f, 2.8f },
                { 2f, 2.5f, 2.6f, 2.75f, 2.8f, 2.8f, 2.85f, 2.87f, 2.8f, 2.9f },
                { 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f, 3f }
            };
            // Zero means no fixed ratio, so GetRate falls back to the table.
            FixedRate = 0f;
            scale = 3f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetLevel()
        {
            return level;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLevel(float c)
        {
            level = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float[] GetValuesA()
        {
            return valuesA;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float[] GetValuesB()
        {
            return valuesB;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetCount()
        {
            return count;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetCount(int c)
        {
            count = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetDepth()
        {
            return depth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetDepth(float c)
        {
            depth = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetRate()
        {
            // A positive fixed ratio always wins over the table lookup.
            if (FixedRate > 0f)
            {
                return FixedRate;
            }
            // For example, scale 2.5 and depth 4 give row 25 - 20 = 5 and column 3, which is 2.5.
            // Scale must stay within 2.0 to 3.0 and depth within 1 to 10, or the index falls
            // outside the table and throws.
            return rateTable[((int)(scale * 10f)) - 0x14, ((int)GetDepth()) - 1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetScale(float c)
        {
            scale = c;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetValuesA(params float[] pValues)
        {
            // Slot 0 is never written, so at most Length - 1 values fit. That is 10 for the
            // default arrays.
            if ((valuesA.Length - 1) < pValues.Length)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < pValues.Length; i++)
            {
                // Values are stored from index 1 onward, shifted by one from the argument order.
                valuesA[i + 1] = pValues[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetValuesB(params float[] pValues)
        {
            if ((valuesB.Length - 1) < pValues.Length)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < pValues.Length; i++)
            {
                valuesB[i + 1] = pValues[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object c)
        {
            try
            {
                string str = string.Empty;
                // A null argument means the parameters are read from the shared label code up to
                // the separator, which moves the read position.
                if (c != null)
                {
                    str = (string)c;
                }
                else
                {
                    str = ScanContext.ReadUntil(ScanContext.Separator);
                }
                string[] strArray = str.Split(new char[] { ',' });
                // Empty or blank fields leave the current setting unchanged, so a command can set
                // the later fields alone.
                if ((strArray.Length > 0) && (strArray[0].Trim().Length > 0))
                {
                    // Rounds half away from zero, so 2.5 becomes 3, and keeps the result within 1
                    // to 10, the columns GetRate reads.
                    SetDepth((float)System.Math.Max((double)1.0, System.Math.Min((double)10.0, System.Math.Round((double)Convert.ToSingle(strArray[0], ScanContext.GetCulture()), 0, MidpointRounding.AwayFromZero))));
                }
                if ((strArray.Length > 1) && (strArray[1].Trim().Length > 0))
                {
                    // A field containing this marker sets a fixed ratio from the text before the
                    // first colon. Otherwise the field is taken as the scale.
                    if (strArray[1].IndexOf(StringTable.GetString(0x1f40)) >= 0)
                    {
                        FixedRate = Convert.ToSingle(strArray[1].Split(new char[] { ':' })[0], ScanContext.GetCulture());
                    }
                    else
                    {
                        // Clamped to 2.0 to 3.0, the range the rate table rows cover.
                        SetScale((float)System.Math.Min((float)3f, (float)System.Math.Max((float)2f, (float)Convert.ToSingle(strArray[1], ScanContext.GetCulture()))));
                    }
                }
                if ((strArray.Length > 2) && (strArray[2].Trim().Length > 0))
                {
                    // Capped at 3200. Negative values pass through unchanged.
                    SetCount(System.Math.Min(0xc80, Convert.ToInt32(strArray[2], ScanContext.GetCulture())));
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
