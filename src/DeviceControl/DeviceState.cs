namespace DeviceControl
{
    [System.ComponentModel.LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
    internal sealed class DeviceState
    {
        private ErrorCorrection.SessionHandle session;

        private MarkerKinds.MarkerKind handler;

        private int version;

        private int start;

        private int channel;

        private int total;

        private int left;

        private int right;

        private int flags;

        private CursorTypes.CursorPosition cursor;

        internal ErrorCorrection.SessionHandle GetSession()
        {
            return session;
        }

        internal void SetSession(ErrorCorrection.SessionHandle value)
        {
            session = value;
        }

        internal MarkerKinds.MarkerKind GetHandler()
        {
            return handler;
        }

        internal void SetHandler(MarkerKinds.MarkerKind value)
        {
            handler = value;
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

        internal int GetStart()
        {
            return start;
        }

        internal void SetStart(int value)
        {
            start = value;
        }

        internal int GetChannel()
        {
            return channel;
        }

        internal void SetChannel(int value)
        {
            channel = value;
        }

        internal int GetTotal()
        {
            return total;
        }

        internal void SetTotal(int value)
        {
            total = value;
        }

        internal int GetLeft()
        {
            return left;
        }

        internal void SetLeft(int value)
        {
            left = value;
        }

        internal int GetRight()
        {
            return right;
        }

        internal void SetRight(int value)
        {
            right = value;
        }

        internal int GetFlags()
        {
            return flags;
        }

        internal void SetFlags(int value)
        {
            flags = value;
        }

        internal CursorTypes.CursorPosition GetCursor()
        {
            return cursor;
        }

        internal void SetCursor(CursorTypes.CursorPosition value)
        {
            cursor = value;
        }

        internal bool IsValid()
        {
            // Valid only when every field has been assigned (none still at the -1 or null
            // sentinel), the channel is in range, total equals left plus right (e.g. 3 + 5 = 8)
            // and start, cursor position and cursor anchor all coincide.
            return session != null && handler != null && version != -1 && start != -1 && channel != -1 && total != -1 && left != -1 && right != -1 && flags != -1 && IsValidChannel(channel) && total == left + right &&
                   cursor != null && start == cursor.GetPosition() && cursor.GetPosition() == cursor.GetAnchor();
        }

        internal DeviceState()
        {
            // License validation runs first, so a failed check throws before any field is
            // initialised.
            System.ComponentModel.LicenseManager.Validate(typeof(DeviceState));
            LicenseSupport.Bootstrapper.Run();
            session = null;
            handler = null;
            // The value -1 marks an unassigned counter, so real values for these fields must never
            // be -1 or IsValid treats the field as unset.
            version = -1;
            start = -1;
            channel = -1;
            total = -1;
            left = -1;
            right = -1;
            flags = -1;
            cursor = null;
        }

        static DeviceState()
        {
            Startup.Initializer.Initialize();
        }

        internal int ApplyMove(int first, int second)
        {
            // Requires a cursor to have been set; only the results 0 and 1 are accepted, and any
            // other value throws instead of being passed back to the caller.
            int result = cursor.Move(first, second);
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
            // Null session or handler appends nothing, so ToString works on a new or partly set
            // state.
            builder.Append((object)session);
            builder.Append(Resources2.StringTable.GetString(28894));
            builder.Append((object)handler);
            builder.Append(Resources2.StringTable.GetString(28940));
            builder.Append(version);
            builder.Append(Resources2.StringTable.GetString(28966));
            builder.Append(start);
            builder.Append(Resources2.StringTable.GetString(29000));
            builder.Append(channel);
            builder.Append(Resources2.StringTable.GetString(29034));
            builder.Append(total);
            builder.Append(Resources2.StringTable.GetString(29072));
            builder.Append(left);
            builder.Append(Resources2.StringTable.GetString(29108));
            builder.Append(right);
            builder.Append(Resources2.StringTable.GetString(29140));
            builder.Append(flags);
            // A null cursor gets its own text rather than calling ToString on it, which would
            // throw.
            if (cursor == null)
            {
                builder.Append(Resources2.StringTable.GetString(29174));
            }
            else
            {
                builder.Append(Resources2.StringTable.GetString(29208));
                builder.Append(cursor.ToString());
            }

            builder.Append(Resources2.StringTable.GetString(29232));
            return builder.ToString();
        }

        internal static bool IsValidChannel(int value)
        {
            // Channels run from 0 to 7 inclusive, so 8 channels; a negative value, including the
            // -1 sentinel, fails.
            return value >= 0 && value < 8;
        }
    }
}
