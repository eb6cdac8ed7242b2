/*
 * Decides whether the application may run by combining an operating-system check, a USB hardware
 * key scanned through a native library, and a license file bound to this machine, then keeps that
 * decision current. StartMonitoring calls DetectServerOs first. On a server only
 * ValidateLicenseFile runs. Otherwise CheckDongle runs, with one retry, and the license file is
 * consulted only when no key was found. The results live in the static flags isServerOs,
 * isDonglePresent and isLicenseFileValid, which IsLicensed reads, so IsLicensed returns false
 * until StartMonitoring has run. A WMI event watcher and an hourly timer re-run CheckDongle, and
 * application exit calls StopMonitoring to clear the flags and release both.
 */
using System;
using System.Linq;
using System.Text;
using System.Management;
using System.Runtime.InteropServices;
using Resources2;

namespace Licensing
{
    /// <summary>
    /// LicenseManager.Validate in the constructor asks the provider named here for a license and
    /// throws LicenseException if none is granted, so constructing this class fails unless that
    /// provider accepts it.
    /// </summary>
    [System.ComponentModel.LicenseProvider(typeof(AsnLicensing.NDOWL3O8maiowATKIT8))]
    class LicenseGuard
    {
        /// <summary>
        /// Created once by StartMonitoring and set back to null by StopMonitoring. IsLicensed
        /// treats a non-null timer as the sign that monitoring is active.
        /// </summary>
        static System.Timers.Timer recheckTimer = null;
        /// <summary>
        /// Mirrors the one-byte wProductType value that GetVersionEx returns, numbered 1 to 3.
        /// DetectServerOs casts the byte to this type, and an undefined value such as 5 turns into
        /// the string "5" through ToString.
        /// </summary>
        enum ProductType
        {
            VER_NT_WORKSTATION = 1,
            VER_NT_DOMAIN_CONTROLLER,
            VER_NT_SERVER
        }

        /// <summary>
        /// There is no Flags attribute, so a combined mask such as 16 | 256 = 272 matches no member
        /// and ToString yields "272" rather than member names. That string is written into, and
        /// compared against, the license file.
        /// </summary>
        enum SuiteMask
        {
            VER_SUITE_SMALLBUSINESS = 1,
            VER_SUITE_ENTERPRISE = 2,
            VER_SUITE_TERMINAL = 16,
            VER_SUITE_DATACENTER = 128,
            VER_SUITE_SINGLEUSERTS = 256,
            VER_SUITE_PERSONAL = 512,
            VER_SUITE_BLADE = 1024
        }

        /// <summary>
        /// The field order and sizes must match the native extended version structure, because
        /// GetVersionEx fills the struct by position. CharSet.Auto makes szCSDVersion 128 wide
        /// characters on Windows, which changes the size that Marshal.SizeOf reports.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct OsVersionInfo
        {
            /// <summary>
            /// Must hold Marshal.SizeOf of this struct before the call, because the API reads the
            /// size to learn which layout it was given.
            /// </summary>
            public int dwOSVersionInfoSize;
            public int dwMajorVersion;
            public int dwMinorVersion;
            public int dwBuildNumber;
            public int dwPlatformId;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
            public string szCSDVersion;
            public short wServicePackMajor;
            public short wServicePackMinor;
            public short wSuiteMask;
            public byte wProductType;
            public byte wReserved;
        }


        /// <summary>
        /// Returns false on failure. DetectServerOs then leaves productTypeName and suiteMaskName
        /// empty, which triggers its command-line fallback.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetVersionEx", CharSet = CharSet.Auto)]
        [return: MarshalAs(UnmanagedType.Bool)]
        static extern bool GetVersionEx(ref OsVersionInfo versionInfo);


        /// <summary>
        /// One native entry point serves every key operation, with the first argument choosing the
        /// operation. The buffer is passed as a reference to its first element, so the native side
        /// reads and writes the array's memory, and the array must have at least one element.
        /// </summary>
        [DllImport("Rockey4ND.dll", EntryPoint = "Rockey", CharSet = CharSet.Auto)]
        static extern ushort Rockey(ushort function, out ushort handle, out uint lp1, out uint lp2, out ushort p1, out ushort p2, out ushort p3, out ushort p4, ref byte buffer);


        /// <summary>
        /// Each new instance is checked through the license provider declared on the class.
        /// </summary>
        public LicenseGuard()
        {
            System.ComponentModel.LicenseManager.Validate(typeof(LicenseGuard));
        }


        /// <summary>
        /// returns whether the hardware key is plugged in or a valid license file was found
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static bool IsLicensed()
        {
            // On a server only the license file counts, and a plugged-in key is ignored.
            if (isServerOs == true) { return isLicenseFileValid; }
            if (isLicenseFileValid == true) { return true; }
            // When no key was seen and monitoring is running, the key is rechecked right away
            // instead of waiting for the hour. The timer is paused during that check so its own
            // Elapsed check does not start meanwhile, and restarting it resets the hourly
            // countdown.
            if (isDonglePresent == false && recheckTimer != null)
            {
                recheckTimer.Stop();
                RecheckDongle(null, null);
                recheckTimer.Start();
            }
            // RecheckDongle may have just updated this flag, so the value returned is the latest
            // one.
            return isDonglePresent;
        }



        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool CheckDongle()
        {
            try
            {
                // The flag is cleared first, so the early return below and any exception caught at
                // the end both leave it false.
                isDonglePresent = false;
                Byte[] buffer = new Byte[1024];
                UInt16[] handles = new UInt16[32];

                UInt16 p1 = 0;
                UInt16 p2 = 0;
                UInt16 p3 = 0;
                UInt16 p4 = 0;

                UInt32 lp1 = 0;
                UInt32 lp2 = 0;

                UInt16 result = 0;

                // Starts with one slot, which the first successful call fills. Each further
                // success in the loop below appends one entry, so the length is 1 plus the number
                // of successful code 2 calls.
                UInt32[] hardwareIds = new UInt32[1];

                p1 = 0x25F8;
                p2 = 0xD9D6;
                p3 = 0xE6EF;
                p4 = 0x2A26;

                System.Array.Resize(ref buffer, 1024);

                // A nonzero result from this first call means no key, and the method returns false
                // at once.
                result = Rockey(1, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
                if (result != 0) { return false; }
                hardwareIds[0] = lp1;
                // Repeats the code 2 call until it returns nonzero and collects lp1 from each
                // success. For example, two successes followed by a failure leave three ids.
                while (true)
                {
                    try
                    {
                        result = Rockey(0x2, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);

                        if (result != 0) { break; }
                        System.Array.Resize(ref hardwareIds, hardwareIds.Length + 1);
                        hardwareIds[hardwareIds.Length - 1] = lp1;
                    }
                    catch (Exception) { }
                }

                Boolean found = false;
                // The loop tries each collected id in turn and stops at the first one whose check
                // matches.
                foreach (UInt32 hardwareId in hardwareIds)
                {
                    // The buffer takes the length that the previous call left in p2. If p2 is 0,
                    // the array is empty, buffer[0] throws, and the outer catch turns that into
                    // false.
                    System.Array.Resize(ref buffer, (int)p2);
                    result = Rockey(0x3, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);
                    // A nonzero result here ends the scan with found still false, because any
                    // earlier match would already have broken out of the loop.
                    if (result != 0) { break; }
                    System.Array.Resize(ref buffer, (int)p2);

                    // p1 and p2 are set to 0 and 20 right before the code 5 call. Afterwards the
                    // buffer is resized to whatever p2 holds once that call returns.
                    p1 = 0;
                    p2 = 20;
                    result = Rockey(0x5, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);

                    System.Array.Resize(ref buffer, (int)p2);
                    result = Rockey(0xA, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);

                    // Matches only when the code 0xA call returned 0 and the buffer, read as
                    // ASCII, starts with the expected StringTable entry.
                    found = result == 0 && System.Text.Encoding.ASCII.GetString(buffer).StartsWith(StringTable.zVA8qpptQD(12396));


                    // The code 4 call runs on every pass, whether or not a match was found, before
                    // the loop may break.
                    result = Rockey(0x4, out handles[0], out lp1, out lp2, out p1, out p2, out p3, out p4, ref buffer[0]);

                    if (found == true) { break; }
                }

                isDonglePresent = found;
            }
            catch (Exception) { isDonglePresent = false; }
            // The method reports its result both through the shared flag and through its return
            // value.
            return isDonglePresent;
        }




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void ValidateLicenseFile()
        {
            try
            {
                // Cleared first, so every early exit and every swallowed exception leaves the file
                // treated as invalid.
                isLicenseFileValid = false;


                // Counts the passes in which the helper reported no license. It limits the copy
                // from the install folder to the first such pass and stops the loop once it
                // reaches 4.
                int _i = 0;
                while (true)
                {
                    // The helper's check decides the branch. The found branch always returns, and
                    // the else branch tries to obtain the file and then loops.
                    if (LicenseCore.HardwareLicenseHelper.xV1QWJq3Pv4() == true)
                    {
                        #region LICENCE FOUND
                        bool firstKeyValid = false;
                        bool secondKeyValid = false;
                        bool systemIdValid = false;
                        bool hardwareIdValid = false;
                        bool licenseLoaded = false;


                        #region HARDWARE ID OF EXPETED KEY
                        // Reads the property from the first WMI instance that has it. If there is
                        // no such instance, indexing [0] throws and the outer catch ends
                        // validation with the flag false.
                        string systemId = string.Empty;
                        using (System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.zVA8qpptQD(12610)))
                        {
                            using (System.Management.ManagementObjectCollection instances = managementClass.GetInstances())
                            {
                                var values =
                                from r in instances.OfType<System.Management.ManagementObject>()
                                where r.Properties[StringTable.zVA8qpptQD(12752)] != null
                                select r.Properties[StringTable.zVA8qpptQD(12752)].Value.ToString();

                                systemId = values.ToArray()[0];
                            }
                        }
                        #endregion


                        #region VALIDATE INCLUDED KEYS
                        // Two fixed key and value pairs, plus the system id read above, must be
                        // present in the helper's table. A missing key leaves the matching flag
                        // false.
                        if (LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL().Contains(StringTable.zVA8qpptQD(12668)))
                        {
                            firstKeyValid = LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL()[StringTable.zVA8qpptQD(12668)].ToString() == StringTable.zVA8qpptQD(12686);
                        }

                        if (LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL().Contains(StringTable.zVA8qpptQD(12698)))
                        {
                            secondKeyValid = LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL()[StringTable.zVA8qpptQD(12698)].ToString() == StringTable.zVA8qpptQD(12724);
                        }

                        if (LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL().Contains(StringTable.zVA8qpptQD(12752)))
                        {
                            systemIdValid = LicenseCore.HardwareLicenseHelper.GSjQdH2TiVL()[StringTable.zVA8qpptQD(12752)].ToString() == systemId;
                        }

                        // Compares the id computed for this machine with the id stored in the
                        // license.
                        hardwareIdValid = LicenseCore.HardwareLicenseHelper.P8SQWzbIbDs() == LicenseCore.HardwareLicenseHelper.License_HardwareID;
                        #endregion


                        #region IMPORT LICENCE FILE FROM REGISTRY
                        LicenseGenerator lg = null;
                        // When the second file is missing beside the executable, the code looks up
                        // an install folder in the registry under one of two keys and copies the
                        // file from there. Any failure is ignored and validation continues.
                        if (System.IO.File.Exists(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12764))) == false)
                        {
                            try
                            {
                                Microsoft.Win32.RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.zVA8qpptQD(12444));
                                if (registryKey == null)
                                {
                                    registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.zVA8qpptQD(12500));
                                }

                                if (registryKey != null)
                                {
                                    // GetValue returns null when the value is missing, and
                                    // ToString then throws. The inner catch swallows that, so the
                                    // copy is skipped.
                                    string installDir = registryKey.GetValue(StringTable.zVA8qpptQD(12580)).ToString();

                                    if (System.IO.Directory.Exists(installDir) == true)
                                    {
                                        if (System.IO.File.Exists(System.IO.Path.Combine(installDir, StringTable.zVA8qpptQD(12764))))
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(installDir, StringTable.zVA8qpptQD(12764)), System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12764)));
                                            System.Threading.Thread.Sleep(100);
                                        }
                                    }
                                }
                            }
                            catch (Exception) { }
                        }
                        #endregion


                        #region LOAD LICENCE FROM FILE
                        // The file is loaded only when all four earlier checks passed. Otherwise
                        // licenseLoaded stays false and the create branch below runs.
                        if (firstKeyValid && secondKeyValid)
                        {
                            if (systemIdValid)
                            {
                                if (hardwareIdValid)
                                {
                                    lg = new LicenseGenerator();
                                    lg.MasterKey = StringTable.zVA8qpptQD(12808);
                                    // Beyond loading, the file must contain six matching pairs:
                                    // the same two fixed pairs, the system id, a further fixed
                                    // pair, and the product type and suite mask names from
                                    // DetectServerOs. A change of OS edition therefore stops the
                                    // file from matching, and DetectServerOs must run first to
                                    // fill those names.
                                    if (System.IO.File.Exists(StringTable.zVA8qpptQD(12764)) && lg.LoadLicenseFromFile(StringTable.zVA8qpptQD(12764)) && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(14732)) && lg.KeyValueTable[StringTable.zVA8qpptQD(14732)].ToString() == StringTable.zVA8qpptQD(14754) && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(12698)) && lg.KeyValueTable[StringTable.zVA8qpptQD(12698)].ToString() == StringTable.zVA8qpptQD(12724) && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(12668)) && lg.KeyValueTable[StringTable.zVA8qpptQD(12668)].ToString() == StringTable.zVA8qpptQD(12686) && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(12752)) && lg.KeyValueTable[StringTable.zVA8qpptQD(12752)].ToString() == systemId && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(14766)) && lg.KeyValueTable[StringTable.zVA8qpptQD(14766)].ToString() == productTypeName && lg.KeyValueTable.ContainsKey(StringTable.zVA8qpptQD(14782)) && lg.KeyValueTable[StringTable.zVA8qpptQD(14782)].ToString() == suiteMaskName)
                                    {
                                        licenseLoaded = true;
                                    }
                                    lg = null;
                                }
                            }
                        }
                        #endregion


                        #region CREATE LICENCE
                        // If any check failed, a new license file is written and the method
                        // returns with isLicenseFileValid still false for this run.
                        if ((firstKeyValid == false || secondKeyValid == false || licenseLoaded == false || systemIdValid == false || hardwareIdValid == false))
                        {
                            lg = new LicenseGenerator();
                            lg.MasterKey = StringTable.zVA8qpptQD(12808);
                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(12668), StringTable.zVA8qpptQD(12686));
                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(12698), StringTable.zVA8qpptQD(12724));


                            using (System.Management.ManagementClass managementClass = new System.Management.ManagementClass(StringTable.zVA8qpptQD(12610)))
                            {
                                using (System.Management.ManagementObjectCollection instances = managementClass.GetInstances())
                                {
                                    var values =
                                    from r in instances.OfType<System.Management.ManagementObject>()
                                    where r.Properties[StringTable.zVA8qpptQD(12752)] != null
                                    select r.Properties[StringTable.zVA8qpptQD(12752)].Value.ToString();

                                    lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(12752), values.ToArray()[0]);
                                }
                            }

                            lg.Hardware_Enabled = true;
                            lg.HardwareID_Board = true;
                            lg.HardwareID_CPU = true;
                            lg.HardwareID_HDD = false;
                            lg.HardwareID_MAC = false;
                            // Called with the same true, true, false, false pattern as the four
                            // HardwareID_ flags set just above.
                            lg.HardwareID = LicenseCore.HardwareLicenseHelper.kEtQW83vbnj(true, true, false, false);
                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(14766), productTypeName);
                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(14782), suiteMaskName);

                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(14808), osCaption);
                            lg.AddAdditonalLicenseInformation(StringTable.zVA8qpptQD(14830), osArchitecture);
                            // Besides the fields that were checked, the new file also records the
                            // OS caption and architecture from DetectServerOs.
                            lg.CreateLicenseFile(StringTable.zVA8qpptQD(12412));

                            return;
                        }
                        else
                        {
                            // Reached only when all five checks passed.
                            isLicenseFileValid = true;
                            return;
                        }
                        #endregion
                        #endregion
                    }
                    else
                    {
                        _i++;
                        if (_i < 2)
                        {
                            // Copies the main license file from the install folder only when it is
                            // missing beside the executable. The registry key is chosen by process
                            // bitness. After a successful copy the helper is given the path and
                            // the loop re-tests at once through continue.
                            if (System.IO.File.Exists(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412))) == false)
                            {
                                try
                                {
                                    Microsoft.Win32.RegistryKey registryKey = null;
                                    if (System.Environment.Is64BitProcess == false)
                                    {
                                        registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.zVA8qpptQD(12444));
                                    }
                                    else
                                    {
                                        registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(StringTable.zVA8qpptQD(12500));
                                    }

                                    if (registryKey != null)
                                    {
                                        string installDir = registryKey.GetValue(StringTable.zVA8qpptQD(12580)).ToString();

                                        if (System.IO.Directory.Exists(installDir) == true)
                                        {
                                            System.IO.File.Copy(System.IO.Path.Combine(installDir, StringTable.zVA8qpptQD(12412)), System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412)));
                                            System.Threading.Thread.Sleep(100);

                                            LicenseCore.HardwareLicenseHelper.WKlQWS7waaL(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412)));
                                            continue;
                                        }
                                    }
                                }
                                catch (Exception) { }
                            }
                        }
                    }

                    // Stops once a file exists but the helper still rejected it, or after four
                    // failed passes. For example, with no file anywhere, pass 1 writes the
                    // embedded default, and pass 2 finds the file, so if the helper still fails,
                    // the loop breaks.
                    if (_i >= 4 || System.IO.File.Exists(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412))))
                    {
                        break;
                    }

                    // Writes the embedded resource bytes out as the license file and hands its
                    // path to the helper before the next pass tests it again.
                    using (System.IO.Stream stream = System.IO.File.Create(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412))))
                    {
                        stream.Write(WELVOBEX.ZPL.Properties.Resources.Bp4F1RAGed(), 0, WELVOBEX.ZPL.Properties.Resources.Bp4F1RAGed().Length);
                        stream.Close();
                    }
                    System.Threading.Thread.Sleep(100);


                    LicenseCore.HardwareLicenseHelper.WKlQWS7waaL(System.IO.Path.Combine(System.Windows.Forms.Application.StartupPath, StringTable.zVA8qpptQD(12412)));
                }
            }
            catch (Exception) { }
        }





        /// <summary>
        /// Reverses Encrypt. The key and IV must be drawn from the derived bytes in the same order,
        /// 32 bytes and then 16, or the output will not match.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string Decrypt(string password, string cipherText)
        {

            string _text = string.Empty;
            System.Security.Cryptography.RijndaelManaged cipher = new System.Security.Cryptography.RijndaelManaged();

            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            // The salt is the ASCII digits of the password length. For example, a 6-character
            // password gives the one-byte salt "6".
            byte[] pdbSalt = Encoding.ASCII.GetBytes(password.Length.ToString());
            System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(password, pdbSalt);
            System.Security.Cryptography.ICryptoTransform decryptor = cipher.CreateDecryptor(pdb.GetBytes(32), pdb.GetBytes(16));

            using (System.IO.MemoryStream ms = new System.IO.MemoryStream(cipherBytes))
            {
                using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, decryptor, System.Security.Cryptography.CryptoStreamMode.Read))
                {
                    // With padding, the plaintext is never longer than the ciphertext, so a buffer
                    // of cipherBytes.Length is enough for the single Read.
                    byte[] plainBytes = new byte[cipherBytes.Length];
                    int decryptedCount = cs.Read(plainBytes, 0, plainBytes.Length);

                    ms.Close();
                    cs.Close();

                    // The bytes are read back as UTF-16, matching Encoding.Unicode in Encrypt.
                    _text = Encoding.Unicode.GetString(plainBytes, 0, decryptedCount);
                }
            }

            return _text;
        }

        /// <summary>
        /// Encrypts UTF-16 text with Rijndael, using the default 128-bit block and CBC with PKCS7
        /// padding, with a 32-byte key and 16-byte IV derived from the password, and returns
        /// Base64.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static string Encrypt(string password, string plainText)
        {
            string _encryptedText = string.Empty;
            using (System.IO.MemoryStream ms = new System.IO.MemoryStream())
            {
                System.Security.Cryptography.RijndaelManaged cipher = new System.Security.Cryptography.RijndaelManaged();
                byte[] plainBytes = Encoding.Unicode.GetBytes(plainText);

                byte[] pdbSalt = Encoding.ASCII.GetBytes(password.Length.ToString());
                System.Security.Cryptography.PasswordDeriveBytes pdb = new System.Security.Cryptography.PasswordDeriveBytes(password, pdbSalt);
                System.Security.Cryptography.ICryptoTransform encryptor = cipher.CreateEncryptor(pdb.GetBytes(32), pdb.GetBytes(16));

                using (System.Security.Cryptography.CryptoStream cs = new System.Security.Cryptography.CryptoStream(ms, encryptor, System.Security.Cryptography.CryptoStreamMode.Write))
                {
                    cs.Write(plainBytes, 0, plainBytes.Length);
                    // FlushFinalBlock writes the last padded block into ms. Without it, ToArray
                    // would miss the final block and the ciphertext could not be decrypted.
                    cs.FlushFinalBlock();

                    _encryptedText = Convert.ToBase64String(ms.ToArray());

                    ms.Close();
                    cs.Close();
                }
            }

            return _encryptedText;
        }




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static bool DetectServerOs()
        {
            try
            {
                // Reset first so that a failed version call leaves the machine treated as a
                // workstation.
                isServerOs = false;

                OsVersionInfo versionInfo = new OsVersionInfo();

                versionInfo.dwOSVersionInfoSize = Marshal.SizeOf(typeof(OsVersionInfo));
                if (GetVersionEx(ref versionInfo) == true)
                {
                    // Only product type 3 counts as a server, so a domain controller (2) does not,
                    // unless the text fallback below marks it.
                    isServerOs = (ProductType)versionInfo.wProductType == ProductType.VER_NT_SERVER;
                    productTypeName = ((ProductType)versionInfo.wProductType).ToString();
                    suiteMaskName = ((SuiteMask)versionInfo.wSuiteMask).ToString();
                }

                try
                {
                    // Takes the caption and architecture from the first WMI instance. A WMI
                    // failure is swallowed, leaving osCaption empty so that the fallback below
                    // runs.
                    using (System.Management.ManagementClass osClass = new System.Management.ManagementClass(StringTable.zVA8qpptQD(14862)))
                    {
                        var osInfos =
                        from day in osClass.GetInstances().OfType<System.Management.ManagementObject>()
                        select new { OSCaption = day.Properties[StringTable.zVA8qpptQD(15232)].Value, OSArchitecture = day.Properties[StringTable.zVA8qpptQD(14830)].Value, ServicePackMajorVersion = day.Properties[StringTable.zVA8qpptQD(15250)].Value };
                        if (osInfos.Count() > 0)
                        {
                            osCaption = osInfos.ToArray()[0].OSCaption.ToString();
                            osArchitecture = osInfos.ToArray()[0].OSArchitecture.ToString();
                        }
                    }
                }
                catch { }

                // The fallback runs when either the product type name or the caption is still
                // empty. It runs an external command, writes its output to a temp file and parses
                // two labelled values from that file.
                if (productTypeName.Length <= 0 || osCaption.Length <= 0)
                {
                    #region FIND FREE TEMP FILE NAME
                    Random random = new Random();
                    string tempPafile = "";
                    while (true)
                    {
                        // Picks a random 8-digit name in the current directory. File.Delete does
                        // not throw when the file is missing and throws IOException when the file
                        // is in use, so the loop stops at the first name that is free or
                        // deletable.
                        tempPafile = random.Next(10000000, 99999999).ToString() + "";
                        try
                        {
                            System.IO.File.Delete(tempPafile);
                            break;
                        }
                        catch (System.IO.IOException) { }
                    }
                    #endregion


                    #region RUN OS INFO COMMAND
                    System.Diagnostics.Process g_InstalledCulture = new System.Diagnostics.Process();
                    g_InstalledCulture.EnableRaisingEvents = false;
                    g_InstalledCulture.StartInfo.UseShellExecute = false;
                    g_InstalledCulture.StartInfo.FileName = StringTable.zVA8qpptQD(14908);
                    g_InstalledCulture.StartInfo.CreateNoWindow = true;
                    g_InstalledCulture.StartInfo.WorkingDirectory = System.Windows.Forms.Application.StartupPath;
                    g_InstalledCulture.StartInfo.Arguments = StringTable.zVA8qpptQD(14926) + tempPafile;

                    g_InstalledCulture.Start();
                    // Blocks with no timeout until the command exits.
                    g_InstalledCulture.WaitForExit();
                    g_InstalledCulture.Close();

                    if (System.IO.File.Exists(tempPafile))
                    {


                        using (System.IO.StreamReader reader = new System.IO.StreamReader(tempPafile, System.Text.Encoding.Default))
                        {
                            string content = reader.ReadToEnd();
                            reader.Close();

                            string[] primaryLabels = { StringTable.zVA8qpptQD(14988), StringTable.zVA8qpptQD(15026) };
                            string[] fallbackLabels = { StringTable.zVA8qpptQD(15046), StringTable.zVA8qpptQD(15062) };

                            string[] values = new string[2];

                            // For each of the two values, the primary label is tried first and the
                            // fallback label only when the primary label is absent. The fallback
                            // also accepts a second marker as proof of a server.
                            for (int i = 0; i < primaryLabels.Length; ++i)
                            {
                                int idx = content.IndexOf(primaryLabels[i]);
                                if (idx >= 0)
                                {
                                    idx += primaryLabels[i].Length;

                                    if (content.IndexOf(StringTable.zVA8qpptQD(15078), idx) >= 0)
                                    {
                                        // Takes the text between the end of the label and the next
                                        // delimiter, removes one string and trims. For example, a
                                        // label ending at index 10 with the delimiter at 25 gives
                                        // Substring(10, 15).
                                        string value = content.Substring(idx, content.IndexOf(StringTable.zVA8qpptQD(15078), idx) - idx).Replace(StringTable.zVA8qpptQD(15084), "").Trim();
                                        if (value.ToUpper().IndexOf(StringTable.zVA8qpptQD(15090)) >= 0)
                                        {
                                            isServerOs = true;
                                        }

                                        values[i] = value;
                                    }
                                }
                                else
                                {


                                    idx = content.IndexOf(fallbackLabels[i]);
                                    if (idx >= 0)
                                    {
                                        idx += fallbackLabels[i].Length;

                                        if (content.IndexOf(StringTable.zVA8qpptQD(15078), idx) >= 0)
                                        {
                                            string value = content.Substring(idx, content.IndexOf(StringTable.zVA8qpptQD(15078), idx) - idx).Replace(StringTable.zVA8qpptQD(15084), "").Trim();
                                            if (value.ToUpper().IndexOf(StringTable.zVA8qpptQD(15090)) >= 0 || value.ToUpper().IndexOf(StringTable.zVA8qpptQD(15106)) >= 0)
                                            {
                                                isServerOs = true;
                                            }

                                            values[i] = value;
                                        }
                                    }
                                }

                            }
                            // Parsed values fill only the names that are still empty, so values
                            // from GetVersionEx and WMI take precedence. values[0] feeds the
                            // product type name and values[1] the caption.
                            if (productTypeName.Length <= 0) { productTypeName = values[0]; }
                            if (osCaption.Length <= 0) { osCaption = values[1]; }
                        }
                        // The temp file is deleted after it has been read.
                        if (System.IO.File.Exists(tempPafile))
                        {
                            System.IO.File.Delete(tempPafile);
                        }
                    }
                    #endregion
                }
                return isServerOs;
            }
            catch (Exception) { return false; }
        }






        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void SetFileAttributes(string path, bool hidden)
        {
            try
            {
                System.IO.FileInfo fileInfo = new System.IO.FileInfo(path);
                fileInfo.Attributes.ToString().Split(new char[] { Convert.ToChar(StringTable.zVA8qpptQD(7500)) });

                // The result replaces every attribute, so ReadOnly, System and others are cleared.
                // Only Archive remains, plus Hidden when requested.
                System.IO.FileAttributes fileAttributes = System.IO.FileAttributes.Archive;
                if (hidden == true)
                {
                    fileAttributes |= System.IO.FileAttributes.Hidden;
                }

                fileInfo.Attributes = fileAttributes;
                fileInfo = null;
            }
            catch (Exception) { }
        }








        /// <summary>
        /// checks the hardware key or the license file and starts watching for hardware changes
        /// </summary> 
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StartMonitoring()
        {
            // The lock serializes concurrent calls to StartMonitoring. The event handlers and
            // IsLicensed do not take it.
            lock (syncRoot)
            {
                if (DetectServerOs())
                {
                    #region SERVER OS - VALIDATE THE LICENSE FILE
                    ValidateLicenseFile();
                    #endregion
                }
                else
                {
                    #region CHECK FOR THE HARDWARE KEY
                    // A failed key check is retried once before the key is treated as absent.
                    if (CheckDongle() == false)
                    {
                        CheckDongle();
                    }
                    #endregion
                    #region VALIDATE THE LICENSE KEY, CREATE LICENSE KEY IF NOT AVAIABLE OR INVALID
                    // The license file is consulted only when no key answered, so with a key
                    // present isLicenseFileValid stays false.
                    if (isDonglePresent == false)
                    {
                        ValidateLicenseFile();
                    }
                    #endregion
                    #region REGISTER "HARDWARE IN USE EVENT WATCHER"
                    // The watcher is registered only once and only when the file did not validate,
                    // because its handler only rechecks a key that is currently present.
                    if (isLicenseFileValid == false && deviceWatcher == null)
                    {
                        // The query is built first: where WMI is missing (Mono) it throws before
                        // a watcher exists whose finalizer would throw too.
                        WqlEventQuery query = new WqlEventQuery(StringTable.zVA8qpptQD(15114));
                        deviceWatcher = new ManagementEventWatcher();
                        deviceWatcher.EventArrived += new EventArrivedEventHandler(OnDeviceEvent);
                        deviceWatcher.Query = query;
                        deviceWatcher.Start();
                    }
                    #endregion
                }
                #region REGISTER TIMER EVENT
                if (recheckTimer == null)
                {
                    // 3,600,000 ms is one hour. The timer is created once and keeps firing,
                    // because AutoReset defaults to true. It also runs on servers, where
                    // IsLicensed ignores the key flag it updates.
                    recheckTimer = new System.Timers.Timer(3600000);
                    recheckTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimerElapsed);
                }
                recheckTimer.Start();
                #endregion

                #region REGISTER DISPOSE EVENT
                // A handler is added on every call, so repeated starts make StopMonitoring run
                // more than once at exit, which it tolerates because every step checks for null.
                System.Windows.Forms.Application.ApplicationExit += new EventHandler(OnApplicationExit);
                #endregion
            }
        }


        /// <summary>
        /// Taken only by StartMonitoring.
        /// </summary>
        static object syncRoot = new object();
        /// <summary>
        /// Set only when the key was not found, and disposed and cleared by StopMonitoring.
        /// </summary>
        static ManagementEventWatcher deviceWatcher = null;
        /// <summary>
        /// Written by CheckDongle on every check and read by IsLicensed and the event handlers.
        /// </summary>
        static bool isDonglePresent = false;
        /// <summary>
        /// Becomes true only when every check in ValidateLicenseFile passes.
        /// </summary>
        static bool isLicenseFileValid = false;




        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal static void StopMonitoring()
        {
            try
            {
                // With both flags cleared, IsLicensed returns false until StartMonitoring runs
                // again.
                isDonglePresent = false;
                isLicenseFileValid = false;
                if (deviceWatcher != null)
                {
                    deviceWatcher.Stop();
                    deviceWatcher.Dispose();
                    deviceWatcher = null;
                }
                if (recheckTimer != null)
                {
                    recheckTimer.Stop();
                }
                // Setting the field to null lets the next StartMonitoring create a fresh timer and
                // tells IsLicensed that monitoring has stopped.
                recheckTimer = null;
            }
            catch { }
        }


        /// <summary>
        /// Set by DetectServerOs, either from the product type or from the text fallback, and read
        /// by IsLicensed.
        /// </summary>
        static bool isServerOs = false;

        /// <summary>
        /// These stay empty until DetectServerOs fills them. ValidateLicenseFile both writes them
        /// into new license files and compares them with the stored values.
        /// </summary>
        static string productTypeName = string.Empty;
        static string suiteMaskName = string.Empty;
        static string osCaption = string.Empty;
        static string osArchitecture = string.Empty;



        /// <summary>
        /// Its signature matches a timer handler, but IsLicensed calls it directly with null
        /// arguments. It checks once and retries once when no key is found.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void RecheckDongle(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                CheckDongle();
                if (isDonglePresent == false)
                {
                    CheckDongle();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Rechecks only while a key is marked present, with no retry, so removal of the key is
        /// noticed here. A key that is plugged in later is found by the timer or by IsLicensed.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void OnDeviceEvent(object sender, EventArrivedEventArgs e)
        {
            try
            {
                if (isDonglePresent == true)
                {
                    CheckDongle();
                }
            }
            catch { }
        }
        /// <summary>
        /// The hourly check, with one retry when no key answers. All exceptions are swallowed, so
        /// the timer keeps running.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void OnTimerElapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                CheckDongle();
                if (isDonglePresent == false)
                {
                    CheckDongle();
                }
            }
            catch { }
        }
        /// <summary>
        /// Releases the watcher and the timer and clears the flags when the Windows Forms
        /// application exits.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static void OnApplicationExit(object sender, EventArgs e)
        {
            StopMonitoring();
        }
    }
}
