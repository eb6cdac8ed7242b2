/*
 * Provides a machine-bound licensing helper that reads hardware identifiers through
 * System.Management, builds a profile from them, and encrypts, decrypts and hashes data with
 * Rijndael in CBC mode. Each instance is validated through LicenseManager and loads two key/IV
 * string pairs from ProcessMemoryAccessor; the crypto methods turn key and IV strings into bytes
 * one character per byte and run a CryptoStream over an in-memory buffer. Static helpers such as
 * EncryptBytesToHex, DecodeDate and EncryptToBase64 build a fresh instance on every call, so each
 * pays for license validation and key loading. Hardware reads are cached in static fields guarded
 * by read flags that the static constructor resets; after the first attempt the cached value is
 * returned, even when that attempt failed. The internal static methods at the end are thin
 * wrappers that cast Object arguments to concrete types and forward one call.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Security.Cryptography;
using System.IO;
using ProcessMemoryTools;

namespace DeviceLicensing
{
    [LicenseProvider(typeof(AsnLicensing.AsnLicenseProvider))]
    internal partial class MachineLicense
    {
        #region Encryption Code

        /// <summary>
        /// Key string for the first pair, filled by the constructor. Each character later becomes
        /// one key byte, so its length sets the key size: 16 characters give a 128-bit key and 32
        /// give a 256-bit key. A character above U+00FF makes the byte conversion throw.
        /// </summary>
        private string firstKey;
        /// <summary>
        /// IV for the first pair. EncryptBytesWithKey and DecryptStreamWithKey also use it,
        /// whatever pair a caller intends. Rijndael's default 128-bit block needs exactly 16
        /// characters here.
        /// </summary>
        private string firstIV;

        /// <summary>
        /// Key string for the second pair, selected when a method receives useSecondKeyPair = true.
        /// EncryptBytesToHex, DecodeDate and DecodeBytesFromText always pass true.
        /// </summary>
        private string secondKey;
        /// <summary>
        /// IV for the second pair. EncryptStreamWithKey takes it when its flag is true, even though
        /// the key itself comes from the caller.
        /// </summary>
        private string secondIV;

        /// <summary>
        /// Cached board serial, shared by every instance. The static constructor sets it to an
        /// empty string, and it stays empty if the query throws.
        /// </summary>
        private static string boardSerial;
        /// <summary>
        /// Set after the first query attempt, successful or not. Nothing but the static constructor
        /// clears it, so GetBoardSerial queries at most once per process.
        /// </summary>
        private static bool boardSerialRead;
        /// <summary>
        /// Drive serial cache. GetDriveSerial stores whatever its loop had collected, even after an
        /// exception, so a failed read caches that partial value, usually an empty string.
        /// </summary>
        private static string driveSerial;
        private static bool driveSerialRead;
        /// <summary>
        /// CPU identifier cache. It is left as an empty string when the query throws, including
        /// when a checked property is not a bool.
        /// </summary>
        private static string cpuId;
        private static bool cpuIdRead;
        /// <summary>
        /// Holds the primary adapter id, a separator and the secondary adapter id joined into one
        /// string.
        /// </summary>
        private static string networkId;
        private static bool networkIdRead;

        public MachineLicense()
        {
            // Asks the provider named in the LicenseProvider attribute to validate this type.
            // LicenseManager.Validate throws LicenseException when no valid license is granted, so
            // construction stops before any key is loaded.
            LicenseManager.Validate(typeof(MachineLicense));
            // Runs the bootstrapper before the environment check. VerifyEnvironment calls the same
            // Initialize again, so Initialize is entered twice per construction.
            LicenseSupport.Bootstrapper.Initialize();
            VerifyEnvironment();
            this.firstKey = "";
            this.secondKey = "";
            this.firstIV = "";
            this.secondIV = "";
            // Loads the four key and IV strings from ProcessMemoryAccessor by numeric offset. The
            // lengths of these strings decide the key size and IV size the Rijndael methods
            // receive.
            this.firstKey = ProcessMemoryAccessor.DecryptString(1752);
            this.firstIV = ProcessMemoryAccessor.DecryptString(1820);
            this.secondKey = ProcessMemoryAccessor.DecryptString(1856);
            this.secondIV = ProcessMemoryAccessor.DecryptString(1924);
        }

        /// <summary>
        /// Reads the whole file into memory, copies it into a MemoryStream and passes it to
        /// EncryptStream, giving the CBC ciphertext of the full file under the selected pair. File
        /// errors such as a missing path propagate to the caller, because the read happens outside
        /// EncryptStream's try block.
        /// </summary>
        public byte[] EncryptFile(string inputPath, bool useSecondKeyPair)
        {
            FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] bytesIn = new byte[fileStream.Length];
            fileStream.Read(bytesIn, 0, bytesIn.Length);
            fileStream.Close();
            MemoryStream memoryStream = new MemoryStream();
            // EncryptStream reads the stream through ToArray, which copies the whole buffer
            // regardless of Position, so leaving the position at the end after Write does not lose
            // data.
            memoryStream.Write(bytesIn, 0, bytesIn.Length);
            return EncryptStream(memoryStream, useSecondKeyPair);
        }

        /// <summary>
        /// Encrypts a file with a caller-supplied key and the first IV via EncryptBytesWithKey. The
        /// key array must be 16, 24 or 32 bytes, or the call returns the one-byte fallback.
        /// </summary>
        public byte[] EncryptFileWithKey(string inputPath, byte[] key)
        {
            FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] bytesIn = new byte[fileStream.Length];
            fileStream.Read(bytesIn, 0, bytesIn.Length);
            fileStream.Close();
            return EncryptBytesWithKey(bytesIn, key);
        }

        /// <summary>
        /// Encrypts the full contents of bytesIn with Rijndael CBC under the first or second key
        /// pair. With the default PKCS7 padding, the output is a multiple of 16 bytes and always at
        /// least one byte longer than the input: 20 input bytes give 32, 16 give 32, and an empty
        /// stream gives 16.
        /// </summary>
        public byte[] EncryptStream(MemoryStream bytesIn, bool useSecondKeyPair)
        {
            int stage = 0;
            try
            {
                string strXKey = this.firstKey;
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXKey = this.secondKey;
                    strXIV = this.secondIV;
                }

                // Each key character becomes one byte via Convert.ToByte(char), which throws
                // OverflowException for characters above U+00FF. The catch below turns that into
                // the fallback result.
                byte[] keyBytes = new byte[strXKey.Length];
                for (int i = 0; i < strXKey.Length; i++)
                {
                    keyBytes[i] = Convert.ToByte(strXKey[i]);
                }
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                // RijndaelManaged keeps its defaults of a 128-bit block and PKCS7 padding; only
                // the mode is set. The key must be 16, 24 or 32 bytes and the IV 16 bytes,
                // otherwise CreateEncryptor throws.
                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(keyBytes, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                // Writes through the CryptoStream into outputStream. FlushFinalBlock must run
                // before ToArray because it emits the last padded block; without it, the returned
                // ciphertext would lack that block.
                CryptoStream cs = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write);
                byte[] inputBytes = bytesIn.ToArray();
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
                try
                {
                    // Shows the exception text in a message box built from two DecryptString
                    // pieces around the stage value. The inner catch swallows any failure in
                    // building or showing the box, for example when no interactive desktop is
                    // available. The method then still reaches the fallback return.
                    MessageBox.Show(ProcessMemoryAccessor.DecryptString(1960) + stage.ToString() + ProcessMemoryAccessor.DecryptString(1998) + e.ToString());
                }
                catch
                {
                }
            }

            // Failure result: a one-element array holding 0, returned in place of an exception.
            // Real ciphertext is always a multiple of 16 bytes, so a length of 1 marks this
            // failure case.
            return new byte[1];
        }

        /// <summary>
        /// Same as EncryptStream, but takes the plaintext as a byte array and skips the
        /// MemoryStream copy. A null bytesIn throws inside the try, so it is reported and returned
        /// like any other failure.
        /// </summary>
        public byte[] EncryptBytes(byte[] bytesIn, bool useSecondKeyPair)
        {
            int stage = 0;
            try
            {
                string strXKey = this.firstKey;
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXKey = this.secondKey;
                    strXIV = this.secondIV;
                }

                byte[] keyBytes = new byte[strXKey.Length];
                for (int i = 0; i < strXKey.Length; i++)
                {
                    keyBytes[i] = Convert.ToByte(strXKey[i]);
                }
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(keyBytes, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write);
                cs.Write(bytesIn, 0, bytesIn.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
                try
                {
                    MessageBox.Show(ProcessMemoryAccessor.DecryptString(2004) + stage.ToString() + ProcessMemoryAccessor.DecryptString(2042) + e.ToString());
                }
                catch
                {
                }
            }

            return new byte[1];
        }

        /// <summary>
        /// Encrypts with a caller-supplied key but takes the IV from the selected pair, so the flag
        /// chooses only the IV. EncryptToBase64 and EncryptAndHash call it with true.
        /// </summary>
        public byte[] EncryptStreamWithKey(MemoryStream bytesIn, byte[] KeyIn, bool useSecondKeyPair)
        {
            int stage = 0;
            try
            {
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXIV = this.secondIV;
                }

                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                // KeyIn is used as given. A null key, or one not 16, 24 or 32 bytes long, makes
                // CreateEncryptor throw, and the catch below reports it.
                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(KeyIn, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write);
                byte[] inputBytes = bytesIn.ToArray();
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
                try
                {
                    MessageBox.Show(ProcessMemoryAccessor.DecryptString(2048) + stage.ToString() + ProcessMemoryAccessor.DecryptString(2086) + e.ToString());
                }
                catch
                {
                }
            }

            return new byte[1];
        }

        /// <summary>
        /// Decrypts a CBC ciphertext array with the selected pair, reversing EncryptBytes and
        /// EncryptStream when the same flag is used. A wrong key, a length that is not a multiple
        /// of 16, or damaged padding makes FlushFinalBlock throw. That exception is swallowed
        /// silently and the one-byte fallback returned; unlike the encrypt methods, no message box
        /// is shown.
        /// </summary>
        public byte[] DecryptBytes(byte[] bytesIn, bool useSecondKeyPair)
        {
            try
            {
                string strXKey = this.firstKey;
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXKey = this.secondKey;
                    strXIV = this.secondIV;
                }

                byte[] keyBytes = new byte[strXKey.Length];
                for (int i = 0; i < strXKey.Length; i++)
                {
                    keyBytes[i] = Convert.ToByte(strXKey[i]);
                }
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(keyBytes, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write);
                cs.Write(bytesIn, 0, bytesIn.Length);
                // FlushFinalBlock checks and strips the padding, so the output is shorter than the
                // input. For example, a 32-byte ciphertext of 20 plaintext bytes comes back as 20
                // bytes.
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
            }

            return new byte[1];
        }

        /// <summary>
        /// Reads the file fully and decrypts it through DecryptStream. As with EncryptFile, I/O
        /// errors escape because they happen before the try block.
        /// </summary>
        public byte[] DecryptFile(string inputPath, bool useSecondKeyPair)
        {
            FileStream fileStream = new FileStream(inputPath, FileMode.Open, FileAccess.Read, FileShare.Read);
            byte[] bytesIn = new byte[fileStream.Length];
            fileStream.Read(bytesIn, 0, bytesIn.Length);
            fileStream.Close();
            MemoryStream memoryStream = new MemoryStream();
            memoryStream.Write(bytesIn, 0, bytesIn.Length);
            return DecryptStream(memoryStream, useSecondKeyPair);
        }

        /// <summary>
        /// Stream form of DecryptBytes. It takes the whole buffer of bytesIn via ToArray, so the
        /// stream's Position does not matter. DecodeDate and DecodeBytesFromText rely on it and
        /// receive the one-byte fallback on any failure.
        /// </summary>
        public byte[] DecryptStream(MemoryStream bytesIn, bool useSecondKeyPair)
        {
            try
            {
                string strXKey = this.firstKey;
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXKey = this.secondKey;
                    strXIV = this.secondIV;
                }

                byte[] keyBytes = new byte[strXKey.Length];
                for (int i = 0; i < strXKey.Length; i++)
                {
                    keyBytes[i] = Convert.ToByte(strXKey[i]);
                }
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(keyBytes, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write);

                byte[] inputBytes = bytesIn.ToArray();
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch
            {
            }

            return new byte[1];
        }

        /// <summary>
        /// Encrypts bytes with a caller key and always the first IV. Output sizes follow the same
        /// 16-byte padding rule as EncryptStream, and errors are swallowed without a message.
        /// </summary>
        public byte[] EncryptBytesWithKey(byte[] bytesIn, byte[] KeyIn)
        {
            try
            {
                string strXIV = this.firstIV;
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform encryptor = RMCrypto.CreateEncryptor(KeyIn, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, encryptor, CryptoStreamMode.Write);
                cs.Write(bytesIn, 0, bytesIn.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
            }

            return new byte[1];
        }

        /// <summary>
        /// Decrypts with the supplied key and always the first IV. Data from EncryptStreamWithKey
        /// with the flag set to true used the second IV, so it decrypts here only if both IVs are
        /// equal.
        /// </summary>
        public byte[] DecryptStreamWithKey(MemoryStream bytesIn, byte[] KeyIn)
        {
            try
            {
                string strXIV = this.firstIV;
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(KeyIn, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write);
                byte[] inputBytes = bytesIn.ToArray();
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                byte[] outputBytes = outputStream.ToArray();
                outputStream.Close();
                cs.Close();
                return outputBytes;
            }
            catch (Exception e)
            {
            }

            return new byte[1];
        }

        /// <summary>
        /// Decrypts like DecryptStream, but returns the MemoryStream that received the plaintext
        /// instead of an array. It returns null on failure rather than a one-byte array, so callers
        /// must check for null.
        /// </summary>
        public MemoryStream DecryptStreamToMemory(MemoryStream bytesIn, bool useSecondKeyPair)
        {
            try
            {
                string strXKey = this.firstKey;
                string strXIV = this.firstIV;
                if (useSecondKeyPair)
                {
                    strXKey = this.secondKey;
                    strXIV = this.secondIV;
                }

                byte[] keyBytes = new byte[strXKey.Length];
                for (int i = 0; i < strXKey.Length; i++)
                {
                    keyBytes[i] = Convert.ToByte(strXKey[i]);
                }
                byte[] ivBytes = new byte[strXIV.Length];
                for (int i = 0; i < strXIV.Length; i++)
                {
                    ivBytes[i] = Convert.ToByte(strXIV[i]);
                }

                RijndaelManaged RMCrypto = new RijndaelManaged();
                RMCrypto.Mode = CipherMode.CBC;

                ICryptoTransform decryptor = RMCrypto.CreateDecryptor(keyBytes, ivBytes);
                MemoryStream outputStream = new MemoryStream();
                CryptoStream cs = new CryptoStream(outputStream, decryptor, CryptoStreamMode.Write);
                byte[] inputBytes = bytesIn.ToArray();
                cs.Write(inputBytes, 0, inputBytes.Length);
                cs.FlushFinalBlock();
                outputStream.Close();
                cs.Close();
                return outputStream;
            }
            catch
            {
            }

            return null;
        }

        /// <summary>
        /// Builds a profile from three management classes, each named by a DecryptString result,
        /// and returns it serialized through ArchiveReader.Save as a byte array. Only the first
        /// instance of each class is used, since the break after AddRecordItem ends the loop. A
        /// class with no instances adds no item, and exceptions from the management queries are not
        /// caught here.
        /// </summary>
        public byte[] CollectHardwareInfo()
        {
            ArchiveReader profile = new ArchiveReader();

            System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(2092));
            System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(2116));
                // When the checked value is null, the field is still added but with an empty
                // value, so each item in this block receives exactly three fields, all with an
                // empty unit.
                if (props[ProcessMemoryAccessor.DecryptString(2128)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2156), props[ProcessMemoryAccessor.DecryptString(2184)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2212), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(2240)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2258), props[ProcessMemoryAccessor.DecryptString(2276)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2294), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(2312)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2350), props[ProcessMemoryAccessor.DecryptString(2388)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2426), "", "");
                // Appends the item to the profile's entry list through the Object wrappers, then
                // leaves the loop after this first instance.
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(2464));
            oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(2498));
                if (props[ProcessMemoryAccessor.DecryptString(2512)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2540), props[ProcessMemoryAccessor.DecryptString(2568)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2596), "", "");
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(2624));
            oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(2658));
                if (props[ProcessMemoryAccessor.DecryptString(2680)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2708), props[ProcessMemoryAccessor.DecryptString(2736)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2764), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(2792)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2804), props[ProcessMemoryAccessor.DecryptString(2816)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2828), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(2840)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(2866), props[ProcessMemoryAccessor.DecryptString(2892)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(2918), "", "");
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            // The profile writes its text through the StreamWriter into ms, and ms's bytes are
            // returned as the result.
            MemoryStream ms = new MemoryStream();
            StreamWriter writer = new StreamWriter(ms);
            profile.Save(writer);
            return ms.ToArray();
        }

        /// <summary>
        /// Collects the profile bytes and turns them into a string by formatting each byte with a
        /// format string from DecryptString and concatenating the pieces in order.
        /// </summary>
        public string ToHexString()
        {
            byte[] hardwareInfo = CollectHardwareInfo();
            string strHW = "";
            for (int i = 0; i < hardwareInfo.Length; i++)
            {
                strHW += hardwareInfo[i].ToString(ProcessMemoryAccessor.DecryptString(4324));
            }

            return strHW;
        }

        #endregion

        /// <summary>
        /// Hashes the UTF-16 little-endian bytes of skey with SHA-256, then encrypts the 32-byte
        /// digest with the second key pair through EncryptBytesToHex. For example, "ab" becomes the
        /// bytes 61 00 62 00 before hashing, and the digest pads to 48 bytes of ciphertext before
        /// formatting. Each call creates a MachineLicense and so runs license validation.
        /// </summary>
        public static string ComputeHashHex(string skey)
        {
            byte[] skeyB = Encoding.Unicode.GetBytes(skey);
            HashAlgorithm algorithm = SHA256.Create();
            byte[] hwHashValue = algorithm.ComputeHash(skeyB);

            return EncryptBytesToHex(hwHashValue);
        }

        /// <summary>
        /// Returns the raw 32-byte SHA-256 of skey's UTF-16 bytes, without encryption.
        /// </summary>
        public static byte[] ComputeHashBytes(string skey)
        {
            byte[] skeyB = Encoding.Unicode.GetBytes(skey);
            HashAlgorithm algorithm = SHA256.Create();
    
            return algorithm.ComputeHash(skeyB);
        }

        /// <summary>
        /// Reverses the whole UTF-16 byte array before hashing, so "ab" is hashed as 00 62 00 61
        /// rather than 61 00 62 00.
        /// </summary>
        public static byte[] ComputeReversedHash(string skey)
        {
            byte[] skeyB = Encoding.Unicode.GetBytes(skey);
            Array.Reverse(skeyB);
            HashAlgorithm algorithm = SHA256.Create();

            return algorithm.ComputeHash(skeyB);
        }

        /// <summary>
        /// Same digest as ComputeHashBytes, returned as Base64. 32 bytes always encode to 44
        /// characters ending in one '='.
        /// </summary>
        public static string ComputeHashBase64(string skey)
        {
            byte[] skeyB = Encoding.Unicode.GetBytes(skey);
            HashAlgorithm algorithm = SHA256.Create();
            byte[] hwHashValue = algorithm.ComputeHash(skeyB);

            return Convert.ToBase64String(hwHashValue); // encoded by Base64 alg
        }

        /// <summary>
        /// Writes the serialized system profile to outputPath, and FileMode.Create truncates any
        /// existing file. The cast requires ProfileSerializer.Serialize to return a byte array,
        /// otherwise InvalidCastException is thrown before the file is opened.
        /// </summary>
        public static void SaveToFile(string outputPath)
        {
            ArchiveReader profile = CreateSystemProfile();
            byte[] bytesOut = (byte[])SerializeProfile(profile);
            FileStream fileStream = new FileStream(outputPath, FileMode.Create, FileAccess.ReadWrite);
            fileStream.Write(bytesOut, 0, bytesOut.Length);
            fileStream.Close();
        }

        /// <summary>
        /// Converts strIn to bytes, one character per byte, encrypts them with Key and the second
        /// IV through a fresh MachineLicense, and returns Base64. A 5-character string becomes 5
        /// bytes, one 16-byte block, and 24 Base64 characters. A character above U+00FF throws
        /// OverflowException here, outside any catch. A bad key yields the one-byte fallback, which
        /// encodes as "AA==".
        /// </summary>
        public static string EncryptToBase64(string strIn, byte[] Key)
        {
            byte[] myBytes = new byte[strIn.Length];
            for (int i = 0; i < strIn.Length; i++)
            {
                myBytes[i] = Convert.ToByte(strIn[i]);
            }

            MemoryStream ms = new MemoryStream();
            ms.Write(myBytes, 0, myBytes.Length);
            ms.Position = 0;

            MachineLicense license = new MachineLicense();
            byte[] encrypted = license.EncryptStreamWithKey(ms, Key, true);
            string res = Convert.ToBase64String(encrypted); // encoded by Base64 alg

            return res;
        }

        /// <summary>
        /// Joins the selected hardware identifiers in the fixed order board, CPU, network, drive. A
        /// DecryptString separator goes before a part only when id already has text. For example,
        /// with only useCpu and useDrive true, CPU "C" and drive "D" give "C", a separator, then
        /// "D". An empty part adds nothing itself, but a later part still gets a separator if
        /// earlier text exists; with all flags false the result is empty.
        /// </summary>
        internal static string BuildIdentifier(bool useBoard, bool useCpu, bool useNetwork, bool useDrive)
        {
            string id = "";
            if (useBoard)
            {
                id = GetBoardSerial();
            }

            if (useCpu)
            {
                if (id.Length > 0)
                {
                    id += ProcessMemoryAccessor.DecryptString(2944);
                }
                id += GetCpuId();
            }

            if (useNetwork)
            {
                if (id.Length > 0)
                {
                    id += ProcessMemoryAccessor.DecryptString(2950);
                }
                id += GetNetworkId();
            }

            if (useDrive)
            {
                if (id.Length > 0)
                {
                    id += ProcessMemoryAccessor.DecryptString(2956);
                }
                id += GetDriveSerial();
            }

            return id;
        }

        /// <summary>
        /// Reads the board serial once and caches it. In the loop, the first instance with a
        /// non-empty property string wins; an empty string resets HW and the next instance is
        /// tried. A null property value throws in ToString, the catch leaves boardSerial at its
        /// previous value, and the read flag is set anyway, so the failure is cached.
        /// </summary>
        private static string GetBoardSerial()
        {
            if (!boardSerialRead)
            {
                try
                {
                    string HW = string.Empty;
                    System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(2962));
                    System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
                    foreach (System.Management.ManagementObject oManagementObjectk in oManagementObjectCollection)
                    {
                        if (HW != string.Empty) continue;
                        HW = oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(2996)].Value.ToString();
                        if (HW.Length != 0) break;
                        HW = string.Empty;
                    }

                    boardSerial = HW;
                }
                catch
                {
                }

                boardSerialRead = true;
            }

            if (boardSerial == string.Empty)
            {
                boardSerial = "";
            }

            return boardSerial;
        }

        /// <summary>
        /// Same caching pattern as GetBoardSerial, except HW lives outside the try. It is stored
        /// even after an exception, so the cache holds whatever was collected before the failure.
        /// </summary>
        private static string GetDriveSerial()
        {
            if (!driveSerialRead)
            {
                string HW = string.Empty;
                try
                {
                    System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3022));
                    System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
                    foreach (System.Management.ManagementObject oManagementObjectk in oManagementObjectCollection)
                    {
                        if (HW != string.Empty) continue;
                        HW = oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3064)].Value.ToString();
                        if (HW.Length != 0) break;
                        HW = string.Empty;
                    }
                }
                catch
                {
                }

                driveSerial = HW;
                driveSerialRead = true;
            }

            if (driveSerial == string.Empty)
            {
                driveSerial = "";
            }

            return driveSerial;
        }

        /// <summary>
        /// Reads the CPU identifier once. An instance is skipped when its first checked property is
        /// null, its second is false, or its third is null. Otherwise the fourth property's text,
        /// with every occurrence of a DecryptString substring removed, becomes HW. The loop breaks
        /// on the next pass once HW is non-empty, so an id left empty after the replacement lets
        /// later instances be tried.
        /// </summary>
        private static string GetCpuId()
        {
            if (!cpuIdRead)
            {
                try
                {
                    string HW = string.Empty;
                    System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3092));
                    System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
                    foreach (System.Management.ManagementObject oManagementObjectk in oManagementObjectCollection)
                    {
                        if (HW != string.Empty) break;
                        if (oManagementObjectk[ProcessMemoryAccessor.DecryptString(3162)] == null) continue;
                        if (!(bool)oManagementObjectk[ProcessMemoryAccessor.DecryptString(3184)]) continue;
                        if (oManagementObjectk[ProcessMemoryAccessor.DecryptString(3206)] == null) continue;
                        HW = oManagementObjectk[ProcessMemoryAccessor.DecryptString(3230)].ToString();
                        HW = HW.Replace(ProcessMemoryAccessor.DecryptString(3254), "");
                    }

                    cpuId = HW;
                }
                catch
                {
                }

                cpuIdRead = true;
            }

            if (cpuId == string.Empty)
            {
                cpuId = "";
            }

            return cpuId;
        }

        /// <summary>
        /// Combines the primary and secondary adapter ids with a separator and caches the result.
        /// Both helpers catch their own exceptions and return an empty string, so the separator
        /// normally appears even when neither adapter yields an id.
        /// </summary>
        private static string GetNetworkId()
        {
            if (!networkIdRead)
            {
                try
                {
                    networkId = GetPrimaryAdapterId() + ProcessMemoryAccessor.DecryptString(3260) + GetSecondaryAdapterId();
                }
                catch
                {
                }

                networkIdRead = true;
            }

            if (networkId == string.Empty)
            {
                networkId = "";
            }

            return networkId;
        }

        /// <summary>
        /// Returns the first non-empty value found across the instances of a management class,
        /// skipping instances whose property entry or value is null. Any exception yields an empty
        /// string instead of propagating.
        /// </summary>
        private static string GetPrimaryAdapterId()
        {
            string HW = string.Empty;
            try
            {
                HW = string.Empty;
                System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3266));
                System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
                foreach (System.Management.ManagementObject oManagementObjectk in oManagementObjectCollection)
                {
                    if (oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3300)] == null) continue;
                    if (oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3318)].Value == null) continue;
                    if (HW != string.Empty) continue;
                    HW = oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3336)].Value.ToString();
                    if (HW.Length != 0) break;
                    HW = string.Empty;
                }
            }
            catch
            {
                HW = "";
            }

            return HW;
        }

        /// <summary>
        /// Runs the same search as GetPrimaryAdapterId over another management class, testing HW
        /// before the null checks. The first non-empty value ends the loop, and any exception gives
        /// an empty string.
        /// </summary>
        private static string GetSecondaryAdapterId()
        {
            string HW = string.Empty;
            try
            {
                HW = string.Empty;
                System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3354));
                System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
                foreach (System.Management.ManagementObject oManagementObjectk in oManagementObjectCollection)
                {
                    if (HW != string.Empty) continue;
                    if (oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3388)] == null) continue;
                    if (oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3416)].Value == null) continue;
                    HW = oManagementObjectk.Properties[ProcessMemoryAccessor.DecryptString(3444)].Value.ToString();
                    if (HW.Length != 0) break;
                    HW = string.Empty;
                }
            }
            catch
            {
                HW = "";
            }

            return HW;
        }

        /// <summary>
        /// Builds a profile the same way as CollectHardwareInfo, from three management classes, but
        /// returns the ArchiveReader itself instead of saved bytes. SaveToFile and
        /// CreateSystemProfileObject use it. Only the first instance of each class contributes an
        /// item, and query exceptions propagate.
        /// </summary>
        public static ArchiveReader CreateSystemProfile()
        {
            ArchiveReader profile = new ArchiveReader();

            System.Management.ManagementClass oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3472));
            System.Management.ManagementObjectCollection oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(3496));
                // A null checked value still adds the field, with an empty value, so every item
                // keeps a fixed field count.
                if (props[ProcessMemoryAccessor.DecryptString(3508)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(3536), props[ProcessMemoryAccessor.DecryptString(3564)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(3592), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(3620)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(3638), props[ProcessMemoryAccessor.DecryptString(3656)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(3674), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(3692)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(3730), props[ProcessMemoryAccessor.DecryptString(3768)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(3806), "", "");
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(3844));
            oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(3878));
                if (props[ProcessMemoryAccessor.DecryptString(3892)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(3920), props[ProcessMemoryAccessor.DecryptString(3948)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(3976), "", "");
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            oManagementClass = new System.Management.ManagementClass(ProcessMemoryAccessor.DecryptString(4004));
            oManagementObjectCollection = oManagementClass.GetInstances();
            foreach (System.Management.ManagementObject oManagementObject in oManagementObjectCollection)
            {
                System.Management.PropertyDataCollection props = oManagementObject.Properties;
                ItemSequence item = new ItemSequence(ProcessMemoryAccessor.DecryptString(4038));
                if (props[ProcessMemoryAccessor.DecryptString(4060)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(4088), props[ProcessMemoryAccessor.DecryptString(4116)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(4144), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(4172)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(4184), props[ProcessMemoryAccessor.DecryptString(4196)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(4208), "", "");
                if (props[ProcessMemoryAccessor.DecryptString(4220)].Value != null)
                    item.AddField(ProcessMemoryAccessor.DecryptString(4246), props[ProcessMemoryAccessor.DecryptString(4272)].Value.ToString(), "");
                else
                    item.AddField(ProcessMemoryAccessor.DecryptString(4298), "", "");
                AddRecordItem(GetProfileEntries(profile), item);
                break;
            }

            return profile;
        }

        /// <summary>
        /// Packs a date into four bytes (two taken from the formatted year, then month and day) and
        /// returns them encrypted with the second pair through EncryptBytesToHex. The year is
        /// formatted with a DecryptString format string, and characters 0–1 and 2–3 are each parsed
        /// as a decimal byte, so the formatted year needs at least four digits. Month (1–12) and
        /// day (1–31) always fit in a byte, and the 4 bytes encrypt to one 16-byte block.
        /// </summary>
        public static string EncodeDate(DateTime dt)
        {
            byte[] myBytes = new byte[4];
            myBytes[0] = Convert.ToByte(dt.Year.ToString(ProcessMemoryAccessor.DecryptString(4332)).Substring(0, 2));
            myBytes[1] = Convert.ToByte(dt.Year.ToString(ProcessMemoryAccessor.DecryptString(4340)).Substring(2, 2));
            myBytes[2] = Convert.ToByte(dt.Month);
            myBytes[3] = Convert.ToByte(dt.Day);

            return EncryptBytesToHex(myBytes);
        }

        /// <summary>
        /// Reverses EncodeDate. Every three characters of str are parsed as one decimal byte, so
        /// "012255" gives bytes 12 and 255, and trailing characters beyond a multiple of three are
        /// ignored. After decryption with the second pair, the first two bytes, each formatted and
        /// then concatenated, are parsed as the year. A failed decryption returns one byte, so
        /// reading dateBytes[1] throws IndexOutOfRangeException; an impossible date throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static DateTime DecodeDate(string str)
        {
            byte[] myBytes = new byte[str.Length / 3];
            for (int i = 0; i < str.Length / 3; i++)
            {
                myBytes[i] = Convert.ToByte(str.Substring(i * 3, 3));
            }

            MemoryStream msin = new MemoryStream();
            msin.Write(myBytes, 0, myBytes.Length);
            msin.Position = 0;

            MachineLicense license = new MachineLicense();
            byte[] dateBytes = license.DecryptStream(msin, true);
            DateTime dt = new DateTime(Convert.ToInt32(dateBytes[0].ToString(ProcessMemoryAccessor.DecryptString(4348)) + dateBytes[1].ToString(ProcessMemoryAccessor.DecryptString(4356))), dateBytes[2], dateBytes[3]);
   
            return dt;
        }

        /// <summary>
        /// Formats each byte with a format string from DecryptString and concatenates the results
        /// in order. An empty array gives an empty string.
        /// </summary>
        public static string BytesToHexString(byte[] bytesIn)
        {
            string hex = "";
            for (int i = 0; i < bytesIn.Length; i++)
            {
                hex += bytesIn[i].ToString(ProcessMemoryAccessor.DecryptString(4364));
            }

            return hex;
        }

        /// <summary>
        /// Encrypts bytesIn with the second key pair through a new instance and formats the
        /// ciphertext with BytesToHexString. n input bytes give 16 × (n / 16 + 1) ciphertext bytes
        /// before formatting, so 32 hash bytes become 48.
        /// </summary>
        public static string EncryptBytesToHex(byte[] bytesIn)
        {
            MemoryStream ms = new MemoryStream();
            ms.Write(bytesIn, 0, bytesIn.Length);
            ms.Position = 0;

            MachineLicense license = new MachineLicense();
            byte[] encrypted = license.EncryptStream(ms, true);
    
            return BytesToHexString(encrypted);
        }

        /// <summary>
        /// Encrypts strIn with Key and the second IV, as EncryptToBase64 does, then hashes the
        /// Base64 text with ComputeHashBase64. The result is a 44-character Base64 SHA-256 digest
        /// that cannot be turned back into strIn.
        /// </summary>
        public static string EncryptAndHash(string strIn, byte[] Key)
        {
            byte[] myBytes = new byte[strIn.Length];
            for (int i = 0; i < strIn.Length; i++)
            {
                myBytes[i] = Convert.ToByte(strIn[i]);
            }

            MemoryStream ms = new MemoryStream();
            ms.Write(myBytes, 0, myBytes.Length);
            ms.Position = 0;

            MachineLicense license = new MachineLicense();
            byte[] encrypted = license.EncryptStreamWithKey(ms, Key, true);

            return ComputeHashBase64(Convert.ToBase64String(encrypted));
        }

        /// <summary>
        /// Treats each character as one byte, throwing OverflowException above U+00FF, and returns
        /// the bytes encrypted with the second pair through EncryptBytesToHex.
        /// </summary>
        public static string StringToHexString(string strIn)
        {
            byte[] myBytes = new byte[strIn.Length];
            for (int i = 0; i < strIn.Length; i++)
            {
                myBytes[i] = Convert.ToByte(strIn[i]);
            }

            return EncryptBytesToHex(myBytes);
        }

        /// <summary>
        /// Parses three-character decimal groups into bytes as DecodeDate does, decrypts them with
        /// the second pair, and maps each plaintext byte to the character with the same code
        /// (0–255). On decryption failure, the one-byte fallback becomes a single U+0000 character
        /// rather than an exception.
        /// </summary>
        public static string DecodeBytesFromText(string str)
        {
            byte[] myBytes = new byte[str.Length / 3];
            for (int i = 0; i < str.Length / 3; i++)
            {
                myBytes[i] = Convert.ToByte(str.Substring(i * 3, 3));
            }

            MemoryStream msin = new MemoryStream();
            msin.Write(myBytes, 0, myBytes.Length);
            msin.Position = 0;

            MachineLicense license = new MachineLicense();
            byte[] decryptedBytes = license.DecryptStream(msin, true);
            string decryptedText = "";
            for (int i = 0; i < decryptedBytes.Length; i++)
            {
                decryptedText += Convert.ToChar(decryptedBytes[i]);
            }

            return decryptedText;
        }

        /// <summary>
        /// Runs once, before the type's first use. It initializes startup and bootstrapper code,
        /// then resets the four hardware caches so the first call to each getter performs its
        /// query. An exception here leaves the type unusable for the rest of the process, surfacing
        /// as TypeInitializationException.
        /// </summary>
        static MachineLicense()
        {
            Startup.Initializer.Initialize();
            LicenseSupport.Bootstrapper.Initialize();
            VerifyEnvironment();

            boardSerial = "";
            boardSerialRead = false;

            driveSerial = "";
            driveSerialRead = false;

            cpuId = "";
            cpuIdRead = false;

            networkId = "";
            networkIdRead = false;
        }


        /// <summary>
        /// Forwards to LicenseSupport.Bootstrapper.Initialize; both constructors call it right
        /// after calling Initialize directly.
        /// </summary>
        internal static void VerifyEnvironment()
        {
            LicenseSupport.Bootstrapper.Initialize();
        }

        /// <summary>
        /// Returns true unconditionally; no state is consulted.
        /// </summary>
        internal static bool IsReady()
        {
            return true;
        }

        /// <summary>
        /// Returns false unconditionally; no state is consulted.
        /// </summary>
        internal static bool IsStopped()
        {
            return false;
        }

        /// <summary>
        /// This and the methods below each cast their Object parameters to one concrete type and
        /// forward a single call. An argument of another type throws InvalidCastException.
        /// </summary>
        internal static long GetStreamLength(Object stream)
        {
            return ((Stream)stream).Length;
        }

        /// <summary>
        /// Returns the count actually read, which may be less than count; 0 means the end of the
        /// stream.
        /// </summary>
        internal static int ReadStream(Object stream, Object buffer, int offset, int count)
        {
            return ((Stream)stream).Read((byte[])buffer, offset, count);
        }

        internal static void WriteStream(Object stream, Object buffer, int offset, int count)
        {
            ((Stream)stream).Write((byte[])buffer, offset, count);
        }

        internal static void CloseStream(Object stream)
        {
            ((Stream)stream).Close();
        }

        internal static int GetStringLength(Object text)
        {
            return ((string)text).Length;
        }

        internal static char GetCharAt(Object text, int i)
        {
            return ((string)text)[i];
        }

        /// <summary>
        /// Convert.ToByte(char) throws OverflowException for characters above U+00FF, the same rule
        /// the key conversion loops follow.
        /// </summary>
        internal static byte CharToByte(char c)
        {
            return System.Convert.ToByte(c);
        }

        /// <summary>
        /// Sets the mode on any SymmetricAlgorithm, such as the RijndaelManaged instances used
        /// above.
        /// </summary>
        internal static void SetCipherMode(Object algorithm, CipherMode mode)
        {
            ((SymmetricAlgorithm)algorithm).Mode = mode;
        }

        internal static object CreateEncryptor(Object algorithm, Object key, Object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateEncryptor((byte[])key, (byte[])iv);
        }

        internal static object StreamToArray(Object stream)
        {
            return ((MemoryStream)stream).ToArray();
        }

        /// <summary>
        /// Must be called once after the last write so the final padded block reaches the
        /// underlying stream; a second call throws NotSupportedException.
        /// </summary>
        internal static void FlushCryptoStream(Object cryptoStream)
        {
            ((CryptoStream)cryptoStream).FlushFinalBlock();
        }

        internal static object ExceptionToString(Object exception)
        {
            return ((Exception)exception).ToString();
        }

        /// <summary>
        /// A null argument casts to a null string and concatenates as empty.
        /// </summary>
        internal static object JoinFourStrings(Object first, Object second, Object third, Object fourth)
        {
            return (string)first + (string)second + (string)third + (string)fourth;
        }

        /// <summary>
        /// Shows a modal box and returns the button the user pressed.
        /// </summary>
        internal static DialogResult ShowMessage(Object message)
        {
            return MessageBox.Show((string)message);
        }

        internal static object CreateDecryptor(Object algorithm, Object key, Object iv)
        {
            return ((SymmetricAlgorithm)algorithm).CreateDecryptor((byte[])key, (byte[])iv);
        }

        /// <summary>
        /// Returns the instances of the class as a collection, which callers walk with
        /// GetEnumerator, MoveNextItem and GetCurrentObject.
        /// </summary>
        internal static object GetInstances(Object managementClass)
        {
            return ((System.Management.ManagementClass)managementClass).GetInstances();
        }

        internal static object GetEnumerator(Object collection)
        {
            return ((System.Management.ManagementObjectCollection)collection).GetEnumerator();
        }

        /// <summary>
        /// Valid only after MoveNextItem has returned true.
        /// </summary>
        internal static object GetCurrentObject(Object enumerator)
        {
            return ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)enumerator).Current;
        }

        internal static object GetProperties(Object managementObject)
        {
            return ((System.Management.ManagementBaseObject)managementObject).Properties;
        }

        /// <summary>
        /// Looks up the named PropertyData; GetPropertyValue then reads its Value, which may be
        /// null.
        /// </summary>
        internal static object GetPropertyData(Object properties, Object name)
        {
            return ((System.Management.PropertyDataCollection)properties)[(string)name];
        }

        internal static object GetPropertyValue(Object property)
        {
            return ((System.Management.PropertyData)property).Value;
        }

        /// <summary>
        /// Adds a named field with a value and unit to the item, the same call the profile builders
        /// make with an empty unit.
        /// </summary>
        internal static void AppendRecordField(Object item, Object name, Object value, Object unit)
        {
            ((ItemSequence)item).AddField((string)name, (string)value, (string)unit);
        }

        /// <summary>
        /// Returns the profile's entry list, meant to be passed to AddRecordItem.
        /// </summary>
        internal static object GetProfileEntries(Object profile)
        {
            return ((ArchiveReader)profile).Entries();
        }

        internal static void AddRecordItem(Object entries, Object item)
        {
            ((EntryList)entries).Add((ItemSequence)item);
        }

        internal static bool MoveNextItem(Object enumerator)
        {
            return ((System.Management.ManagementObjectCollection.ManagementObjectEnumerator)enumerator).MoveNext();
        }

        /// <summary>
        /// Disposes any IDisposable, for example a management collection or enumerator.
        /// </summary>
        internal static void DisposeObject(Object disposable)
        {
            ((System.IDisposable)disposable).Dispose();
        }

        /// <summary>
        /// Writes the profile as text to the writer, as CollectHardwareInfo does with its
        /// StreamWriter.
        /// </summary>
        internal static void WriteProfile(Object profile, Object writer)
        {
            ((ArchiveReader)profile).Save((System.IO.TextWriter)writer);
        }

        /// <summary>
        /// UTF-16 little-endian, matching the encoding the hash methods above apply to their input.
        /// </summary>
        internal static object GetUnicodeEncoding()
        {
            return System.Text.Encoding.Unicode;
        }

        internal static object GetBytesFromEncoding(Object encoding, Object text)
        {
            return ((System.Text.Encoding)encoding).GetBytes((string)text);
        }

        internal static object CreateSha256()
        {
            return System.Security.Cryptography.SHA256.Create();
        }

        internal static object ComputeHashOf(Object algorithm, Object data)
        {
            return ((System.Security.Cryptography.HashAlgorithm)algorithm).ComputeHash((byte[])data);
        }

        /// <summary>
        /// Encrypts with the second key pair and formats the bytes. This creates a MachineLicense
        /// and so runs license validation.
        /// </summary>
        internal static object EncryptBytesToHexObject(Object bytes)
        {
            return EncryptBytesToHex((byte[])bytes);
        }

        /// <summary>
        /// Reverses the array in place, as ComputeReversedHash does before hashing.
        /// </summary>
        internal static void ReverseBytes(Object bytes)
        {
            System.Array.Reverse((Array)bytes);
        }

        internal static object ToBase64(Object bytes)
        {
            return System.Convert.ToBase64String((byte[])bytes);
        }

        internal static object CreateSystemProfileObject()
        {
            return CreateSystemProfile();
        }

        /// <summary>
        /// Returns whatever ProfileSerializer.Serialize produces; SaveToFile casts it to a byte
        /// array.
        /// </summary>
        internal static object SerializeProfile(Object profile)
        {
            return ProfileSerializer.Serialize((ArchiveReader)profile);
        }

        internal static void SetStreamPosition(Object stream, long position)
        {
            ((Stream)stream).Position = position;
        }

        /// <summary>
        /// Encrypts through the given instance with a supplied key and the IV picked by
        /// useSecondKeyPair.
        /// </summary>
        internal static object EncryptStreamWithKeyObject(Object license, Object stream, Object key, bool useSecondKeyPair)
        {
            return ((MachineLicense)license).EncryptStreamWithKey((MemoryStream)stream, (byte[])key, useSecondKeyPair);
        }

        /// <summary>
        /// Returns the cached board serial, querying it on the first call.
        /// </summary>
        internal static object ReadBoardSerialObject()
        {
            return GetBoardSerial();
        }

        internal static object ConcatStrings(Object first, Object second)
        {
            return (string)first + (string)second;
        }

        internal static object ReadCpuIdObject()
        {
            return GetCpuId();
        }

        internal static object ReadNetworkIdObject()
        {
            return GetNetworkId();
        }

        internal static object ReadDriveSerialObject()
        {
            return GetDriveSerial();
        }

        /// <summary>
        /// Compares string contents, not references; two nulls are equal.
        /// </summary>
        internal static bool StringEquals(Object left, Object right)
        {
            return (string)left == (string)right;
        }

        /// <summary>
        /// Reads a property through the object's indexer, as GetCpuId does, rather than through
        /// PropertyData.
        /// </summary>
        internal static object GetManagementProperty(Object managementObject, Object name)
        {
            return ((System.Management.ManagementBaseObject)managementObject)[(string)name];
        }

        /// <summary>
        /// Replaces every occurrence of oldValue; an empty oldValue throws ArgumentException.
        /// </summary>
        internal static object ReplaceText(Object text, Object oldValue, Object newValue)
        {
            return ((String)text).Replace((string)oldValue, (string)newValue);
        }

        internal static object ReadPrimaryAdapterIdObject()
        {
            return GetPrimaryAdapterId();
        }

        internal static object ReadSecondaryAdapterIdObject()
        {
            return GetSecondaryAdapterId();
        }

        internal static object ConcatThreeStrings(Object first, Object second, Object third)
        {
            return (string)first + (string)second + (string)third;
        }

        /// <summary>
        /// Throws ArgumentOutOfRangeException when startIndex plus length runs past the end of the
        /// text.
        /// </summary>
        internal static Object GetSubstring(Object text, int startIndex, int length)
        {
            return ((String)text).Substring(startIndex, length);
        }

        /// <summary>
        /// Parses a decimal string. A null string yields 0, and values outside 0–255 throw
        /// OverflowException.
        /// </summary>
        internal static byte ParseByte(Object text)
        {
            return System.Convert.ToByte((string)text);
        }

        /// <summary>
        /// Throws OverflowException for values outside 0–255.
        /// </summary>
        internal static byte IntToByte(int i)
        {
            return System.Convert.ToByte(i);
        }

        /// <summary>
        /// Decrypts through the given instance and returns the one-byte fallback on failure.
        /// </summary>
        internal static object DecryptStreamObject(Object license, Object stream, bool useSecondKeyPair)
        {
            return ((MachineLicense)license).DecryptStream((MemoryStream)stream, useSecondKeyPair);
        }

        /// <summary>
        /// Parses a decimal string as Int32; a null string yields 0.
        /// </summary>
        internal static int ParseInt(Object text)
        {
            return System.Convert.ToInt32((string)text);
        }

        internal static object EncryptStreamObject(Object license, Object stream, bool useSecondKeyPair)
        {
            return ((MachineLicense)license).EncryptStream((MemoryStream)stream, useSecondKeyPair);
        }

        internal static object BytesToHexStringObject(Object bytes)
        {
            return BytesToHexString((byte[])bytes);
        }

        internal static object ComputeHashBase64Object(Object key)
        {
            return ComputeHashBase64((string)key);
        }

        /// <summary>
        /// Maps a byte to the character with the same code, as DecodeBytesFromText does for each
        /// plaintext byte.
        /// </summary>
        internal static char ByteToChar(byte b)
        {
            return System.Convert.ToChar(b);
        }

        /// <summary>
        /// string.Concat on objects calls ToString on each argument and treats null as empty.
        /// </summary>
        internal static object ConcatObjects(Object first, Object second)
        {
            return string.Concat(first, second);
        }
    }
}
