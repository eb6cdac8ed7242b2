/*
 * Reads and writes a component record shaped as an ASN.1 SEQUENCE that holds an OID name, an
 * optional BOOLEAN activity flag and a final payload element, and keeps those three parts in
 * fields. Every constructor first runs the license check through LicenseManager and the
 * bootstrapper. The public ones then fill the fields, either by parsing an element or by copying
 * another instance whose payload must be a single-child OCTET STRING. CreateRecord and ToByteArray
 * rebuild and encode the same shape, Equals and ToString work on the payload's content bytes, and
 * the OnCreated and OnLoading hooks let subclasses act after construction and supply the payload
 * on demand. Small static helpers wrap each cast and library call.
 */
namespace LicensedComponents
{
    [System.ComponentModel.LicenseProviderAttribute(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
    internal partial class LicensedComponentBase
    {
        /// <summary>
        /// Dotted OID string read from the first child of a parsed record and written back through
        /// EncodeOid; it stays null after the protected constructor until a subclass sets it.
        /// </summary>
        protected string ComponentName;
        /// <summary>
        /// True only when the parsed record carried a BOOLEAN whose first content byte is 255;
        /// CreateRecord writes that BOOLEAN back only when this is true.
        /// </summary>
        protected bool IsActive;
        /// <summary>
        /// Last child of the parsed record; GetPayload calls OnLoading while this is null, so a
        /// subclass can fill it on demand.
        /// </summary>
        protected Asn1Encoding.Asn1Element Payload;
        /// <summary>
        /// Constructor for subclasses: runs the same license checks as the public ones but leaves
        /// name and payload unset and the flag false, and does not call OnCreated.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected LicensedComponentBase()
        {
            // LicenseManager.Validate throws LicenseException when the provider named in the class
            // attribute grants no license, so nothing below runs for an unlicensed caller.
            System.ComponentModel.LicenseManager.Validate(typeof(LicensedComponentBase));
            LicenseSupport.Bootstrapper.Initialize();
            CheckLicense();
            IsActive = false;
        }
        /// <summary>
        /// Parses a SEQUENCE of at least two children: an OID, an optional BOOLEAN, and the payload
        /// as the last child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LicensedComponentBase(Asn1Encoding.Asn1Element element)
        {
            System.ComponentModel.LicenseManager.Validate(typeof(LicensedComponentBase));
            LicenseSupport.Bootstrapper.Initialize();
            CheckLicense();
            // 48 is the ASN.1 SEQUENCE tag, and the child-count check follows, so child 0 is read
            // only after both checks pass.
            if (GetTag(element) != 48)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35554));
            }
            if (GetChildCount(element) < 2)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35554));
            }
            // Tag 6 is OBJECT IDENTIFIER; DecodeOid turns it into its dotted string.
            if (GetTag(GetChild(element, 0)) != 6)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35606));
            }
            ComponentName = (string)DecodeOid(GetChild(element, 0));
            // A second child that is not a BOOLEAN leaves the flag false; a BOOLEAN with empty
            // content throws IndexOutOfRangeException on the [0] read.
            IsActive = GetTag(GetChild(element, 1)) == 1 && ((byte[])GetRawBytes(GetChild(element, 1)))[0] == 255;
            // Payload is always the last child: for OID, BOOLEAN, X it is X, but for a two-child
            // record whose second child is the BOOLEAN, that same BOOLEAN also becomes the
            // payload.
            Payload = (Asn1Encoding.Asn1Element)GetChild(element, GetChildCount(element) - 1);
            // OnCreated runs last, after all three fields are set, so overrides can read them.
            InvokeOnCreated(this);
        }
        /// <summary>
        /// Copy constructor: accepts only a source whose payload, after any OnLoading fill, has tag
        /// 4 (OCTET STRING) and exactly one child.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public LicensedComponentBase(LicensedComponentBase source)
        {
            System.ComponentModel.LicenseManager.Validate(typeof(LicensedComponentBase));
            LicenseSupport.Bootstrapper.Initialize();
            CheckLicense();
            if (source == null)
            {
                throw new System.ArgumentNullException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35658));
            }
            // GetPayloadOf goes through GetPayload, so this first call may run the source's
            // OnLoading; the later checks then see the filled payload.
            if (GetPayloadOf(source) == null)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35680));
            }
            if (GetTag(GetPayloadOf(source)) != 4)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35680));
            }
            if (GetChildCount(GetPayloadOf(source)) != 1)
            {
                throw new System.ArgumentException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35680));
            }
            // Copies the source's field values as they stand; the payload element is assigned
            // directly rather than rebuilt.
            ComponentName = (string)GetNameOf(source);
            IsActive = GetIsActiveOf(source);
            Payload = (Asn1Encoding.Asn1Element)GetPayloadOf(source);
            InvokeOnCreated(this);
        }
        /// <summary>
        /// Hook called at the end of the element and copy constructors; empty here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnCreated()
        {
        }
        /// <summary>
        /// Hook called by CreateRecord before the payload is appended and by GetPayload when the
        /// payload is null; empty here.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected virtual void OnLoading()
        {
        }
        /// <summary>
        /// Builds SEQUENCE { OID, BOOLEAN 255 only if active, payload }, the shape the element
        /// constructor reads back; an inactive component yields just two children.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public Asn1Encoding.Asn1Element CreateRecord()
        {
            Asn1Encoding.Asn1Element record = new Asn1Encoding.Asn1Element((byte)48);
            AddChild(record, EncodeOid(ComponentName));
            if (IsActive)
            {
                AddChild(record, new Asn1Encoding.Asn1Element((byte)1, new byte[]
                {
                    (byte)255
                }));
            }
            // OnLoading runs before Payload is read on the next line, so an override can replace
            // it in time to be included.
            InvokeOnLoading(this);
            AddChild(record, Payload);
            return record;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public string GetComponentName()
        {
            return ComponentName;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public bool GetIsActive()
        {
            return IsActive;
        }
        /// <summary>
        /// Changes only the flag; the next CreateRecord adds or drops the BOOLEAN accordingly.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetIsActive(bool value)
        {
            IsActive = value;
        }
        /// <summary>
        /// Virtual so subclasses can present a different name; Equals and GetHashCode still use the
        /// ComponentName field.
        /// </summary>
        public virtual string Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return ComponentName;
            }
        }
        /// <summary>
        /// Lazy load: a null payload gives OnLoading one chance to set it, and the result can still
        /// be null if the hook leaves it unset.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public Asn1Encoding.Asn1Element GetPayload()
        {
            if (Payload == null)
            {
                InvokeOnLoading(this);
            }
            return Payload;
        }
        /// <summary>
        /// Equal means the same flag, the same name by ordinal string comparison, and identical
        /// payload content bytes; both payloads must be non-null or GetRawBytes throws.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            LicensedComponentBase other = obj as LicensedComponentBase;
            if (other == null)
            {
                return false;
            }
            if (IsActive != other.IsActive)
            {
                return false;
            }
            if (NamesDiffer(ComponentName, other.ComponentName))
            {
                return false;
            }
            // Payloads of different content length are unequal without comparing their bytes.
            byte[] mine = (byte[])GetRawBytes(Payload), theirs = (byte[])GetRawBytes(other.Payload);
            if (mine.Length != theirs.Length)
            {
                return false;
            }
            // For example, contents {1,2,3} and {1,2,4} pass the length test and fail at index 2.
            for (int index = 0; index < mine.Length; index++)
            {
                if (mine[index] != theirs[index])
                {
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Encodes the record from CreateRecord, so OnLoading runs on every call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public byte[] ToByteArray()
        {
            return (byte[])ExportBytes(CreateRecord());
        }
        /// <summary>
        /// Hashes only the name, which stays consistent with Equals because equal instances have
        /// equal names; throws NullReferenceException while ComponentName is null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHashCode()
        {
            return HashOfName(ComponentName);
        }
        /// <summary>
        /// Writes one line for up to eight payload bytes from start: eight columns of formatted
        /// byte text, then a separator, then a character view of the same bytes, then a newline.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendHexLine(System.Text.StringBuilder builder, int count, int start)
        {
            byte[] bytes = (byte[])GetRawBytes(Payload);
            int offset = start;
            for (int column = 0; column < 8; column++)
            {
                // Columns past count get a fixed string instead of a byte, so every line has eight
                // columns.
                if (column < count)
                {
                    AppendText(builder, bytes[offset++].ToString(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35732), (System.IFormatProvider)GetInvariantCulture()));
                    AppendText(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35740));
                }
                else
                {
                    AppendText(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35746));
                }
            }
            AppendText(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35756));
            offset = start;
            for (int index = 0; index < count; index++)
            {
                byte value = bytes[offset++];
                // Bytes 32 and above become the char with the same code through Convert.ToChar, so
                // 65 shows as 'A' and 200 as 'È'; lower control bytes print a fixed string
                // instead.
                if (value >= 32)
                {
                    AppendChar(builder, ByteToChar(value));
                }
                else
                {
                    AppendText(builder, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(35764));
                }
            }
            AppendText(builder, GetNewLine());
        }
        /// <summary>
        /// Splits the payload into eight-byte lines: for a 20-byte payload fullLines is 20 &gt;&gt;
        /// 3 = 2 and remainder is 20 - 16 = 4, giving two full lines and one line with four bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            int fullLines = GetLength(Payload) >> 3;
            int remainder = GetLength(Payload) - (fullLines << 3);
            int offset = 0;
            for (int line = 0; line < fullLines; line++)
            {
                AppendHexLine(builder, 8, offset);
                offset += 8;
            }
            // Runs even when remainder is 0, so a 16-byte payload ends with a line made only of
            // empty columns and the separator.
            AppendHexLine(builder, remainder, offset);
            return (string)BuilderToString(builder);
        }
        /// <summary>
        /// Static entry that repeats the bootstrap; every constructor calls it right after its own
        /// Initialize call.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void CheckLicense()
        {
            LicenseSupport.Bootstrapper.Initialize();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static byte GetTag(object element)
        {
            return ((Asn1Encoding.Asn1Element)element).Tag;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetChildCount(object element)
        {
            return ((Asn1Encoding.Asn1Element)element).ChildCount;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetChild(object element, int index)
        {
            return ((Asn1Encoding.Asn1Element)element)[index];
        }
        /// <summary>
        /// Re-encodes the element to bytes and parses them with Mono.Security's ASN1, so that
        /// ASN1Convert.ToOid can return the dotted string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object DecodeOid(object element)
        {
            return Mono.Security.ASN1Convert.ToOid(new Mono.Security.ASN1(((Asn1Encoding.Asn1Element)element).Encode()));
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetRawBytes(object element)
        {
            return ((Asn1Encoding.Asn1Element)element).Content;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeOnCreated(object component)
        {
            ((LicensedComponentBase)component).OnCreated();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetPayloadOf(object component)
        {
            return ((LicensedComponentBase)component).GetPayload();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNameOf(object component)
        {
            return ((LicensedComponentBase)component).GetComponentName();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool GetIsActiveOf(object component)
        {
            return ((LicensedComponentBase)component).GetIsActive();
        }
        /// <summary>
        /// Inverse of DecodeOid: ASN1Convert.FromOid builds the encoded OID, and its bytes seed a
        /// new element.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object EncodeOid(object oid)
        {
            return new Asn1Encoding.Asn1Element(Mono.Security.ASN1Convert.FromOid((string)oid).GetBytes());
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AddChild(object parent, object child)
        {
            return ((Asn1Encoding.Asn1Element)parent).AddChild((Asn1Encoding.Asn1Element)child);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void InvokeOnLoading(object component)
        {
            ((LicensedComponentBase)component).OnLoading();
        }
        /// <summary>
        /// String inequality compares characters ordinally, and two null names count as equal.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool NamesDiffer(object first, object second)
        {
            return (string)first != (string)second;
        }
        /// <summary>
        /// ToString uses this for its line counts while AppendHexLine indexes Content, so both must
        /// describe the same bytes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int GetLength(object element)
        {
            return ((Asn1Encoding.Asn1Element)element).ContentLength;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object ExportBytes(object element)
        {
            return ((Asn1Encoding.Asn1Element)element).Encode();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static int HashOfName(object name)
        {
            return ((string)name).GetHashCode();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetInvariantCulture()
        {
            return System.Globalization.CultureInfo.InvariantCulture;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AppendText(object builder, object text)
        {
            return ((System.Text.StringBuilder)builder).Append((string)text);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static char ByteToChar(byte value)
        {
            return System.Convert.ToChar(value);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object AppendChar(object builder, char ch)
        {
            return ((System.Text.StringBuilder)builder).Append(ch);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object GetNewLine()
        {
            return System.Environment.NewLine;
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static object BuilderToString(object builder)
        {
            return ((System.Text.StringBuilder)builder).ToString();
        }
        /// <summary>
        /// The runtime runs this once, before the first instance or static member is used, so
        /// Startup initialization comes before every license check above.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static LicensedComponentBase()
        {
            Startup.Initializer.Initialize();
        }
    }
}
