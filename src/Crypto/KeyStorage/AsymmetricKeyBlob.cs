/*
 * Reads an ASN.1-encoded, password-protected key store into memory and returns the private keys it
 * holds. The constructors set the password first and then call DecodeStore, because both the MAC
 * check and the decryption of encrypted sections read the stored password bytes. DecodeStore
 * checks the outer structure and verifies the optional MAC against a keyed hash of the content. It
 * then walks the safes and passes each bag to ParseBag. GetKeys later turns the collected entries
 * into key objects, and rebuilds its cached list only while keysDirty is set.
 */
namespace Crypto.KeyStorage
{
    using System;
    using System.Collections;
    using System.Security.Cryptography;
    using System.ComponentModel;
    using Asn1Encoding;

    [System.ComponentModel.LicenseProviderAttribute(typeof(AsnLicensing.KeyLicenseProvider))]
    internal partial class AsymmetricKeyBlob : ICloneable
    {
        /// <summary>
        /// Shared starting value that the default constructor copies into iterationCount for each
        /// new instance.
        /// </summary>
        static int defaultIterationCount;
        static int maximumPasswordLength;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public AsymmetricKeyBlob()
        {
            // Runs before any field is set up: LicenseManager.Validate throws a LicenseException
            // when no valid license is granted, so no instance is built without one.
            System.ComponentModel.LicenseManager.Validate(typeof(AsymmetricKeyBlob));
            LicenseSupport.Bootstrapper.Initialize();

            {
                // iterationCount starts at the shared static value and is overwritten with the stored
                // count when MAC data is read.
                this.iterationCount = defaultIterationCount;
                // keys holds the key objects that GetKeys builds, and entries holds the parsed
                // bags they are built from.
                this.keys = new System.Collections.ArrayList();
                this.certificates = new Mono.Security.X509.X509CertificateCollection();
                // Both flags start false, so GetKeys returns the empty keys list until something
                // sets keysDirty.
                this.keysDirty = false;
                this.certificatesDirty = false;
                this.entries = new System.Collections.ArrayList();
            }

        }

        // An encoded store opened without a password.
        public AsymmetricKeyBlob(byte[] data) : this()
        {
            // Passing null leaves password null, so the MAC check and decryption in DecodeStore
            // run with no password bytes.
            SetPassword(null);
            DecodeStore(data);
        }

        public AsymmetricKeyBlob(byte[] data, string password) : this()
        {
            // The password must be set before DecodeStore runs, because DecodeStore reads it for
            // the MAC digest and for DecryptPayload.
            SetPassword(password);
            DecodeStore(data);
        }

        /// <summary>
        /// Holds the password bytes exactly as SetPassword builds them: null, two zero bytes for an
        /// empty string, or the encoded characters, usually followed by two zero bytes.
        /// </summary>
        private byte[] password;

        private System.Collections.ArrayList keys;

        private Mono.Security.X509.X509CertificateCollection certificates;

        /// <summary>
        /// When set, the keys list no longer matches entries; GetKeys rebuilds the list and then
        /// clears this flag.
        /// </summary>
        private bool keysDirty;

        private bool certificatesDirty;

        private int iterationCount;

        private System.Collections.ArrayList entries;

        private System.Security.Cryptography.RandomNumberGenerator randomSource;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void DecodeStore(byte[] encoded)
        {
            Asn1Element root = new Asn1Element(encoded);
            // Tag 48 is a DER SEQUENCE. The store must be one, holding a version INTEGER (tag 2),
            // a ContentInfo and an optional third element with MAC data.
            if (GetTag(root) != 48)
            {
                throw new System.ArgumentException(Resources2.StringTable.GetString(37842));
            }

            Asn1Element version = (Asn1Element)GetAt(root, 0);
            if (GetTag(version) != 2)
            {
                throw new System.ArgumentException(Resources2.StringTable.GetString(37550));
            }

            Mono.Security.PKCS7.ContentInfo content =
                new Mono.Security.PKCS7.ContentInfo((byte[])EncodeElement(GetAt(root, 1)));
            // The outer ContentInfo must carry the same content type that the loop below reads
            // without decryption.
            if (NotEqualStrings(GetContentType(content), Resources2.StringTable.GetString(37592)))
            {
                throw new System.ArgumentException(Resources2.StringTable.GetString(37968));
            }

            // A third element means MAC data is present; without it, no digest is compared.
            if (GetCount(root) > 2)
            {
                Asn1Element macData = (Asn1Element)GetAt(root, 2);
                if (GetTag(macData) != 48)
                {
                    throw new System.ArgumentException(Resources2.StringTable.GetString(37436));
                }

                Asn1Element digestInfo = (Asn1Element)GetAt(macData, 0);
                if (GetTag(digestInfo) != 48)
                {
                    throw new System.ArgumentException(Resources2.StringTable.GetString(37436));
                }

                Asn1Element digestAlgorithm = (Asn1Element)GetAt(digestInfo, 0);
                // Only one digest algorithm is accepted, and any other OID is rejected before
                // hashing.
                string algorithm = (string)DecodeOid(GetAt(digestAlgorithm, 0));
                if (NotEqualStrings(algorithm, Resources2.StringTable.GetString(37154)))
                {
                    throw new System.ArgumentException(Resources2.StringTable.GetString(37716));
                }

                // The stored digest is the second element of the DigestInfo. The salt, an OCTET
                // STRING with tag 4, follows the DigestInfo inside the MAC data.
                byte[] expectedDigest = (byte[])GetContent(GetAt(digestInfo, 1));

                Asn1Element salt = (Asn1Element)GetAt(macData, 1);
                if (GetTag(salt) != 4)
                {
                    throw new System.ArgumentException(Resources2.StringTable.GetString(37680));
                }

                // The iteration count defaults to 1 when the MAC data holds only the digest and
                // salt. This field carries that count into ComputeKeyedHash.
                iterationCount = 1;
                if (GetCount(macData) > 2)
                {
                    Asn1Element iterations = (Asn1Element)GetAt(macData, 2);
                    if (GetTag(iterations) != 2)
                    {
                        throw new System.ArgumentException(Resources2.StringTable.GetString(37796));
                    }

                    iterationCount = DecodeInteger(iterations);
                }

                // The MAC covers the raw bytes inside the outer ContentInfo, which are the same
                // bytes parsed below as the list of safes. Password, salt and iteration count all
                // feed ComputeKeyedHash, so a wrong password shows up here as a digest mismatch
                // and raises CryptographicException.
                byte[] data = (byte[])GetContent(GetAt(GetContentInfoContent(content), 0));
                byte[] actualDigest = ComputeKeyedHash(password, (byte[])GetContent(salt), iterationCount, data);
                if (!ArraysEqual(expectedDigest, actualDigest))
                {
                    throw new System.Security.Cryptography.CryptographicException(Resources2.StringTable.GetString(37462));
                }
            }

            Asn1Element safes = new Asn1Element((byte[])GetContent(GetAt(GetContentInfoContent(content), 0)));
            for (int index = 0; index < GetCount(safes); index++)
            {
                Mono.Security.PKCS7.ContentInfo safe =
                    new Mono.Security.PKCS7.ContentInfo((byte[])EncodeElement(GetAt(safes, index)));
                string contentType = (string)GetContentType(safe);

                // Each safe is itself a ContentInfo. This type holds its bags directly, while the
                // next type wraps them in EncryptedData that DecryptPayload opens with the stored
                // password.
                if (contentType == Resources2.StringTable.GetString(37592))
                {
                    Asn1Element bags = new Asn1Element((byte[])GetContent(GetAt(GetContentInfoContent(safe), 0)));
                    for (int bagIndex = 0; bagIndex < GetCount(bags); bagIndex++)
                    {
                        Asn1Element bag = (Asn1Element)GetAt(bags, bagIndex);
                        // Parsed bags are collected through ParseBag; GetKeys reads them
                        // later from the entries list.
                        ParseBag(bag);
                    }
                }
                else if (contentType == Resources2.StringTable.GetString(37636))
                {
                    Mono.Security.PKCS7.EncryptedData payload =
                        new Mono.Security.PKCS7.EncryptedData((byte[])EncodeElement(GetAt(GetContentInfoContent(safe), 0)));
                    Asn1Element bags = new Asn1Element(DecryptPayload(payload));
                    for (int bagIndex = 0; bagIndex < GetCount(bags); bagIndex++)
                    {
                        Asn1Element bag = (Asn1Element)GetAt(bags, bagIndex);
                        ParseBag(bag);
                    }
                }
                else if (contentType == Resources2.StringTable.GetString(37752))
                {
                    // A third known content type is recognised but not supported, and any other
                    // type is rejected.
                    throw new System.NotImplementedException(Resources2.StringTable.GetString(37870));
                }
                else
                {
                    throw new System.ArgumentException(Resources2.StringTable.GetString(37914));
                }
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetPassword(string value)
        {
            int length;
            int terminator;
            if (value == null)
            {
                this.password = null;
                return;
            }

            // An empty string yields two zero bytes, which is only a terminator.
            if (GetStringLength(value) <= 0)
            {
                this.password = new byte[2];
                return;
            }

            length = GetStringLength(value);
            terminator = 0;
            // Strings at or over the limit are cut to the limit and get no terminator. Shorter
            // strings get a two-byte zero terminator unless their last character is already '\0'.
            if (length >= GetPasswordLengthLimit())
            {
                length = GetPasswordLengthLimit();
            }
            else if (GetCharAt(value, length - 1) != 0)
            {
                terminator = 1;
            }

            // The shift applies after the addition, so the size is (length + terminator) * 2. For
            // "abc", 3 characters plus 1 terminator give 8 bytes; the encoder fills 6 and the last
            // 2 stay zero because new arrays are zero-filled.
            this.password = new byte[length + terminator << 1];
            EncodeStringBytes(GetBigEndianUnicode(), value, 0, length, this.password, 0);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public int GetIterationCount()
        {
            return iterationCount;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public void SetIterationCount(int value)
        {
            // This only sets the field; DecodeStore overwrites it whenever the store carries MAC
            // data.
            iterationCount = value;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        [System.Runtime.CompilerServices.SpecialName]
        public System.Collections.ArrayList GetKeys()
        {
            // The list is rebuilt only while keysDirty is set; otherwise the objects from the last
            // rebuild are returned.
            if (keysDirty)
            {
                ClearArrayList(keys);
                System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetArrayListEnumerator(entries);
                try
                {
                    while (MoveNextEnumerator(enumerator))
                    {
                        KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                        // Entries of this type hold an unencrypted private key info as the bag's
                        // second element, and the next matched type holds an encrypted one.
                        // Entries of any other type are skipped.
                        if (StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(29058)))
                        {
                            Asn1Element element = (Asn1Element)GetEntryElement(entry);
                            Asn1Element value = (Asn1Element)GetAt(element, 1);
                            Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo =
                                new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo((byte[])GetContent(value));
                            byte[] keyBytes = (byte[])GetPrivateKeyBytes(keyInfo);
                            // The first byte of the inner key picks the decoder: INTEGER (2) goes
                            // to DecodeDsa and SEQUENCE (48) goes to DecodeRsa. Any other first
                            // byte adds nothing, but the buffer is still wiped.
                            byte tag = keyBytes[0];
                            if (tag == 2)
                            {
                                AddToArrayList(keys, DecodeDsa(keyBytes, default(System.Security.Cryptography.DSAParameters)));
                            }
                            else if (tag == 48)
                            {
                                AddToArrayList(keys, DecodeRsa(keyBytes));
                            }

                            ClearArrayRange(keyBytes, 0, keyBytes.Length);
                        }
                        else if (StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(29114)))
                        {
                            Asn1Element element = (Asn1Element)GetEntryElement(entry);
                            Asn1Element value = (Asn1Element)GetAt(element, 1);
                            Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo =
                                new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(value));
                            // The algorithm, salt and iteration count come from the encrypted key
                            // info itself, not from the store's MAC data or the iterationCount
                            // field.
                            byte[] decrypted = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo),
                                GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
                            Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo(decrypted);
                            byte[] keyBytes = (byte[])GetPrivateKeyBytes(keyInfo);
                            byte tag = keyBytes[0];
                            if (tag == 2)
                            {
                                AddToArrayList(keys, DecodeDsa(keyBytes, default(System.Security.Cryptography.DSAParameters)));
                            }
                            else if (tag == 48)
                            {
                                AddToArrayList(keys, DecodeRsa(keyBytes));
                            }

                            ClearArrayRange(keyBytes, 0, keyBytes.Length);
                            // Both the decrypted buffer and the extracted key bytes are wiped, since
                            // either may hold the plain key.
                            ClearArrayRange(decrypted, 0, decrypted.Length);
                        }
                    }
                }
                finally
                {
                    // Disposes the enumerator if it is disposable, even when decoding an entry
                    // throws.
                    System.IDisposable disposable = enumerator as System.IDisposable;
                    if (disposable != null)
                    {
                        DisposeObject(disposable);
                    }
                }

                // The flag is cleared only after the loop completes. If an entry throws, the flag
                // stays set and the next call rebuilds from the start.
                keysDirty = false;
            }

            // Callers get the list through GetReadOnlyList rather than the field itself.
            return (System.Collections.ArrayList)GetReadOnlyList(keys);
        }
    }
}
