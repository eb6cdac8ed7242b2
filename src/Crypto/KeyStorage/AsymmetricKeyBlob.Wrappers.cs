/*
 * Static helpers of AsymmetricKeyBlob. Each takes its arguments mostly as object, casts them to
 * concrete types and performs one operation on the platform, on Mono.Security, or on the ASN.1 and
 * key-entry types. Together they cover reading and writing a key store: file streams, ASN.1 and
 * PKCS#7/PKCS#8 structures, password-based key, IV and MAC derivation through the nested
 * CipherContext, symmetric encryption and decryption, keyed hashing, random bytes and collection
 * bookkeeping. A wrong argument type fails with InvalidCastException at the cast before any
 * library code runs. No helper holds state; callers pass one helper's result into the next.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using Mono.Security.X509;
using Mono.Security.Cryptography;
using LicenseSupport;
using AsnLicensing;
using Asn1Encoding;
using Mono.Security;

namespace Crypto.KeyStorage
{
    partial class AsymmetricKeyBlob
        : ICloneable
    {
        
        /// <summary>
        /// Returns the element's Content; a null element throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetContent(object element) { return ((Asn1Element)element).Content; }
        
        /// <summary>
        /// Re-encodes the element and reparses the bytes as a Mono.Security ASN1 node before
        /// reading it as Int32. ASN1Convert.ToInt32 rejects a node whose tag is not INTEGER.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int DecodeInteger(object element) { return ASN1Convert.ToInt32(new ASN1(((Asn1Element)element).Encode())); }
        
        /// <summary>
        /// Serializes the ContentInfo's ASN1 content to bytes and builds a new Asn1Element from
        /// them. The two trees share no nodes, so later edits to one do not reach the other.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetContentInfoContent(object contentInfo) { return new Asn1Element(((PKCS7.ContentInfo)contentInfo).Content.GetBytes()); }
        
        /// <summary>
        /// Returns the pooled instance equal to text, or null when no such string is interned. A
        /// null text throws ArgumentNullException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object IsInternedString(object text) { return string.IsInterned(((String)(text))); }
        
        /// <summary>
        /// Zeroes length elements starting at index. Throws when the range falls outside the array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearArrayRange(object array, int index, int length) { Array.Clear(((Array)(array)), index, length); }
        
        /// <summary>
        /// Looks up the protected Finalize through reflection and calls it at once on the target.
        /// An exception thrown inside the finalizer reaches the caller wrapped in
        /// TargetInvocationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FinalizeObject(object target) { target.GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(target, null); }
        
        /// <summary>
        /// Length counts UTF-16 code units, not characters as a reader sees them. A character
        /// outside the Basic Multilingual Plane counts as 2.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetStringLength(object text) { return ((String)(text)).Length; }
        
        /// <summary>
        /// Forwards to GetLimit and returns its value unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetPasswordLengthLimit() { return GetLimit(); }
        
        /// <summary>
        /// Throws IndexOutOfRangeException when index is negative or not less than the string's length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static char GetCharAt(object text, int index) { return (((String)(text)))[index]; }
        
        /// <summary>
        /// UTF-16 big-endian writes two bytes per code unit, high byte first. For example, "ab"
        /// becomes 00 61 00 62.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetBigEndianUnicode() { return Encoding.BigEndianUnicode; }
        
        /// <summary>
        /// Returns the number of bytes written. Throws ArgumentException when the destination array
        /// has too little room after byteIndex.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int EncodeStringBytes(object encoding, object text, int charIndex, int charCount, object bytes, int byteIndex) { return ((Encoding)encoding).GetBytes(((String)(text)), charIndex, charCount, ((byte[])(bytes)), byteIndex); }
        
        /// <summary>
        /// Removes all items but keeps the capacity. Any enumerator taken earlier fails on its next
        /// MoveNext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearArrayList(object list) { ((ArrayList)list).Clear(); }
        
        /// <summary>
        /// The enumerator starts before the first item, so MoveNextEnumerator must return true
        /// before GetEnumeratorCurrent is read. Adding or removing items afterwards makes MoveNext
        /// throw InvalidOperationException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetArrayListEnumerator(object list) { return ((ArrayList)list).GetEnumerator(); }
        
        /// <summary>
        /// Reading Current before the first MoveNext, or after MoveNext has returned false, throws
        /// InvalidOperationException for an ArrayList enumerator.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEnumeratorCurrent(object enumerator) { return ((IEnumerator)enumerator).Current; }
        
        /// <summary>
        /// Returns the entry's GetChunk() result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryType(object entry) { return ((KeyEntry)entry).GetChunk(); }
        
        /// <summary>
        /// Instance Equals compares ordinally. It throws NullReferenceException when first is null;
        /// a null second simply gives false. StringsAreEqual is the variant that accepts null on
        /// both sides.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool StringEquals(object first, object second) { return ((String)(first)).Equals(((String)(second))); }
        
        /// <summary>
        /// Returns the entry's GetBlock() result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryElement(object entry) { return ((KeyEntry)entry).GetBlock(); }
        
        /// <summary>
        /// Produces the PKCS#8 PrivateKeyInfo encoding from the object's current Algorithm and
        /// PrivateKey values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetPrivateKeyInfoBytes(object keyInfo) { return ((PKCS8.PrivateKeyInfo)keyInfo).GetBytes(); }
        
        /// <summary>
        /// The DSA private key bytes carry only the private value. P, Q and G must come from
        /// parameters, so decoding with the wrong domain parameters yields an unusable key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeDsa(object keyBytes, DSAParameters parameters) { return PKCS8.PrivateKeyInfo.DecodeDSA(((byte[])(keyBytes)), parameters); }
        
        /// <summary>
        /// Returns the index at which the item was stored, which is the list's Count before the
        /// call. Duplicates and null are accepted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int AddToArrayList(object list, object item) { return ((ArrayList)list).Add(item); }
        
        /// <summary>
        /// Decodes the PKCS#1 RSAPrivateKey bytes held in a PrivateKeyInfo into an RSA instance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeRsa(object keyBytes) { return PKCS8.PrivateKeyInfo.DecodeRSA(((byte[])(keyBytes))); }
        
        /// <summary>
        /// The algorithm OID, salt, iteration count and ciphertext read by these four helpers come
        /// from the parsed EncryptedPrivateKeyInfo. They are the inputs for deriving the decryption
        /// key through CipherContext.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedKeyAlgorithm(object encryptedKeyInfo) { return ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).Algorithm; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedKeySalt(object encryptedKeyInfo) { return ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).Salt; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetEncryptedKeyIterationCount(object encryptedKeyInfo) { return ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).IterationCount; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedKeyData(object encryptedKeyInfo) { return ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).EncryptedData; }
        
        /// <summary>
        /// Returns false once the sequence is exhausted. From then on Current must not be read.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool MoveNextEnumerator(object enumerator) { return ((IEnumerator)enumerator).MoveNext(); }
        
        /// <summary>
        /// Fails with InvalidCastException when the object does not implement IDisposable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DisposeObject(object disposable) { ((IDisposable)disposable).Dispose(); }
        
        /// <summary>
        /// Returns a read-only wrapper over the same list rather than a snapshot. Later changes to
        /// the list show through it, and any write through the wrapper throws
        /// NotSupportedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetReadOnlyList(object list) { return ArrayList.ReadOnly(((ArrayList)list)); }
        
        /// <summary>
        /// CollectionBase.Clear empties the inner list and runs the OnClear and OnClearComplete
        /// hooks around the removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearCollection(object collection) { ((CollectionBase)collection).Clear(); }
        
        /// <summary>
        /// Returns the certificate's position in the collection, or -1 when it is absent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int IndexOfCertificate(object certificates, object certificate) { return ((X509CertificateCollection)certificates).IndexOf(((X509Certificate)certificate)); }
        
        /// <summary>
        /// Creates the platform's default cryptographically strong generator. FillRandomBytes uses
        /// it to produce salts and similar values.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateRandomGenerator() { return RandomNumberGenerator.Create(); }
        
        /// <summary>
        /// Hashtable.Add throws ArgumentException for a key already present and
        /// ArgumentNullException for a null key. Use the indexer to overwrite instead.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddToHashtable(object table, object key, object value) { ((Hashtable)table).Add(key, value); }
        
        /// <summary>
        /// Password, salt and iteration count must all be set on the context before any Derive*
        /// call, because derivation reads them at that moment.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContextPassword(object context, object password) { ((CipherContext)context).Password = ((byte[])(password)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContextSalt(object context, object salt) { ((CipherContext)context).Salt = ((byte[])(salt)); }
        
        /// <summary>
        /// A larger count repeats the hash more times per derived block, so derivation gets slower
        /// in proportion.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContextIterationCount(object context, int iterationCount) { ((CipherContext)context).SetIterationCount(iterationCount); }
        
        /// <summary>
        /// A missing key returns null rather than throwing, so null here does not distinguish
        /// absence from a stored null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashtableItem(object table, object key) { return ((Hashtable)table)[key]; }
        
        /// <summary>
        /// The name is resolved to a hash algorithm only when a derivation runs, so a bad name
        /// surfaces at DeriveKey, DeriveIV or DeriveMAC rather than here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContextHashName(object context, object hashName) { ((CipherContext)context).SetHashName(((String)(hashName))); }
        
        /// <summary>
        /// The + operator treats a null operand as empty, so null + "x" gives "x".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ConcatStrings(object first, object second) { return ((String)(first)) + ((String)(second)); }
        
        /// <summary>
        /// Returns null, not an exception, when the name maps to no algorithm. The next call on the
        /// result then throws NullReferenceException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateSymmetricAlgorithm(object algorithmName) { return SymmetricAlgorithm.Create(((String)(algorithmName))); }
        
        /// <summary>
        /// size is in bytes and must match a key size the target algorithm accepts. For example, 24
        /// suits TripleDES. Key, IV and MAC use different diversifiers, so the same size and
        /// password give different bytes from each.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DeriveContextKey(object context, int size) { return ((CipherContext)context).DeriveKey(size); }
        
        /// <summary>
        /// The Key setter throws CryptographicException when the length is not a valid key size for
        /// the algorithm.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetAlgorithmKey(object algorithm, object key) { ((SymmetricAlgorithm)algorithm).Key = ((byte[])(key)); }
        
        /// <summary>
        /// size must equal the cipher's block size in bytes, for example 8 for DES or TripleDES.
        /// Otherwise SetAlgorithmIv throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DeriveContextIV(object context, int size) { return ((CipherContext)context).DeriveIV(size); }
        
        /// <summary>
        /// The IV setter throws CryptographicException unless the length equals BlockSize / 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetAlgorithmIv(object algorithm, object iv) { ((SymmetricAlgorithm)algorithm).IV = ((byte[])(iv)); }
        
        /// <summary>
        /// Key, IV and mode must all be set before CreateEncryptor or CreateDecryptor, because each
        /// transform captures the values current at its creation.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetCipherMode(object algorithm, CipherMode mode) { ((SymmetricAlgorithm)algorithm).Mode = mode; }
        
        /// <summary>
        /// The decryptor holds a copy of the current key, IV, mode and padding. Changing the
        /// algorithm afterwards does not affect it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateDecryptor(object algorithm) { return ((SymmetricAlgorithm)algorithm).CreateDecryptor(); }
        
        /// <summary>
        /// Processes input[offset, offset+count) in one go. With PKCS7 padding, encrypting 20 bytes
        /// with an 8-byte block gives 24. On decryption, a count that is not a whole number of
        /// blocks, or a wrong key that leaves bad padding, typically throws CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object TransformFinalBlock(object transform, object input, int offset, int count) { return ((ICryptoTransform)transform).TransformFinalBlock(((byte[])(input)), offset, count); }
        
        /// <summary>
        /// Clear disposes the algorithm, so it must not be used afterwards. Obtain transforms from
        /// it before calling this.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearAlgorithm(object algorithm) { ((SymmetricAlgorithm)algorithm).Clear(); }
        
        /// <summary>
        /// These two helpers return the algorithm identifier and the ciphertext of a PKCS#7
        /// EncryptedData, read in the same way as the PKCS#8 fields above.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedDataAlgorithm(object encryptedData) { return ((PKCS7.EncryptedData)encryptedData).EncryptionAlgorithm; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedDataContent(object encryptedData) { return ((PKCS7.EncryptedData)encryptedData).EncryptedContent; }
        
        /// <summary>
        /// The encryptor, like the decryptor, is fixed to the key, IV and mode set before this
        /// call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateEncryptor(object algorithm) { return ((SymmetricAlgorithm)algorithm).CreateEncryptor(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetPrivateKeyAlgorithm(object keyInfo, object algorithm) { ((PKCS8.PrivateKeyInfo)keyInfo).Algorithm = ((String)(algorithm)); }
        
        /// <summary>
        /// These two helpers produce the algorithm-specific private key bytes that go into
        /// PrivateKeyInfo.PrivateKey through WriteKeyBytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportRsaKey(object rsa) { return PKCS8.PrivateKeyInfo.Encode(((RSA)rsa)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WriteKeyBytes(object keyInfo, object keyBytes) { ((PKCS8.PrivateKeyInfo)keyInfo).PrivateKey = ((byte[])(keyBytes)); }
        
        /// <summary>
        /// Only the private value is written for DSA. The domain parameters must be stored
        /// elsewhere for DecodeDsa to rebuild the key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportDsaKey(object dsa) { return PKCS8.PrivateKeyInfo.Encode(((DSA)dsa)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetEncryptedKeyAlgorithm(object encryptedKeyInfo, object algorithm) { ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).Algorithm = ((String)(algorithm)); }
        
        /// <summary>
        /// The count stored here must match the count used to derive the encryption key, because
        /// decryption derives again from this value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetEncryptedKeyIterationCount(object encryptedKeyInfo, int iterationCount) { ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).IterationCount = iterationCount; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetPrivateKeyBytes(object keyInfo) { return ((PKCS8.PrivateKeyInfo)keyInfo).PrivateKey; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetEncryptedKeyData(object encryptedKeyInfo, object encryptedData) { ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).EncryptedData = ((byte[])(encryptedData)); }
        
        /// <summary>
        /// Builds an OBJECT IDENTIFIER from a dotted string such as "1.2.840.113549.1.12.1.3" and
        /// moves it into an Asn1Element by its encoded bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object EncodeOid(object oid) { return new Asn1Element(ASN1Convert.FromOid(((String)(oid))).GetBytes()); }
        
        /// <summary>
        /// Returns the Asn1Element's AddChild result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object AddChild(object parent, object child) { return ((Asn1Element)parent).AddChild(((Asn1Element)child)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEncryptedKeyInfoBytes(object encryptedKeyInfo) { return ((PKCS8.EncryptedPrivateKeyInfo)encryptedKeyInfo).GetBytes(); }
        
        /// <summary>
        /// A Hashtable's enumeration order is unspecified and may differ from insertion order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetDictionaryEnumerator(object dictionary) { return ((IDictionary)dictionary).GetEnumerator(); }
        
        /// <summary>
        /// These two helpers read the current entry, which is valid only after MoveNext has
        /// returned true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryKey(object enumerator) { return ((IDictionaryEnumerator)enumerator).Key; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryValue(object enumerator) { return ((IDictionaryEnumerator)enumerator).Value; }
        
        /// <summary>
        /// Count is one past the highest valid index for GetArrayListItem and
        /// RemoveArrayListItemAt.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetArrayListCount(object list) { return ((ArrayList)list).Count; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContent(object element, object content) { ((Asn1Element)element).Content = ((byte[])(content)); }
        
        /// <summary>
        /// RawData is the certificate's DER encoding, suitable for storing and later re-parsing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetRawData(object certificate) { return ((X509Certificate)certificate).RawData; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContentType(object contentInfo, object contentType) { ((PKCS7.ContentInfo)contentInfo).ContentType = ((String)(contentType)); }
        
        /// <summary>
        /// Encodes the ContentInfo and builds an Asn1Element from the bytes, the reverse of
        /// SetContentInfoContent.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object EncodeContentInfo(object contentInfo) { return new Asn1Element(((PKCS7.ContentInfo)contentInfo).GetBytes()); }
        
        /// <summary>
        /// KeyedHashAlgorithm.Create returns the platform's default keyed hash. Its key is set from
        /// DeriveContextMac output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateKeyedHash() { return KeyedHashAlgorithm.Create(); }
        
        /// <summary>
        /// Uses the MAC diversifier, so for the same password and salt the bytes differ from
        /// DeriveContextKey's.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DeriveContextMac(object context, int size) { return ((CipherContext)context).DeriveMAC(size); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetKeyedHashKey(object hash, object key) { ((KeyedHashAlgorithm)hash).Key = ((byte[])(key)); }
        
        /// <summary>
        /// Hashes data[offset, offset+count) with the current key and returns the digest, whose
        /// length is HashSize / 8.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ComputeHashBytes(object hash, object data, int offset, int count) { return ((HashAlgorithm)hash).ComputeHash(((byte[])(data)), offset, count); }
        
        /// <summary>
        /// These three helpers follow the same MoveNext-then-Current order as the ArrayList
        /// helpers, typed to X509CertificateCollection.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetCertificateEnumerator(object certificates) { return ((X509CertificateCollection)certificates).GetEnumerator(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetCurrentCertificate(object enumerator) { return ((X509CertificateCollection.X509CertificateEnumerator)enumerator).Current; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool MoveNextCertificate(object enumerator) { return ((X509CertificateCollection.X509CertificateEnumerator)enumerator).MoveNext(); }
        
        /// <summary>
        /// Overwrites every byte of the array, so the array's length alone sets how many random
        /// bytes are produced.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FillRandomBytes(object generator, object data) { ((RandomNumberGenerator)generator).GetBytes(((byte[])(data))); }
        
        /// <summary>
        /// Produces a DER INTEGER. ASN1Convert drops redundant leading bytes, so 5 becomes the
        /// single content byte 05.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object EncodeInteger(int value) { return new Asn1Element(ASN1Convert.FromInt32(value).GetBytes()); }
        
        /// <summary>
        /// Returns the element's Encode() result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object EncodeElement(object element) { return ((Asn1Element)element).Encode(); }
        
        /// <summary>
        /// Re-parses the element's encoding as a Mono.Security ASN1 node, so the ContentInfo holds
        /// its own tree.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContentInfoContent(object contentInfo, object content) { ((PKCS7.ContentInfo)contentInfo).Content = new ASN1(((Asn1Element)content).Encode()); }
        
        /// <summary>
        /// Throws ArgumentOutOfRangeException for an index outside 0..Count-1.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetArrayListItem(object list, int index) { return ((ArrayList)list)[index]; }
        
        /// <summary>
        /// The result for a missing key depends on the implementation: a Hashtable returns null,
        /// while some other IDictionary types throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetDictionaryItem(object dictionary, object key) { return ((IDictionary)dictionary)[key]; }
        
        /// <summary>
        /// Shifts later items down by one. Removing index 1 of 3 moves the old index 2 to 1, so a
        /// forward loop that removes must not advance its index after a removal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RemoveArrayListItemAt(object list, int index) { ((ArrayList)list).RemoveAt(index); }
        
        /// <summary>
        /// KeySize is in bits, for example 2048 for an RSA-2048 key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetKeySize(object algorithm) { return ((AsymmetricAlgorithm)algorithm).KeySize; }
        
        /// <summary>
        /// With includePrivateParameters true, a key lacking its private part throws
        /// CryptographicException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportXmlKey(object algorithm, bool includePrivateParameters) { return ((AsymmetricAlgorithm)algorithm).ToXmlString(includePrivateParameters); }
        
        /// <summary>
        /// The == operator accepts null on both sides: null == null is true, and null against any
        /// string is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool StringsAreEqual(object first, object second) { return ((String)(first)) == ((String)(second)); }
        
        /// <summary>
        /// Like Hashtable.Add, this throws for a duplicate key on the usual implementations.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddToDictionary(object dictionary, object key, object value) { ((IDictionary)dictionary).Add(key, value); }
        
        /// <summary>
        /// File.OpenWrite opens or creates the file without truncating it. Writing fewer bytes than
        /// the file holds leaves the old tail in place, unlike CreateFile.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenWriteFile(object path) { return File.OpenWrite(((String)(path))); }
        
        /// <summary>
        /// Writes buffer[offset, offset+count) at the stream's current position.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WriteStreamBytes(object stream, object buffer, int offset, int count) { ((Stream)stream).Write(((byte[])(buffer)), offset, count); }
        
        /// <summary>
        /// Close also flushes a FileStream, so FlushStream matters only when the stream stays open.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FlushStream(object stream) { ((Stream)stream).Flush(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CloseStream(object stream) { ((Stream)stream).Close(); }
        
        /// <summary>
        /// Decodes every byte of the array with the given encoding. For BigEndianUnicode, an odd
        /// byte count leaves a trailing partial character.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeBytesToString(object encoding, object bytes) { return ((Encoding)encoding).GetString(((byte[])(bytes))); }
        
        /// <summary>
        /// Calls SetIterationCount on the AsymmetricKeyBlob instance passed in.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetBlobIterationCount(object blob, int iterationCount) { ((AsymmetricKeyBlob)blob).SetIterationCount(iterationCount); }
        
        /// <summary>
        /// Opens for reading with shared read access. A missing file throws FileNotFoundException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenReadFile(object path) { return File.OpenRead(((String)(path))); }
        
        /// <summary>
        /// Length throws NotSupportedException on a stream that cannot seek. FileStream can seek.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static long GetStreamLength(object stream) { return ((Stream)stream).Length; }
        
        /// <summary>
        /// Read may return fewer bytes than count, and returns 0 at end of stream. Callers must loop
        /// until they have read the amount they need.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int ReadStreamBytes(object stream, object buffer, int offset, int count) { return ((Stream)stream).Read(((byte[])(buffer)), offset, count); }
        
        /// <summary>
        /// Forwards to ReadFileBytes with the path cast to string.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadFileContents(object path) { return ReadFileBytes(((String)(path))); }
        
        /// <summary>
        /// Returns the index of the added certificate. The collection accepts a certificate already
        /// present.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int AddCertificateToCollection(object certificates, object certificate) { return ((X509CertificateCollection)certificates).Add(((X509Certificate)certificate)); }
        
        /// <summary>
        /// Returns the certificate's PublicKey bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetPublicKeyBytes(object certificate) { return ((X509Certificate)certificate).PublicKey; }
        
        /// <summary>
        /// File.Create truncates an existing file, so no bytes of an earlier, longer store remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateFile(object path) { return File.Create(((String)(path))); }
        
        [LicenseProviderAttribute(typeof(AsnLicenseProvider))]
        public partial class CipherContext : Mono.Security.X509.PKCS12.DeriveBytes
        {
            // The PKCS#12 key derivation (hash name, password, salt, iteration count and the
            // shared key, IV and MAC diversifiers) is Mono.Security's DeriveBytes; the members
            // below are its values under this class's names.
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherContext()
            {
                // LicenseManager.Validate throws LicenseException when AsnLicenseProvider grants
                // no valid license. The check runs before Bootstrapper.Initialize, so a failed
                // check leaves no context and no initialization.
                LicenseManager.Validate(typeof(global::Crypto.KeyStorage.AsymmetricKeyBlob.CipherContext));
                Bootstrapper.Initialize();
            }
            /// <summary>
            /// These accessors expose the base DeriveBytes properties as methods, for callers that
            /// work through methods rather than properties.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string GetHashName() { return HashName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetHashName(string hashName) { HashName = hashName; }
            /// <summary>
            /// This is the count used by the next derivation, not one recorded from an earlier run.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int GetIterationCount() { return IterationCount; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetIterationCount(int iterationCount) { IterationCount = iterationCount; }
            /// <summary>
            /// Returns the base Password property, which must be set before any derivation.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] GetPassword() { return Password; }
        }
    }
}
