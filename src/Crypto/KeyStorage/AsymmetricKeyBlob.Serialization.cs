using System;
using System.Collections;
using System.Runtime.CompilerServices;
using Asn1Encoding;
using ProcessMemoryTools;
using Mono.Security.X509;
using Mono.Security;

namespace Crypto.KeyStorage
{
    internal partial class AsymmetricKeyBlob : ICloneable
    {
        /// <summary>
        /// Serializes all entries into one DER blob. Stored X509Certificate entries are first
        /// synced with BuildResultSet, so the output reflects the current set rather than what was
        /// loaded. Random salts make each call's output differ even for unchanged input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] BuildBlob()
        {
            Asn1Element authenticatedSafe = new Asn1Element((byte)48);
            ArrayList storedKeys = new ArrayList();
            IEnumerator enumerator = (IEnumerator)GetArrayListEnumerator(entries);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                    // Only entries of this type are decoded back into X509Certificate. Any other
                    // type is left out of the comparison and is never removed by the sync below.
                    if (!StringEquals(ReadChunk(entry), ProcessMemoryAccessor.DecryptString(30170)))
                    {
                        continue;
                    }
                    Asn1Element bag = (Asn1Element)ReadBlock(entry);
                    Asn1Element bagValue = (Asn1Element)GetAt(bag, 1);
                    PKCS7.ContentInfo content = new PKCS7.ContentInfo((byte[])ResolveCachedItem(bagValue));
                    AddToArrayList(storedKeys, new X509Certificate((byte[])ResolveCachedItem(GetAt(ReadNextValue(content), 0))));
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            // The add and remove lists are both filled before anything is changed. That way both
            // comparisons see the same snapshot of stored and current keys.
            ArrayList keysToAdd = new ArrayList();
            ArrayList keysToRemove = new ArrayList();
            X509CertificateCollection.X509CertificateEnumerator keyEnumerator = (X509CertificateCollection.X509CertificateEnumerator)GetNextEntry(BuildResultSet());
            try
            {
                while (HasMoreEntries(keyEnumerator))
                {
                    X509Certificate key = (X509Certificate)ReadNestedEntry(keyEnumerator);
                    bool found = false;
                    enumerator = (IEnumerator)GetArrayListEnumerator(storedKeys);
                    try
                    {
                        while (MoveNextEnumerator(enumerator))
                        {
                            X509Certificate stored = (X509Certificate)GetEnumeratorCurrent(enumerator);
                            // Keys match by byte-for-byte equality of their raw data. The loop
                            // does not stop at the first hit, so duplicates are harmless but every
                            // pair is compared.
                            if (ArraysEqual((byte[])GetRawData(key), (byte[])GetRawData(stored)))
                            {
                                found = true;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable innerDisposable = enumerator as IDisposable;
                        if (innerDisposable != null)
                        {
                            DisposeObject(innerDisposable);
                        }
                    }
                    if (!found)
                    {
                        AddToArrayList(keysToAdd, key);
                    }
                }
            }
            finally
            {
                IDisposable disposable = keyEnumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            enumerator = (IEnumerator)GetArrayListEnumerator(storedKeys);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate stored = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    bool found = false;
                    // A fresh enumerator is needed for each stored key, because the previous one
                    // is consumed and disposed.
                    keyEnumerator = (X509CertificateCollection.X509CertificateEnumerator)GetNextEntry(BuildResultSet());
                    try
                    {
                        while (HasMoreEntries(keyEnumerator))
                        {
                            X509Certificate key = (X509Certificate)ReadNestedEntry(keyEnumerator);
                            if (ArraysEqual((byte[])GetRawData(stored), (byte[])GetRawData(key)))
                            {
                                found = true;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable innerDisposable = keyEnumerator as IDisposable;
                        if (innerDisposable != null)
                        {
                            DisposeObject(innerDisposable);
                        }
                    }
                    if (!found)
                    {
                        AddToArrayList(keysToRemove, stored);
                    }
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            // Removals run before additions, so a key that appears in both lists ends up present.
            enumerator = (IEnumerator)GetArrayListEnumerator(keysToRemove);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate key = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    ParseEntries(key);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            enumerator = (IEnumerator)GetArrayListEnumerator(keysToAdd);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate key = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    ResetEntry(key);
                }
            }
            finally
            {
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            if (GetArrayListCount(entries) > 0)
            {
                Asn1Element keyBags = new Asn1Element((byte)48);
                enumerator = (IEnumerator)GetArrayListEnumerator(entries);
                try
                {
                    while (MoveNextEnumerator(enumerator))
                    {
                        KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                        // Only entries of this type go into the encrypted safe. If none match, no
                        // encrypted ContentInfo is emitted at all.
                        if (StringEquals(ReadChunk(entry), ProcessMemoryAccessor.DecryptString(30226)))
                        {
                            CombineChunks(keyBags, ReadBlock(entry));
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        DisposeObject(disposable);
                    }
                }
                if (GetCount(keyBags) > 0)
                {
                    // The salt is fresh on every call and is written into the parameters. The
                    // reader needs it, together with keySize, to reproduce the key.
                    byte[] salt = new byte[8];
                    FillRandomBytes(GetRandomSource(), salt);
                    Asn1Element parameters = new Asn1Element((byte)48);
                    // The parameter order is salt (OCTET STRING), then keySize (INTEGER). A reader
                    // expects this order.
                    CombineChunks(parameters, new Asn1Element((byte)4, salt));
                    CombineChunks(parameters, BoxInteger(keySize));
                    Asn1Element algorithm = new Asn1Element((byte)48);
                    CombineChunks(algorithm, DecodeHexString(ProcessMemoryAccessor.DecryptString(30282)));
                    CombineChunks(algorithm, parameters);
                    byte[] encrypted = EncryptWithKey(ProcessMemoryAccessor.DecryptString(30332), salt, keySize, (byte[])GetSourceHandle(keyBags));
                    // Tag 0x80 is the context-specific [0] primitive form, which holds the
                    // ciphertext directly.
                    Asn1Element encryptedContent = new Asn1Element((byte)128, encrypted);
                    Asn1Element encryptedInfo = new Asn1Element((byte)48);
                    CombineChunks(encryptedInfo, DecodeHexString(ProcessMemoryAccessor.DecryptString(30382)));
                    CombineChunks(encryptedInfo, algorithm);
                    CombineChunks(encryptedInfo, encryptedContent);
                    // A one-byte zero array encodes INTEGER 0.
                    Asn1Element encryptedVersion = new Asn1Element((byte)2, new byte[1]);
                    Asn1Element encryptedData = new Asn1Element((byte)48);
                    CombineChunks(encryptedData, encryptedVersion);
                    CombineChunks(encryptedData, encryptedInfo);
                    // Tag 0xA0 is the constructed [0] explicit wrapper around the content.
                    Asn1Element encryptedWrapper = new Asn1Element((byte)160);
                    CombineChunks(encryptedWrapper, encryptedData);
                    PKCS7.ContentInfo encryptedContentInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30426));
                    SetStreamSource(encryptedContentInfo, encryptedWrapper);
                    CombineChunks(authenticatedSafe, GetStreamName(encryptedContentInfo));
                }
            }

            if (GetArrayListCount(entries) > 0)
            {
                Asn1Element plainBags = new Asn1Element((byte)48);
                enumerator = (IEnumerator)GetArrayListEnumerator(entries);
                try
                {
                    while (MoveNextEnumerator(enumerator))
                    {
                        KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                        // Entries of either of these two types are stored unencrypted, inside a
                        // single OCTET STRING.
                        if (StringEquals(ReadChunk(entry), ProcessMemoryAccessor.DecryptString(30470)) || StringEquals(ReadChunk(entry), ProcessMemoryAccessor.DecryptString(30526)))
                        {
                            CombineChunks(plainBags, ReadBlock(entry));
                        }
                    }
                }
                finally
                {
                    IDisposable disposable = enumerator as IDisposable;
                    if (disposable != null)
                    {
                        DisposeObject(disposable);
                    }
                }
                if (GetCount(plainBags) > 0)
                {
                    Asn1Element plainWrapper = new Asn1Element((byte)160);
                    CombineChunks(plainWrapper, new Asn1Element((byte)4, (byte[])GetSourceHandle(plainBags)));
                    PKCS7.ContentInfo plainContentInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30582));
                    SetStreamSource(plainContentInfo, plainWrapper);
                    CombineChunks(authenticatedSafe, GetStreamName(plainContentInfo));
                }
            }

            // This is always emitted, even when neither safe was added; in that case it wraps an
            // empty SEQUENCE.
            Asn1Element safeContents = new Asn1Element((byte)4, (byte[])GetSourceHandle(authenticatedSafe));
            Asn1Element contentWrapper = new Asn1Element((byte)160);
            CombineChunks(contentWrapper, safeContents);
            PKCS7.ContentInfo authSafeInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30626));
            SetStreamSource(authSafeInfo, contentWrapper);
            Asn1Element macData = new Asn1Element((byte)48);
            // The integrity code is computed only when keyData is set. Without it, macData stays
            // empty and is omitted below.
            if (keyData != null)
            {
                // This salt is 20 bytes and independent of the 8-byte encryption salt. It must be
                // stored alongside the code to verify it.
                byte[] macSalt = new byte[20];
                FillRandomBytes(GetRandomSource(), macSalt);
                // The code covers the bytes inside the authenticated safe's OCTET STRING, not its
                // tag and length. Any change to authSafeInfo after this point would invalidate it.
                byte[] mac = ComputeKeyedHash(keyData, macSalt, keySize, (byte[])ResolveCachedItem(GetAt(ReadNextValue(authSafeInfo), 0)));
                Asn1Element digestAlgorithm = new Asn1Element((byte)48);
                CombineChunks(digestAlgorithm, DecodeHexString(ProcessMemoryAccessor.DecryptString(30670)));
                // The digest algorithm has NULL parameters (tag 5, empty).
                CombineChunks(digestAlgorithm, new Asn1Element((byte)5));
                Asn1Element digestInfo = new Asn1Element((byte)48);
                CombineChunks(digestInfo, digestAlgorithm);
                CombineChunks(digestInfo, new Asn1Element((byte)4, mac));
                CombineChunks(macData, digestInfo);
                // Field order is digest info, salt, then keySize. A verifier reads them in this
                // order.
                CombineChunks(macData, new Asn1Element((byte)4, macSalt));
                CombineChunks(macData, BoxInteger(keySize));
            }
            // The outer version INTEGER is 3.
            Asn1Element blobVersion = new Asn1Element((byte)2, new byte[1] { 3 });
            Asn1Element result = new Asn1Element((byte)48);
            CombineChunks(result, blobVersion);
            CombineChunks(result, GetStreamName(authSafeInfo));
            // An empty SEQUENCE here would still be a field. The check keeps the output to just
            // version and content when there is no code.
            if (GetCount(macData) > 0)
            {
                CombineChunks(result, macData);
            }
            return (byte[])GetSourceHandle(result);
        }

        /// <summary>
        /// BuildBlob uses this to add each current key that is missing from the stored entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetEntry(X509Certificate c)
        {
            ParseKeyEntries(c, null);
        }
    }
}
