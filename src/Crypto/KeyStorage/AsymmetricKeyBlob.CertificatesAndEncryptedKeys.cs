/*
 * Maintains the entry list of an asymmetric key store, holding certificates and encrypted private
 * keys. Each add first scans for an equal stored item and appends only when none exists. Each
 * remove deletes the first equal stored item. Every entry is a KeyEntry that pairs a type string
 * with an ASN.1 element whose second child carries the payload: either a PKCS#7 ContentInfo
 * wrapping a DER certificate, or a PKCS#8 EncryptedPrivateKeyInfo that is decrypted, decoded and
 * compared through KeysMatch. Every successful add or remove sets certificatesDirty or keysDirty.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using Asn1Encoding;
using Mono.Security.X509;
using Mono.Security;

namespace Crypto.KeyStorage
{
    internal partial class AsymmetricKeyBlob : ICloneable
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddCertificate(X509Certificate certificate, IDictionary attributes)
        {
            // The scan stops as soon as found is set, and a match makes the call a no-op.
            bool found = false;
            for (int index = 0; !found && index < GetArrayListCount(entries); index++)
            {
                KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
                // Only entries whose type equals the string returned by DecryptString(30700) are
                // inspected; all other entries are skipped.
                if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30700)))
                    continue;
                // The entry's second child is parsed as a PKCS#7 ContentInfo, and the first child
                // of its content is read as the stored certificate's DER bytes.
                Asn1Element value = (Asn1Element)GetEntryElement(entry);
                Asn1Element keyElement = (Asn1Element)GetAt(value, 1);
                PKCS7.ContentInfo contentInfo = new PKCS7.ContentInfo((byte[])GetContent(keyElement));
                X509Certificate storedCertificate = new X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(contentInfo), 0)));
                // Equality is byte-for-byte on the raw encodings, so an equal certificate with a
                // different encoding counts as new.
                if (ArraysEqual((byte[])GetRawData(certificate), (byte[])GetRawData(storedCertificate)))
                    found = true;
            }

            if (found)
                return;
            // The new entry is appended at the end of entries with ASN.1 built by
            // EncodeCertificateBag, and certificatesDirty records the change.
            AddToArrayList(entries, new KeyEntry(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30756), EncodeCertificateBag(certificate, attributes)));
            certificatesDirty = true;
        }

        /// <summary>
        /// Passing null attributes removes the first certificate with equal raw bytes, whatever
        /// attributes it has stored.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveCertificate(X509Certificate certificate) => RemoveCertificate(certificate, null);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveCertificate(X509Certificate certificate, IDictionary attributes)
        {
            // -1 means no match yet; the loop ends at the first matching index, so at most one
            // entry is removed per call.
            int foundIndex = -1;
            for (int index = 0; foundIndex == -1 && index < GetArrayListCount(entries); index++)
            {
                KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
                if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30812)))
                    continue;
                Asn1Element value = (Asn1Element)GetEntryElement(entry);
                Asn1Element keyElement = (Asn1Element)GetAt(value, 1);
                PKCS7.ContentInfo contentInfo = new PKCS7.ContentInfo((byte[])GetContent(keyElement));
                X509Certificate storedCertificate = new X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(contentInfo), 0)));
                if (!ArraysEqual((byte[])GetRawData(certificate), (byte[])GetRawData(storedCertificate)))
                    continue;
                if (attributes == null)
                {
                    foundIndex = index;
                    continue;
                }
                // When attributes are given, only entries whose value has exactly three children
                // (the third being the attribute set) can match; entries without stored attributes
                // are skipped.
                if (GetCount(value) != 3)
                    continue;

                Asn1Element storedAttributes = (Asn1Element)GetAt(value, 2);
                int matchedAttributes = 0;
                // Each stored attribute is an OID at child 0 and a value set at child 1. It counts
                // as matched only when the dictionary holds an ArrayList of byte arrays under the
                // decoded OID string, with the same count, and each array equals the stored
                // value's content at the same position.
                for (int attributeIndex = 0; attributeIndex < GetCount(storedAttributes); attributeIndex++)
                {
                    Asn1Element attribute = (Asn1Element)GetAt(storedAttributes, attributeIndex);
                    Asn1Element nameElement = (Asn1Element)GetAt(attribute, 0);
                    string name = (string)DecodeOid(nameElement);
                    ArrayList expectedValues = (ArrayList)GetDictionaryItem(attributes, name);
                    // A stored attribute missing from the dictionary stays unmatched and so fails
                    // the entry, while dictionary keys with no stored attribute are ignored.
                    if (expectedValues == null)
                        continue;
                    Asn1Element storedValues = (Asn1Element)GetAt(attribute, 1);
                    if (GetArrayListCount(expectedValues) != GetCount(storedValues))
                        continue;

                    int equalValues = 0;
                    for (int valueIndex = 0; valueIndex < GetCount(storedValues); valueIndex++)
                    {
                        Asn1Element storedValue = (Asn1Element)GetAt(storedValues, valueIndex);
                        byte[] expectedValue = (byte[])GetArrayListItem(expectedValues, valueIndex);
                        if (ArraysEqual(expectedValue, (byte[])GetContent(storedValue)))
                            equalValues++;
                    }

                    if (equalValues == GetCount(storedValues))
                        matchedAttributes++;
                }

                // For example, two stored attributes with one absent from the dictionary give 1 !=
                // 2 and no match, while an empty stored set gives 0 == 0 and matches any
                // dictionary.
                if (matchedAttributes == GetCount(storedAttributes))
                    foundIndex = index;
            }

            if (foundIndex == -1)
                return;
            RemoveArrayListItemAt(entries, foundIndex);
            certificatesDirty = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool KeysMatch(AsymmetricAlgorithm first, AsymmetricAlgorithm second)
        {
            // Different key sizes reject the pair before either key is exported.
            if (GetKeySize(first) != GetKeySize(second))
                return false;
            // Otherwise the two XML strings produced by ExportXmlKey with the flag false must be
            // identical.
            return StringsAreEqual(ExportXmlKey(first, false), ExportXmlKey(second, false));
        }

        /// <summary>
        /// Stores the key with null attributes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEncryptedKey(AsymmetricAlgorithm key) => AddEncryptedKey(key, null);

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddEncryptedKey(AsymmetricAlgorithm key, IDictionary attributes)
        {
            bool found = false;
            for (int index = 0; !found && index < GetArrayListCount(entries); index++)
            {
                KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
                if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30868)))
                    continue;
                // The second child of the entry is parsed as PKCS#8 EncryptedPrivateKeyInfo and
                // decrypted by DecryptWithKey with that structure's algorithm, salt, iteration
                // count and data; the plaintext is then parsed as PrivateKeyInfo to reach the raw
                // key bytes.
                Asn1Element encryptedElement = (Asn1Element)GetAt(GetEntryElement(entry), 1);
                Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(encryptedElement));
                byte[] decrypted = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
                Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo(decrypted);
                byte[] keyData = (byte[])GetPrivateKeyBytes(keyInfo);
                AsymmetricAlgorithm storedKey = null;
                // The first byte selects the decoder: 2 (DER INTEGER tag) decodes as DSA with
                // default DSAParameters, and 48 (0x30, DER SEQUENCE tag) decodes as RSA.
                byte tag = keyData[0];
                if (tag == 2)
                {
                    storedKey = (AsymmetricAlgorithm)DecodeDsa(keyData, default(DSAParameters));
                }
                else if (tag == 48)
                {
                    storedKey = (AsymmetricAlgorithm)DecodeRsa(keyData);
                }
                else
                {
                    // Both plaintext buffers are zeroed before throwing. The exception ends the
                    // whole call with entries unchanged, so any one stored key of another form
                    // stops every later key from being added.
                    ClearArrayRange(decrypted, 0, decrypted.Length);
                    ClearArrayRange(keyData, 0, keyData.Length);
                    throw new CryptographicException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30924));
                }

                // The decrypted bytes are wiped once decoding is done, leaving only storedKey for
                // the comparison.
                ClearArrayRange(decrypted, 0, decrypted.Length);
                ClearArrayRange(keyData, 0, keyData.Length);
                if (KeysMatch(key, storedKey))
                    found = true;
            }

            if (found)
                return;
            // The new entry is appended with ASN.1 built by EncodeEncryptedKeyBag, and keysDirty
            // records the change.
            AddToArrayList(entries, new KeyEntry(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30980), EncodeEncryptedKeyBag(key, attributes)));
            keysDirty = true;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void RemoveEncryptedKey(AsymmetricAlgorithm key)
        {
            // Removal decrypts and decodes each matching entry exactly as AddEncryptedKey does.
            // There is no attribute filter, and the first stored key that passes KeysMatch is
            // removed.
            int foundIndex = -1;
            for (int index = 0; foundIndex == -1 && index < GetArrayListCount(entries); index++)
            {
                KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
                if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31036)))
                    continue;
                Asn1Element encryptedElement = (Asn1Element)GetAt(GetEntryElement(entry), 1);
                Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(encryptedElement));
                byte[] decrypted = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
                Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo(decrypted);
                byte[] keyData = (byte[])GetPrivateKeyBytes(keyInfo);
                AsymmetricAlgorithm storedKey = null;
                byte tag = keyData[0];
                if (tag == 2)
                {
                    storedKey = (AsymmetricAlgorithm)DecodeDsa(keyData, default(DSAParameters));
                }
                else if (tag == 48)
                {
                    storedKey = (AsymmetricAlgorithm)DecodeRsa(keyData);
                }
                else
                {
                    ClearArrayRange(decrypted, 0, decrypted.Length);
                    ClearArrayRange(keyData, 0, keyData.Length);
                    // As in AddEncryptedKey, this exception ends the removal with entries
                    // unchanged.
                    throw new CryptographicException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31092));
                }

                ClearArrayRange(decrypted, 0, decrypted.Length);
                ClearArrayRange(keyData, 0, keyData.Length);
                if (KeysMatch(key, storedKey))
                    foundIndex = index;
            }

            if (foundIndex == -1)
                return;
            // Only the single index found is removed, so a later equal key stays stored.
            RemoveArrayListItemAt(entries, foundIndex);
            keysDirty = true;
        }

        /// <summary>
        /// Forwards the key with null attributes to the two-argument AddKey overload.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AddKey(AsymmetricAlgorithm key) => AddKey(key, null);
    }
}
