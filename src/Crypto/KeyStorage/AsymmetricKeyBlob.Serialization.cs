/*
 * Turns the entries list into one DER-encoded blob. BuildBlob first decodes the certificates held
 * in entries, compares them by raw bytes with the set from GetCertificates, and calls
 * RemoveCertificate and AddCertificate so that entries match that set. Entries of one type are
 * then encrypted into one content block, entries of two other types go into a plain block, and
 * both are wrapped in an outer ContentInfo. When password is set, a keyed hash over that outer
 * content is appended. The tag bytes are DER: 48 SEQUENCE, 4 OCTET STRING, 2 INTEGER, 5 NULL, 160
 * constructed [0], 128 primitive [0].
 */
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
        /// synced with GetCertificates, so the output reflects the current set rather than what was
        /// loaded. Random salts make each call's output differ even for unchanged input.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public byte[] BuildBlob()
        {
            // authenticatedSafe collects the encrypted and plain ContentInfo blocks built further
            // down. It stays empty when no entry matches either group, and it is still encoded
            // then.
            Asn1Element authenticatedSafe = new Asn1Element((byte)48);
            // Holds certificates decoded from entries. They are used only for the byte comparisons
            // below, never written back.
            ArrayList storedCertificates = new ArrayList();
            IEnumerator enumerator = (IEnumerator)GetArrayListEnumerator(entries);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                    // Only entries of this type are decoded back into X509Certificate. Any other
                    // type is left out of the comparison and is never removed by the sync below.
                    if (!StringEquals(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(30170)))
                    {
                        continue;
                    }
                    // The certificate is reached through nesting: child 1 of the entry element
                    // holds bytes parsed as a ContentInfo, and the first child of that
                    // ContentInfo's content holds the certificate's DER bytes.
                    Asn1Element bag = (Asn1Element)GetEntryElement(entry);
                    Asn1Element bagValue = (Asn1Element)GetAt(bag, 1);
                    PKCS7.ContentInfo content = new PKCS7.ContentInfo((byte[])GetContent(bagValue));
                    AddToArrayList(storedCertificates, new X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(content), 0))));
                }
            }
            finally
            {
                // Same disposal as a foreach statement: the enumerator is disposed only if it
                // implements IDisposable, even when decoding a certificate throws.
                IDisposable disposable = enumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            // The add and remove lists are both filled before anything is changed. That way both
            // comparisons see the same snapshot of stored and current certificates.
            ArrayList certificatesToAdd = new ArrayList();
            ArrayList certificatesToRemove = new ArrayList();
            // GetCertificates is the reference set. Any of its certificates with no byte-equal
            // stored certificate goes into certificatesToAdd.
            X509CertificateCollection.X509CertificateEnumerator certificateEnumerator = (X509CertificateCollection.X509CertificateEnumerator)GetCertificateEnumerator(GetCertificates());
            try
            {
                while (MoveNextCertificate(certificateEnumerator))
                {
                    X509Certificate certificate = (X509Certificate)GetCurrentCertificate(certificateEnumerator);
                    // The inner loop keeps scanning after a match, so found only tells whether a
                    // match exists, not how many there are.
                    bool found = false;
                    enumerator = (IEnumerator)GetArrayListEnumerator(storedCertificates);
                    try
                    {
                        while (MoveNextEnumerator(enumerator))
                        {
                            X509Certificate storedCertificate = (X509Certificate)GetEnumeratorCurrent(enumerator);
                            // Equality is by raw DER bytes, not by object identity. A certificate
                            // present in both sets as different instances sets found and goes into
                            // neither list.
                            if (ArraysEqual((byte[])GetRawData(certificate), (byte[])GetRawData(storedCertificate)))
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
                        AddToArrayList(certificatesToAdd, certificate);
                    }
                }
            }
            finally
            {
                IDisposable disposable = certificateEnumerator as IDisposable;
                if (disposable != null)
                {
                    DisposeObject(disposable);
                }
            }

            // The reverse pass: a stored certificate with no byte-equal match in GetCertificates
            // goes into certificatesToRemove.
            enumerator = (IEnumerator)GetArrayListEnumerator(storedCertificates);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate storedCertificate = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    bool found = false;
                    // A fresh enumerator is needed for each stored certificate, because the previous one
                    // is consumed and disposed.
                    certificateEnumerator = (X509CertificateCollection.X509CertificateEnumerator)GetCertificateEnumerator(GetCertificates());
                    try
                    {
                        while (MoveNextCertificate(certificateEnumerator))
                        {
                            X509Certificate certificate = (X509Certificate)GetCurrentCertificate(certificateEnumerator);
                            if (ArraysEqual((byte[])GetRawData(storedCertificate), (byte[])GetRawData(certificate)))
                            {
                                found = true;
                            }
                        }
                    }
                    finally
                    {
                        IDisposable innerDisposable = certificateEnumerator as IDisposable;
                        if (innerDisposable != null)
                        {
                            DisposeObject(innerDisposable);
                        }
                    }
                    if (!found)
                    {
                        AddToArrayList(certificatesToRemove, storedCertificate);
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

            // Removals run before additions, so a certificate that appears in both lists ends up present.
            enumerator = (IEnumerator)GetArrayListEnumerator(certificatesToRemove);
            // RemoveCertificate and AddCertificate change the entries list. Running them only
            // after all enumerations of entries are finished keeps an ArrayList enumerator from
            // throwing InvalidOperationException because its list changed.
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate certificate = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    RemoveCertificate(certificate);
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

            enumerator = (IEnumerator)GetArrayListEnumerator(certificatesToAdd);
            try
            {
                while (MoveNextEnumerator(enumerator))
                {
                    X509Certificate certificate = (X509Certificate)GetEnumeratorCurrent(enumerator);
                    AddCertificate(certificate);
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

            // Counted after the sync, so certificates just added or removed are reflected here.
            if (GetArrayListCount(entries) > 0)
            {
                Asn1Element keyBags = new Asn1Element((byte)48);
                enumerator = (IEnumerator)GetArrayListEnumerator(entries);
                try
                {
                    while (MoveNextEnumerator(enumerator))
                    {
                        KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
                        // Only entries of this one type are encrypted. Their elements are copied
                        // whole into keyBags in list order.
                        if (StringEquals(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(30226)))
                        {
                            AddChild(keyBags, GetEntryElement(entry));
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
                // When no entry of that type exists, no encrypted ContentInfo is added at all.
                if (GetCount(keyBags) > 0)
                {
                    // The salt is fresh on every call and is written into the parameters. The
                    // reader needs it, together with iterationCount, to reproduce the key.
                    byte[] salt = new byte[8];
                    // An 8-byte salt from GetRandomSource. Because it changes on each call, the
                    // encrypted bytes differ between calls even for the same keys.
                    FillRandomBytes(GetRandomSource(), salt);
                    Asn1Element parameters = new Asn1Element((byte)48);
                    // The parameter order is salt (OCTET STRING), then iterationCount (INTEGER). A reader
                    // expects this order.
                    AddChild(parameters, new Asn1Element((byte)4, salt));
                    AddChild(parameters, EncodeInteger(iterationCount));
                    Asn1Element algorithm = new Asn1Element((byte)48);
                    AddChild(algorithm, EncodeOid(ProcessMemoryAccessor.DecryptString(30282)));
                    AddChild(algorithm, parameters);
                    // The encryption input is the full DER encoding of keyBags. Salt and
                    // iterationCount here must match the ones written into parameters, or the
                    // block cannot be decrypted.
                    byte[] encrypted = EncryptWithKey(ProcessMemoryAccessor.DecryptString(30332), salt, iterationCount, (byte[])EncodeElement(keyBags));
                    // Tag 128 is primitive [0], so the ciphertext is stored as raw content bytes
                    // rather than as a nested element.
                    Asn1Element encryptedContent = new Asn1Element((byte)128, encrypted);
                    Asn1Element encryptedInfo = new Asn1Element((byte)48);
                    AddChild(encryptedInfo, EncodeOid(ProcessMemoryAccessor.DecryptString(30382)));
                    AddChild(encryptedInfo, algorithm);
                    AddChild(encryptedInfo, encryptedContent);
                    // An INTEGER holding a single zero byte, which encodes version 0 of the
                    // encrypted-data SEQUENCE.
                    Asn1Element encryptedVersion = new Asn1Element((byte)2, new byte[1]);
                    Asn1Element encryptedData = new Asn1Element((byte)48);
                    AddChild(encryptedData, encryptedVersion);
                    AddChild(encryptedData, encryptedInfo);
                    // Tag 160 is an explicit constructed [0] that holds the encrypted-data
                    // SEQUENCE as the ContentInfo's content.
                    Asn1Element encryptedWrapper = new Asn1Element((byte)160);
                    AddChild(encryptedWrapper, encryptedData);
                    PKCS7.ContentInfo encryptedContentInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30426));
                    SetContentInfoContent(encryptedContentInfo, encryptedWrapper);
                    AddChild(authenticatedSafe, EncodeContentInfo(encryptedContentInfo));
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
                        // Entries of either of these two types go into plainBags unencrypted. An
                        // entry matching neither these types nor the encrypted type is left out of
                        // the output.
                        if (StringEquals(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(30470)) || StringEquals(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(30526)))
                        {
                            AddChild(plainBags, GetEntryElement(entry));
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
                    // The plain block nests three layers: plainBags DER inside an OCTET STRING,
                    // inside [0], inside a ContentInfo.
                    AddChild(plainWrapper, new Asn1Element((byte)4, (byte[])EncodeElement(plainBags)));
                    PKCS7.ContentInfo plainContentInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30582));
                    SetContentInfoContent(plainContentInfo, plainWrapper);
                    AddChild(authenticatedSafe, EncodeContentInfo(plainContentInfo));
                }
            }

            // The whole authenticatedSafe is DER-encoded and stored as an OCTET STRING. Those
            // exact bytes are what the keyed hash covers below.
            Asn1Element safeContents = new Asn1Element((byte)4, (byte[])EncodeElement(authenticatedSafe));
            Asn1Element contentWrapper = new Asn1Element((byte)160);
            AddChild(contentWrapper, safeContents);
            PKCS7.ContentInfo authSafeInfo = new PKCS7.ContentInfo(ProcessMemoryAccessor.DecryptString(30626));
            SetContentInfoContent(authSafeInfo, contentWrapper);
            Asn1Element macData = new Asn1Element((byte)48);
            // The integrity code is computed only when password is set. Without it, macData stays
            // empty and is omitted below.
            if (password != null)
            {
                // The MAC salt is 20 bytes, separate from the 8-byte encryption salt, and it is
                // also fresh on every call.
                byte[] macSalt = new byte[20];
                FillRandomBytes(GetRandomSource(), macSalt);
                // The hash input is the content of the first child of authSafeInfo's content,
                // which is the OCTET STRING from safeContents, i.e. the encoded authenticatedSafe.
                // iterationCount is the same value used for encryption.
                byte[] mac = ComputeKeyedHash(password, macSalt, iterationCount, (byte[])GetContent(GetAt(GetContentInfoContent(authSafeInfo), 0)));
                Asn1Element digestAlgorithm = new Asn1Element((byte)48);
                AddChild(digestAlgorithm, EncodeOid(ProcessMemoryAccessor.DecryptString(30670)));
                // An empty NULL (tag 5) fills the algorithm's parameters field next to the OID.
                AddChild(digestAlgorithm, new Asn1Element((byte)5));
                Asn1Element digestInfo = new Asn1Element((byte)48);
                AddChild(digestInfo, digestAlgorithm);
                AddChild(digestInfo, new Asn1Element((byte)4, mac));
                AddChild(macData, digestInfo);
                // Field order is digest info, salt, then iterationCount. A verifier reads them in this
                // order.
                AddChild(macData, new Asn1Element((byte)4, macSalt));
                AddChild(macData, EncodeInteger(iterationCount));
            }
            // The outer version is an INTEGER with value 3, the first field of the result
            // SEQUENCE.
            Asn1Element blobVersion = new Asn1Element((byte)2, new byte[1] { 3 });
            Asn1Element result = new Asn1Element((byte)48);
            AddChild(result, blobVersion);
            AddChild(result, EncodeContentInfo(authSafeInfo));
            // macData has children only when password was non-null. Otherwise the result has just
            // two fields: version and the outer ContentInfo.
            if (GetCount(macData) > 0)
            {
                AddChild(result, macData);
            }
            return (byte[])EncodeElement(result);
        }

        /// <summary>
        /// BuildBlob uses this to add each current certificate that is missing from the stored entries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddCertificate(X509Certificate certificate)
        {
            // Passes null as the second argument of the two-argument overload, which does the
            // actual work.
            AddCertificate(certificate, null);
        }
    }
}
