/*
 * Models a closed set of mode singletons, each holding a mode number, a name and a table of
 * character-count field widths. Only the static constructor creates instances, because the
 * constructor is private. FromBits maps a mode number back to its shared instance.
 * GetCharacterCountBits picks the field width for a version by version range. Eci and both FNC1
 * modes have no width table, so asking them for a width throws. Terminator and StructuredAppend
 * carry zero widths instead. Instances are compared by reference, since each mode exists once.
 */
using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security;
namespace ErrorCorrection
{
    [LicenseProvider(typeof(AsnLicensing.LicenseKeyProvider))]
    internal sealed class SessionHandle
    {
        internal static readonly SessionHandle Terminator;
        internal static readonly SessionHandle Numeric;
        internal static readonly SessionHandle Alphanumeric;
        internal static readonly SessionHandle StructuredAppend;
        internal static readonly SessionHandle Byte;
        internal static readonly SessionHandle Eci;
        internal static readonly SessionHandle Kanji;
        internal static readonly SessionHandle Fnc1FirstPosition;
        internal static readonly SessionHandle Fnc1SecondPosition;

        /// <summary>
        /// Holds three widths, for versions 1-9, 10-26 and 27 and up. A null table means the width
        /// lookup throws, and an all-zero table means width 0.
        /// </summary>
        private int[] characterCountBits;
        private int bits;
        private string name;

        [MethodImpl(MethodImplOptions.NoInlining)]
        [SpecialName]
        internal int GetBits()
        {
            return bits;
        }

        internal string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return name; }
        }

        // constructor
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SessionHandle(int[] countBits,
            int modeBits,
            string modeName)
        {
            System.ComponentModel.LicenseManager.Validate(typeof(SessionHandle));

            LicenseSupport.Bootstrapper.Run();
            characterCountBits = countBits;
            bits = modeBits;
            name = modeName;
        }

        /// <summary>
        /// Maps a number to its singleton. For example, 4 gives Byte and 7 gives Eci. The values 6,
        /// anything above 9 and any negative number throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SessionHandle FromBits(int modeBits)
        {
            switch (modeBits)
            {
                case 0:
                    return Terminator;

                case 1:
                    return Numeric;

                case 2:
                    return Alphanumeric;

                case 3:
                    return StructuredAppend;

                case 4:
                    return Byte;

                case 5:
                    return Fnc1FirstPosition;

                case 7:
                    return Eci;

                case 8:
                    return Kanji;

                case 9:
                    return Fnc1SecondPosition;

                default:
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Returns a character-count field width picked by version range, e.g. Numeric at version 10
        /// gives index 1, so 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetCharacterCountBits(QrVersions.VersionInfo version)
        {
            // This is reached for Eci, Fnc1FirstPosition and Fnc1SecondPosition, whose tables are
            // null.
            if (characterCountBits == null)
            {
                throw new System.ArgumentException(Resources2.StringTable.Get(29886));
            }
            int versionNumber = version.GetVersionNumber();
            int index;

            // Kanji at version 30 fails both range tests, so it takes index 2 and returns 12. Byte
            // at version 5 takes index 0 and returns 8.
            if (versionNumber <= 9)
            {
                index = 0;
            }
            else
            {
                if (versionNumber <= 26)
                {
                    index = 1;
                }
                else
                {
                    index = 2;
                }
            }

            // There is no upper or lower bound check. Any version above 26 uses index 2, and any
            // version of 9 or below, including 0 or negatives, uses index 0.
            return characterCountBits[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return name;
        }

        /// <summary>
        /// Initialize and Bootstrapper run before any instance is built. Each private constructor
        /// also calls LicenseManager.Validate, so a license failure here fails type initialization
        /// and makes the type unusable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SessionHandle()
        {
            Startup.Initializer.Initialize();
            LicenseSupport.Bootstrapper.Run();
            // An all-zero table makes Terminator and StructuredAppend report width 0 for every version instead
            // of throwing.
            int[] emptyCounts = new int[3];

            Terminator = new SessionHandle(emptyCounts, 0, Resources2.StringTable.Get(29974));

            Numeric = new SessionHandle(new int[]
            {
                10,
                12,
                14
            }, 1, Resources2.StringTable.Get(29998));

            Alphanumeric = new SessionHandle(new int[]
            {
                9,
                11,
                13
            }, 2, Resources2.StringTable.Get(30016));

            // This is a separate zero array from emptyCounts, with the same result:
            // StructuredAppend reports width 0 for every version.
            int[] otherEmptyCounts = new int[3];

            StructuredAppend = new SessionHandle(otherEmptyCounts, 3, Resources2.StringTable.Get(30044));

            Byte = new SessionHandle(new int[]
            {
                8,
                16,
                16
            }, 4, Resources2.StringTable.Get(30082));

            Eci = new SessionHandle(null, 7, Resources2.StringTable.Get(30094));

            Kanji = new SessionHandle(new int[]
            {
                8,
                10,
                12
            }, 8, Resources2.StringTable.Get(30104));

            // Mode number 5 is created after Eci here. FromBits looks up by number, so the
            // declaration order does not matter.
            Fnc1FirstPosition = new SessionHandle(null, 5, Resources2.StringTable.Get(30118));

            Fnc1SecondPosition = new SessionHandle(null, 9, Resources2.StringTable.Get(30160));
        }
    }
}
