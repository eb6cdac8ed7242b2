namespace DeviceControl
{
    [System.ComponentModel.LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
    internal sealed class DeviceState
    {
        private ErrorCorrection.SessionHandle mode;

        private MarkerKinds.MarkerKind level;

        private int version;

        private int dimension;

        private int maskPattern;

        private int totalBytes;

        private int dataBytes;

        private int ecBytes;

        private int blockCount;

        private CursorTypes.CursorPosition matrix;

        internal ErrorCorrection.SessionHandle GetMode()
        {
            return mode;
        }

        internal void SetMode(ErrorCorrection.SessionHandle value)
        {
            mode = value;
        }

        internal MarkerKinds.MarkerKind GetLevel()
        {
            return level;
        }

        internal void SetLevel(MarkerKinds.MarkerKind value)
        {
            level = value;
        }

        internal int Version
        {
            get
            {
                return version;
            }

            set
            {
                version = value;
            }
        }

        internal int GetDimension()
        {
            return dimension;
        }

        internal void SetDimension(int value)
        {
            dimension = value;
        }

        internal int GetMaskPattern()
        {
            return maskPattern;
        }

        internal void SetMaskPattern(int value)
        {
            maskPattern = value;
        }

        internal int GetTotalBytes()
        {
            return totalBytes;
        }

        internal void SetTotalBytes(int value)
        {
            totalBytes = value;
        }

        internal int GetDataBytes()
        {
            return dataBytes;
        }

        internal void SetDataBytes(int value)
        {
            dataBytes = value;
        }

        internal int GetEcBytes()
        {
            return ecBytes;
        }

        internal void SetEcBytes(int value)
        {
            ecBytes = value;
        }

        internal int GetBlockCount()
        {
            return blockCount;
        }

        internal void SetBlockCount(int value)
        {
            blockCount = value;
        }

        internal CursorTypes.CursorPosition GetMatrix()
        {
            return matrix;
        }

        internal void SetMatrix(CursorTypes.CursorPosition value)
        {
            matrix = value;
        }

        internal bool IsValid()
        {
            // Valid only when every field has been assigned (none still at the -1 or null
            // sentinel), the mask pattern is in range, the total bytes equal data plus EC bytes
            // (e.g. 3 + 5 = 8) and the dimension, matrix width and matrix height all coincide.
            return mode != null && level != null && version != -1 && dimension != -1 && maskPattern != -1 && totalBytes != -1 && dataBytes != -1 && ecBytes != -1 && blockCount != -1 && IsValidMaskPattern(maskPattern) && totalBytes == dataBytes + ecBytes &&
                   matrix != null && dimension == matrix.GetWidth() && matrix.GetWidth() == matrix.GetHeight();
        }

        internal DeviceState()
        {
            // License validation runs first, so a failed check throws before any field is
            // initialised.
            System.ComponentModel.LicenseManager.Validate(typeof(DeviceState));
            LicenseSupport.Bootstrapper.Run();
            mode = null;
            level = null;
            // The value -1 marks an unassigned counter, so real values for these fields must never
            // be -1 or IsValid treats the field as unset.
            version = -1;
            dimension = -1;
            maskPattern = -1;
            totalBytes = -1;
            dataBytes = -1;
            ecBytes = -1;
            blockCount = -1;
            matrix = null;
        }

        static DeviceState()
        {
            Startup.Initializer.Initialize();
        }

        internal int ReadModule(int x, int y)
        {
            // Requires a matrix to have been set; only the results 0 and 1 are accepted, and any
            // other value throws instead of being passed back to the caller.
            int result = matrix.Get(x, y);
            if (result != 0 && result != 1)
            {
                throw new System.SystemException(Resources2.StringTable.GetString(28844));
            }

            return result;
        }

        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder(200);
            builder.Append(Resources2.StringTable.GetString(28866));
            builder.Append(Resources2.StringTable.GetString(28876));
            // A null mode or level appends nothing, so ToString works on a new or partly set
            // state.
            builder.Append(mode);
            builder.Append(Resources2.StringTable.GetString(28894));
            builder.Append(level);
            builder.Append(Resources2.StringTable.GetString(28940));
            builder.Append(version);
            builder.Append(Resources2.StringTable.GetString(28966));
            builder.Append(dimension);
            builder.Append(Resources2.StringTable.GetString(29000));
            builder.Append(maskPattern);
            builder.Append(Resources2.StringTable.GetString(29034));
            builder.Append(totalBytes);
            builder.Append(Resources2.StringTable.GetString(29072));
            builder.Append(dataBytes);
            builder.Append(Resources2.StringTable.GetString(29108));
            builder.Append(ecBytes);
            builder.Append(Resources2.StringTable.GetString(29140));
            builder.Append(blockCount);
            // A null matrix gets its own text rather than calling ToString on it, which would
            // throw.
            if (matrix == null)
            {
                builder.Append(Resources2.StringTable.GetString(29174));
            }
            else
            {
                builder.Append(Resources2.StringTable.GetString(29208));
                builder.Append(matrix.ToString());
            }

            builder.Append(Resources2.StringTable.GetString(29232));
            return builder.ToString();
        }

        internal static bool IsValidMaskPattern(int value)
        {
            // Mask patterns run from 0 to 7 inclusive, so 8 patterns; a negative value, including
            // the -1 sentinel, fails.
            return value >= 0 && value < 8;
        }
    }
}
