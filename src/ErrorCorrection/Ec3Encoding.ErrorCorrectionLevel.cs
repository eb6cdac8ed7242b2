using System;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.Security;
namespace ErrorCorrection
{
    /// <summary>
    /// One entry per mode, holding its indicator bits, a name and the character-count field width
    /// for three version ranges.
    /// </summary>
    [LicenseProvider(typeof(AsnLicensing.LicenseKeyProvider))]
    internal sealed class SessionHandle
    {
        internal static readonly SessionHandle Level0;
        internal static readonly SessionHandle Level1;
        internal static readonly SessionHandle Level2;
        internal static readonly SessionHandle Level3;
        internal static readonly SessionHandle Level4;
        internal static readonly SessionHandle Level7;
        internal static readonly SessionHandle Level8;
        internal static readonly SessionHandle Level5;
        internal static readonly SessionHandle Level9;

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
        /// Six has no entry, so 6 and every value outside 0–9 throw ArgumentException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static SessionHandle FromBits(int modeBits)
        {
            int value = modeBits;
            switch (value)
            {
                case 0:
                    return Level0;

                case 1:
                    return Level1;

                case 2:
                    return Level2;

                case 3:
                    return Level3;

                case 4:
                    return Level4;

                case 5:
                    return Level5;

                case 7:
                    return Level7;

                case 8:
                    return Level8;

                case 9:
                    return Level9;

                default:
                    throw new System.ArgumentException();
            }
        }

        /// <summary>
        /// Returns a character-count field width picked by version range, e.g. Level1 at version 10
        /// gives index 1, so 12.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetCodewordCount(YLXRZsHEKPjuCLLaJ4b.VersionInfo version)
        {
            // Modes built with a null table (7, 5, 9) have no count field and throw here.
            if (characterCountBits == null)
            {
                throw new System.ArgumentException(Resources2.StringTable.Get(29886));
            }
            int versionNumber = version.GetVersionNumber();
            int index;

            // Ranges are 1–9, 10–26 and 27 upward.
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

            return characterCountBits[index];
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return name;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static SessionHandle()
        {
            Startup.Initializer.Initialize();
            LicenseSupport.Bootstrapper.Run();
            // An all-zero table makes Level0 and Level3 report width 0 for every version instead
            // of throwing.
            int[] emptyCounts = new int[3];

            Level0 = new SessionHandle(emptyCounts, 0, Resources2.StringTable.Get(29974));

            Level1 = new SessionHandle(new int[]
            {
                10,
                12,
                14
            }, 1, Resources2.StringTable.Get(29998));

            Level2 = new SessionHandle(new int[]
            {
                9,
                11,
                13
            }, 2, Resources2.StringTable.Get(30016));

            int[] otherEmptyCounts = new int[3];

            Level3 = new SessionHandle(otherEmptyCounts, 3, Resources2.StringTable.Get(30044));

            Level4 = new SessionHandle(new int[]
            {
                8,
                16,
                16
            }, 4, Resources2.StringTable.Get(30082));

            Level7 = new SessionHandle(null, 7, Resources2.StringTable.Get(30094));

            Level8 = new SessionHandle(new int[]
            {
                8,
                10,
                12
            }, 8, Resources2.StringTable.Get(30104));

            Level5 = new SessionHandle(null, 5, Resources2.StringTable.Get(30118));

            Level9 = new SessionHandle(null, 9, Resources2.StringTable.Get(30160));
        }
    }
}
