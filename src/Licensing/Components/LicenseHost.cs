/*
 * Builds ASN.1 name attributes. Each nested value class fixes an object identifier, a length limit
 * and sometimes a string tag, and the shared base turns its text into a SEQUENCE that holds the
 * encoded OID followed by a string element. Setting Value enforces the limit. Node, Encode and
 * EncodeWithTag build a new element tree on every call. A tag byte of 255 means the tag is chosen
 * from the text at that moment. Every instance constructor reaches LicenseManager.Validate before
 * any field is set, so a failed license check stops construction.
 */
using AsnLicensing;
using Asn1Encoding;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
namespace Licensing.Components
{
    [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
    internal partial class LicenseHost
    {
        /// <summary>
        /// The license check comes first, so if LicenseManager.Validate throws, no instance is
        /// produced. Both later calls reach the same Bootstrapper.Initialize, once directly and
        /// once through ValidateHost.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseHost()
        {
            LicenseManager.Validate(typeof(LicenseHost));
            LicenseSupport.Bootstrapper.Initialize();
            ValidateHost();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ValidateHost()
        {
            LicenseSupport.Bootstrapper.Initialize();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysTrue()
        {
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool AlwaysFalse()
        {
            return false;
        }

        /// <summary>
        /// The runtime runs this once, before the first instance or static member is used, so the
        /// startup initializer has run before any instance constructor's license check.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenseHost()
        {
            Startup.Initializer.Initialize();
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public abstract partial class StringValueBase
        {
            /// <summary>
            /// Dotted identifier stored as given and parsed only when a node is built, so a
            /// malformed value surfaces from Node or Encode, not from the constructor.
            /// </summary>
            private string objectId;
            /// <summary>
            /// Stays null until Value is set, and the encoding paths then treat it as empty.
            /// </summary>
            private string text;
            /// <summary>
            /// Limit in UTF-16 code units checked by the Value setter. int.MaxValue means the check
            /// can never fail.
            /// </summary>
            private int maxLength;
            /// <summary>
            /// Tag used by Node and Encode. 255 means no fixed tag, so BuildNode chooses one from
            /// the text each time.
            /// </summary>
            private byte defaultTag;
            /// <summary>
            /// Leaves the tag at the 255 sentinel, so the string type follows the current text on
            /// every encode.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected StringValueBase(string objectId,int maxLength)
            {
                LicenseManager.Validate(typeof(StringValueBase));
                LicenseSupport.Bootstrapper.Initialize();
                ValidateLicense();
                this.objectId = objectId;
                this.maxLength = maxLength;
                defaultTag = 255;
            }
            /// <summary>
            /// Fixes the tag for Node and Encode. Derived types pass 19 for PrintableString or 22
            /// for IA5String, and EncodeWithTag can still override it per call.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            protected StringValueBase(string objectId,int maxLength,byte tag)
            {
                LicenseManager.Validate(typeof(StringValueBase));
                LicenseSupport.Bootstrapper.Initialize();
                ValidateLicense();
                this.objectId = objectId;
                this.maxLength = maxLength;
                defaultTag = tag;
            }

            public string Value
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return text;
                }
                [MethodImpl(MethodImplOptions.NoInlining)]
                set
                {
                    // Null skips the check and is stored. Length counts UTF-16 code units, so with
                    // a limit of 2, "US" passes and "USA" throws. When the setter throws, the
                    // previous text is kept.
                    if (value != null && GetLength(value) > maxLength)
                    {
                        // The message template is looked up by numeric id, then formatted with
                        // maxLength as its only argument.
                        string message = ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(34782);
                        throw new FormatException((string)FormatMessage(message,maxLength));
                    }
                    text = value;
                }
            }
            /// <summary>
            /// Returns a newly built tree on each read, so changing the returned node never alters
            /// this object, and later changes to Value show up on the next read.
            /// </summary>
            public Asn1Element Node
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get
                {
                    return BuildDefaultNode();
                }
            }
            /// <summary>
            /// Produces a SEQUENCE (tag 48) whose first child is the OID and whose second child is
            /// the text. The tag passed in takes precedence over defaultTag.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal Asn1Element BuildNode(byte tag)
            {
                byte stringTag = tag;
                // 255 is the auto-detect sentinel; any other value is used unchanged.
                if (stringTag == 255)
                {
                    stringTag = DetectStringTag();
                }
                Asn1Element node = new Asn1Element((byte)48);
                AppendChild(node,ConvertObjectId(objectId));
                // Only 19 and 22 (ASCII bytes) and 30 (big-endian UTF-16) add a value child; any
                // other tag leaves only the OID in the sequence. For "abc", tag 19 yields three
                // value bytes and tag 30 yields six. With 19 or 22, Encoding.ASCII writes '?' in
                // place of any character above 127.
                switch (stringTag)
                {
                    case 19:
                        AppendChild(node,new Asn1Element((byte)19,(byte[])GetEncodedBytes(GetAsciiEncoding(),text)));
                        break;
                    case 22:
                        AppendChild(node,new Asn1Element((byte)22,(byte[])GetEncodedBytes(GetAsciiEncoding(),text)));
                        break;
                    case 30:
                        AppendChild(node,new Asn1Element((byte)30,(byte[])GetEncodedBytes(GetUnicodeEncoding(),text)));
                        break;
                }
                return node;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal Asn1Element BuildDefaultNode()
            {
                return BuildNode(defaultTag);
            }
            /// <summary>
            /// Uses a per-call tag and leaves defaultTag unchanged. Passing 255 forces detection
            /// even on types that have a fixed tag.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] EncodeWithTag(byte tag)
            {
                return (byte[])ExtractBytes(BuildNode(tag));
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Encode()
            {
                return (byte[])ExtractBytes(BuildDefaultNode());
            }
            /// <summary>
            /// Scans left to right and returns 30 at the first '@', '_' or character above 127; for
            /// "john_doe" the scan stops at index 4. If none is found, including for empty or null
            /// text, it returns 19.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            private byte DetectStringTag()
            {
                // The loop reads the field once into a local, so the scan runs over a single
                // string. Null text scans as empty.
                string current = text ?? string.Empty;
                for (int i = 0; i < GetLength(current); i++)
                {
                    char ch = GetCharAt(current,i);
                    if (ch == '@' || ch == '_' || ch > 127)
                    {
                        return 30;
                    }
                }
                return 19;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ValidateLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTrue()
            {
                return true;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsFalse()
            {
                return false;
            }
            /// <summary>
            /// Casts to string, so a non-string argument throws InvalidCastException and null
            /// throws NullReferenceException. Callers test for null or replace it first.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static int GetLength(object text)
            {
                return ((string)text).Length;
            }
            /// <summary>
            /// One-argument string.Format. A null format throws ArgumentNullException.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object FormatMessage(object format,object argument)
            {
                return string.Format((string)format,argument);
            }
            /// <summary>
            /// Mono.Security's ASN1Convert.FromOid encodes the dotted OID, and those bytes are
            /// wrapped in a new Asn1Element.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ConvertObjectId(object objectId)
            {
                return new Asn1Element(Mono.Security.ASN1Convert.FromOid((string)objectId).GetBytes());
            }
            /// <summary>
            /// Returns whatever AddChild returns; BuildNode ignores that result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object AppendChild(object parent,object child)
            {
                return ((Asn1Element)parent).AddChild((Asn1Element)child);
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetAsciiEncoding()
            {
                return System.Text.Encoding.ASCII;
            }
            /// <summary>
            /// Output size depends on the encoding passed in: one byte per char for ASCII, two for
            /// big-endian UTF-16.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetEncodedBytes(object encoding,object text)
            {
                // Null text encodes as an empty string.
                return ((System.Text.Encoding)encoding).GetBytes((string)text ?? string.Empty);
            }
            /// <summary>
            /// BMPString content is big-endian UTF-16. Encoding.Unicode would swap every byte pair.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object GetUnicodeEncoding()
            {
                return System.Text.Encoding.BigEndianUnicode;
            }
            /// <summary>
            /// Every public encoding path ends here, turning the finished tree into bytes through
            /// Asn1Element.Encode.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static object ExtractBytes(object element)
            {
                return ((Asn1Element)element).Encode();
            }
            /// <summary>
            /// An index outside 0..Length-1 throws IndexOutOfRangeException. DetectStringTag keeps
            /// its index below the length.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static char GetCharAt(object text,int index)
            {
                return ((string)text)[index];
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            static StringValueBase()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class TextValue : StringValueBase
        {
            public TextValue() : base("2.5.4.41", 32768) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureTextLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTextLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTextUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static TextValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class NumberValue : StringValueBase
        {
            public NumberValue() : base("2.5.4.3", 64) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureNumberLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNumberLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNumberUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static NumberValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class BinaryValue : StringValueBase
        {
            public BinaryValue() : base("2.5.4.5", 64, 19) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureBinaryLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsBinaryLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsBinaryUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static BinaryValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class IntegerValue : StringValueBase
        {
            public IntegerValue() : base("2.5.4.7", 128) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureIntegerLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsIntegerLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsIntegerUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static IntegerValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class BooleanValue : StringValueBase
        {
            public BooleanValue() : base("2.5.4.8", 128) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureBooleanLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsBooleanLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsBooleanUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static BooleanValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class DecimalValue : StringValueBase
        {
            public DecimalValue() : base("2.5.4.10", 64) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureDecimalLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDecimalLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDecimalUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static DecimalValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class GuidValue : StringValueBase
        {
            public GuidValue() : base("2.5.4.11", 64) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureGuidLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsGuidLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsGuidUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static GuidValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class DateValue : StringValueBase
        {
            /// <summary>
            /// OID 1.2.840.113549.1.9.1 (emailAddress) with a fixed IA5String tag, so the '@' that
            /// would otherwise force BMPString is written as one ASCII byte.
            /// </summary>
            public DateValue() : base("1.2.840.113549.1.9.1", 128, 22) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureDateLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDateLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsDateUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static DateValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class TimeValue : StringValueBase
        {
            /// <summary>
            /// OID 0.9.2342.19200300.100.1.25 (domainComponent) as IA5String. The int.MaxValue
            /// limit means the setter never rejects a length.
            /// </summary>
            public TimeValue() : base("0.9.2342.19200300.100.1.25", 2147483647, 22) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureTimeLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTimeLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsTimeUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static TimeValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class ObjectIdValue : StringValueBase
        {
            /// <summary>
            /// OID 0.9.2342.19200300.100.1.1 (userid) with up to 256 units; the tag is chosen from
            /// the text.
            /// </summary>
            public ObjectIdValue() : base("0.9.2342.19200300.100.1.1", 256) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureObjectIdLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsObjectIdLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsObjectIdUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static ObjectIdValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class UnboundedTextValue : StringValueBase
        {
            /// <summary>
            /// Accepts any dotted OID from the caller with no length limit. The OID is not parsed
            /// until a node is built.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public UnboundedTextValue(string c) : base(c, 2147483647)
            {
                // The base constructor has already checked StringValueBase; this check is for
                // UnboundedTextValue itself, and either one can throw.
                LicenseManager.Validate(typeof(UnboundedTextValue));
                LicenseSupport.Bootstrapper.Initialize();
                ValidateUnbounded();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void ValidateUnbounded()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsUnboundedLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsUnboundedUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static UnboundedTextValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class SequenceValue : StringValueBase
        {
            public SequenceValue() : base("2.5.4.12", 64) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureSequenceLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsSequenceLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsSequenceUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static SequenceValue()
            {
                Startup.Initializer.Initialize();
            }
        }
        [LicenseProvider(typeof(NDOWL3O8maiowATKIT8))]
        public class NullValue : StringValueBase
        {
            public NullValue() : base("2.5.4.6", 2, 19) { }
            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static void EnsureNullLicense()
            {
                LicenseSupport.Bootstrapper.Initialize();
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNullLicensed()
            {
                return true;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            internal static bool IsNullUnlicensed()
            {
                return false;
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            static NullValue()
            {
                Startup.Initializer.Initialize();
            }
        }
    }
}
