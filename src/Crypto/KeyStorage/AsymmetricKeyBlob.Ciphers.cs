/*
 * Collects X.509 certificates from the blob's entries, builds password-based symmetric ciphers for
 * encrypting and decrypting byte arrays and PKCS#7 EncryptedData payloads, and adds decoded DSA or
 * RSA private keys to the key list. DecryptPayload reads the algorithm identifier, salt and
 * iteration count from the payload and hands them to DecryptWithKey, which, like EncryptWithKey,
 * gets its cipher from CreateCipher. CreateCipher derives key and IV from the instance's password,
 * so that password must be set before any encrypt or decrypt call. Certificates are cached in the
 * instance's collection and rebuilt only while certificatesDirty is set.
 */
namespace Crypto.KeyStorage
{
    using Asn1Encoding;
    using ProcessMemoryTools;
    using System;
    using System.Collections;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal partial class AsymmetricKeyBlob : ICloneable
    {
        /// <summary>
        /// Maps an algorithm identifier string to a switch index from 0 to 11 in CreateCipher; it
        /// is shared by all instances, filled on first use, and assigned only after all twelve
        /// entries have been added.
        /// </summary>
        private static Hashtable algorithmIndices;

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        public Mono.Security.X509.X509CertificateCollection GetCertificates()
        {
            // Entries are built only while certificatesDirty is set, so later calls return the same collection
            // without re-reading the entries.
            if (this.certificatesDirty)
            {
                // Empties the collection first so a rebuild never adds records twice.
                ClearCollection(this.certificates);
                IEnumerator enumerator = this.entries.GetEnumerator();
                try
                {
                    while (enumerator.MoveNext())
                    {
                        KeyEntry entry = (KeyEntry) enumerator.Current;
                        // Only entries whose type equals the string returned for identifier 29170
                        // become certificates; every other entry is skipped.
                        if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(29170)))
                        {
                            continue;
                        }
                        Asn1Element element = (Asn1Element) GetEntryElement(entry);
                        // Item 1 of the entry's element holds bytes parsed as a PKCS#7
                        // ContentInfo, and item 0 of that ContentInfo's content holds the encoded
                        // certificate passed to the X509Certificate constructor.
                        Asn1Element keyElement = (Asn1Element) GetAt(element, 1);
                        Mono.Security.PKCS7.ContentInfo sequence = new Mono.Security.PKCS7.ContentInfo((byte[]) GetContent(keyElement));
                        AddCertificateToCollection(this.certificates, new Mono.Security.X509.X509Certificate((byte[]) GetContent(GetAt(GetContentInfoContent(sequence), 0))));
                    }
                }
                finally
                {
                    // The enumerator is disposed in finally, as a foreach loop would do, even when
                    // parsing an entry throws.
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        disposable.Dispose();
                    }
                }
                // Cleared after a full pass, so a throw partway leaves certificatesDirty set and the next
                // call rebuilds from scratch.
                this.certificatesDirty = false;
            }
            return this.certificates;
        }

        [MethodImpl(MethodImplOptions.NoInlining), SpecialName]
        internal RandomNumberGenerator GetRandomSource()
        {
            // The generator is created on first call and the same instance is returned on every
            // later call.
            if (this.randomSource == null)
            {
                this.randomSource = RandomNumberGenerator.Create();
            }
            return this.randomSource;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool ArraysEqual(byte[] first, byte[] second)
        {
            // Arrays of different length are unequal without looking at their bytes; a null
            // argument throws on the Length access.
            if (first.Length != second.Length)
            {
                return false;
            }
            for (int i = 0; i < first.Length; i++)
            {
                // Returns at the first differing byte, so {1,2,3} against {1,2,4} compares three
                // pairs and returns false at index 2.
                if (first[i] != second[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Builds a context from the password, salt and iteration count, looks up algorithmOid in
        /// algorithmIndices, and lets the matching case pick a hash name, an algorithm name and,
        /// where needed, key and IV lengths that differ from the defaults. The key, and the IV when
        /// one is used, are then derived from that context.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SymmetricAlgorithm CreateCipher(string algorithmOid, byte[] salt, int iterationCount)
        {
            SymmetricAlgorithm algorithm;
            string algorithmName = null;
            // Eight-byte key and IV are used unchanged by cases 0, 1 and 4; the other cases
            // override one or both.
            int keyLength = 8;
            int ivLength = 8;
            if (algorithmIndices == null)
            {
                // Initial capacity 26 with load factor 0.5 leaves room for the twelve entries
                // added below.
                Hashtable hashtable = new Hashtable(26, 0.5f);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29226), 0);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29270), 1);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29314), 2);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29358), 3);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29402), 4);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29448), 5);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29494), 6);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29544), 7);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29594), 8);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29644), 9);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29694), 10);
                hashtable.Add(ProcessMemoryAccessor.DecryptString(29744), 11);
                algorithmIndices = hashtable;
            }
            CipherContext context = new CipherContext();
            SetContextPassword(context, this.password);
            SetContextSalt(context, salt);
            SetContextIterationCount(context, iterationCount);
            object index;
            // The null test comes first because Hashtable throws on a null key; an unknown
            // identifier yields null and is reported with the same NotSupportedException message.
            if (algorithmOid == null || (index = algorithmIndices[algorithmOid]) == null)
            {
                throw new NotSupportedException(string.Format(ProcessMemoryAccessor.DecryptString(30074), algorithmOid));
            }
            switch ((int) index)
            {
                case 0:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29794));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29804);
                    break;

                case 1:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29814));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29824);
                    break;

                case 2:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29834));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29844);
                    keyLength = 4;
                    break;

                case 3:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29854));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29864);
                    keyLength = 4;
                    break;

                case 4:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29874));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29886);
                    break;

                case 5:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29896));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29908);
                    keyLength = 4;
                    break;

                // Cases 6 and 7 set ivLength to 0, so no IV is derived and the cipher mode is left
                // as the algorithm created it; case 7, for example, gets only a 5-byte key.
                case 6:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29918));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29930);
                    keyLength = 16;
                    ivLength = 0;
                    break;

                case 7:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29940));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29952);
                    keyLength = 5;
                    ivLength = 0;
                    break;

                case 8:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29962));
                    algorithmName = ProcessMemoryAccessor.DecryptString(29974);
                    keyLength = 24;
                    break;

                case 9:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(29996));
                    algorithmName = ProcessMemoryAccessor.DecryptString(30008);
                    keyLength = 16;
                    break;

                case 10:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(30030));
                    algorithmName = ProcessMemoryAccessor.DecryptString(30042);
                    keyLength = 16;
                    break;

                case 11:
                    SetContextHashName(context, ProcessMemoryAccessor.DecryptString(30052));
                    algorithmName = ProcessMemoryAccessor.DecryptString(30064);
                    keyLength = 5;
                    break;

                // The table holds only indices 0 to 11, all handled above, so this branch is
                // reached only if the table gains an index with no case.
                default:
                    throw new NotSupportedException(string.Format(ProcessMemoryAccessor.DecryptString(30074), algorithmOid));
            }
            // The algorithm is created from the name chosen in the switch, not from the caller's
            // algorithmOid.
            algorithm = SymmetricAlgorithm.Create(algorithmName);
            // The key is derived before the IV from the same context, so changing this order
            // changes which bytes each receives.
            algorithm.Key = (byte[]) DeriveContextKey(context, keyLength);
            // CBC mode is set only together with a derived IV.
            if (ivLength > 0)
            {
                algorithm.IV = (byte[]) DeriveContextIV(context, ivLength);
                algorithm.Mode = CipherMode.CBC;
            }
            return algorithm;
        }

        /// <summary>
        /// Decrypts the whole array in one TransformFinalBlock call, so padding or length errors
        /// surface as exceptions here rather than as partial output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] DecryptWithKey(string algorithmOid, byte[] salt, int iterationCount, byte[] data)
        {
            ICryptoTransform transform = null;
            byte[] buffer = null;
            SymmetricAlgorithm algorithm = null;
            try
            {
                algorithm = this.CreateCipher(algorithmOid, salt, iterationCount);
                transform = algorithm.CreateDecryptor();
                buffer = transform.TransformFinalBlock(data, 0, data.Length);
            }
            finally
            {
                // If CreateCipher throws, algorithm stays null and there is nothing to clear;
                // otherwise Clear runs even when decryption throws.
                if (algorithm != null)
                {
                    algorithm.Clear();
                }
            }
            return buffer;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] DecryptPayload(Mono.Security.PKCS7.EncryptedData encryptedData)
        {
            // The algorithm identifier's content type gives the cipher identifier, item 0 of its
            // content gives the salt and item 1 the iteration count, so these must match the
            // values used when the payload was encrypted.
            string algorithmOid = (string) GetContentType(GetEncryptedDataAlgorithm(encryptedData));
            byte[] salt = (byte[]) GetContent(GetAt(GetContentInfoContent(GetEncryptedDataAlgorithm(encryptedData)), 0));
            int iterations = DecodeInteger(GetAt(GetContentInfoContent(GetEncryptedDataAlgorithm(encryptedData)), 1));
            byte[] encryptedContent = (byte[]) GetEncryptedDataContent(encryptedData);
            return this.DecryptWithKey(algorithmOid, salt, iterations, encryptedContent);
        }

        /// <summary>
        /// Encrypts the whole array in one TransformFinalBlock call with a cipher derived from the
        /// same password, salt and iteration count rules as DecryptWithKey.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] EncryptWithKey(string algorithmOid, byte[] salt, int iterationCount, byte[] data)
        {
            byte[] buffer = null;
            // CreateCipher runs before the try, so an unsupported identifier propagates with no
            // cipher to release.
            SymmetricAlgorithm algorithm = this.CreateCipher(algorithmOid, salt, iterationCount);
            try
            {
                ICryptoTransform transform = algorithm.CreateEncryptor();
                buffer = transform.TransformFinalBlock(data, 0, data.Length);
            }
            finally
            {
                if (algorithm != null)
                {
                    algorithm.Dispose();
                }
            }
            return buffer;
        }

        /// <summary>
        /// The first byte of the private key bytes selects the decoder: 2, the ASN.1 INTEGER tag,
        /// goes to the DSA decoder and 0x30, the SEQUENCE tag, to the RSA decoder. An empty array
        /// throws IndexOutOfRangeException when that byte is read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddDecodedKey(Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo)
        {
            byte[] keyBytes = (byte[]) GetPrivateKeyBytes(keyInfo);
            byte tag = keyBytes[0];
            if (tag == 2)
            {
                this.keys.Add(DecodeDsa(keyBytes, default(DSAParameters)));
            }
            else if (tag == 0x30)
            {
                this.keys.Add(DecodeRsa(keyBytes));
            }
            else
            {
                // The key bytes are zeroed before throwing, so the rejected array no longer holds
                // the key when the exception reaches the caller.
                Array.Clear(keyBytes, 0, keyBytes.Length);
                throw new CryptographicException(ProcessMemoryAccessor.DecryptString(30102));
            }
            // The key bytes are zeroed after a successful decode as well, so the decoded key
            // object is the only remaining form of the key in this method.
            Array.Clear(keyBytes, 0, keyBytes.Length);
        }
    }
}
