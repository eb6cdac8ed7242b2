namespace SignalTuning
{
    using BaseLibrary;
    using Resources2;
    using System;
    using System.Data;
    using System.Runtime.CompilerServices;
    using TextScanning;

    /// <summary>
    /// Holds bar code settings read from label commands: module width (1 to 10), wide-to-narrow
    /// ratio (2.0 to 3.0), a bar height capped at 3200, and an optional fixed ratio that overrides
    /// the table.
    /// </summary>
    internal class SignalTuner : ProcessorBase
    {
        private static float baseLabelGap;
        private static float[] moduleSpacings;
        private static float[] labelGaps;
        private static int barHeight;
        private static float moduleWidth;
        private static float[,] ratioTable;
        internal static float FixedRatio;
        private static float ratio;

        static SignalTuner()
        {
            baseLabelGap = 0f;
            moduleSpacings = new float[11];
            labelGaps = new float[11];
            barHeight = 10;
            moduleWidth = 2f;
            // Rows follow the ratio in tenths from 2.0 (row 0) to 3.0 (row 10). Columns follow the
            // module width from 1 (column 0) to 10 (column 9). Each cell is the ratio used for that pair.
            ratioTable = new float[,]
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
            // Zero means no fixed ratio, so GetRatio falls back to the table.
            FixedRatio = 0f;
            ratio = 3f;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetBaseLabelGap()
        {
            return baseLabelGap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBaseLabelGap(float value)
        {
            baseLabelGap = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float[] GetModuleSpacings()
        {
            return moduleSpacings;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float[] GetLabelGaps()
        {
            return labelGaps;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static int GetBarHeight()
        {
            return barHeight;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetBarHeight(int value)
        {
            barHeight = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetModuleWidth()
        {
            return moduleWidth;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetModuleWidth(float value)
        {
            moduleWidth = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static float GetRatio()
        {
            // A positive fixed ratio always wins over the table lookup.
            if (FixedRatio > 0f)
            {
                return FixedRatio;
            }
            // For example, ratio 2.5 and module width 4 give row 25 - 20 = 5 and column 3, which is
            // 2.5. The ratio must stay within 2.0 to 3.0 and the width within 1 to 10, or the index
            // falls outside the table and throws.
            return ratioTable[((int)(ratio * 10f)) - 20, ((int)GetModuleWidth()) - 1];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetRatio(float value)
        {
            ratio = value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetModuleSpacings(params float[] values)
        {
            // Slot 0 is never written, so at most Length - 1 values fit. That is 10 for the
            // default arrays.
            if ((moduleSpacings.Length - 1) < values.Length)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < values.Length; i++)
            {
                // Values are stored from index 1 onward, shifted by one from the argument order.
                moduleSpacings[i + 1] = values[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SetLabelGaps(params float[] values)
        {
            if ((labelGaps.Length - 1) < values.Length)
            {
                throw new ArgumentException();
            }
            for (int i = 0; i < values.Length; i++)
            {
                labelGaps[i + 1] = values[i];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Processing(object text)
        {
            try
            {
                string parameters = string.Empty;
                // A null argument means the parameters are read from the shared label code up to
                // the separator, which moves the read position.
                if (text != null)
                {
                    parameters = (string)text;
                }
                else
                {
                    parameters = ScanContext.ReadUntil(ScanContext.Separator);
                }
                string[] fields = parameters.Split(new char[] { ',' });
                // Empty or blank fields leave the current setting unchanged, so a command can set
                // the later fields alone.
                if ((fields.Length > 0) && (fields[0].Trim().Length > 0))
                {
                    // Rounds half away from zero, so 2.5 becomes 3, and keeps the result within 1
                    // to 10, the columns GetRatio reads.
                    SetModuleWidth((float)System.Math.Max(1.0, System.Math.Min(10.0, System.Math.Round(Convert.ToSingle(fields[0], ScanContext.GetCulture()), 0, MidpointRounding.AwayFromZero))));
                }
                if ((fields.Length > 1) && (fields[1].Trim().Length > 0))
                {
                    // A field containing this marker sets a fixed ratio from the text before the
                    // first colon. Otherwise the field is taken as the ratio.
                    if (fields[1].IndexOf(StringTable.GetString(0x1f40)) >= 0)
                    {
                        FixedRatio = Convert.ToSingle(fields[1].Split(new char[] { ':' })[0], ScanContext.GetCulture());
                    }
                    else
                    {
                        // Clamped to 2.0 to 3.0, the range the rate table rows cover.
                        SetRatio(System.Math.Min(3f, System.Math.Max(2f, Convert.ToSingle(fields[1], ScanContext.GetCulture()))));
                    }
                }
                if ((fields.Length > 2) && (fields[2].Trim().Length > 0))
                {
                    // Capped at 3200. Negative values pass through unchanged.
                    SetBarHeight(System.Math.Min(3200, Convert.ToInt32(fields[2], ScanContext.GetCulture())));
                }
            }
            catch (Exception exception)
            {
                throw exception;
            }
        }
    }
}
