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
        /// NoInlining keeps each wrapper as its own method at run time, so the JIT never folds it
        /// into a caller. Every wrapper casts its object arguments and throws InvalidCastException
        /// when handed the wrong type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ResolveCachedItem(object c) { return ((Asn1Element)c).Content; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int CountEntries(object c) { return ASN1Convert.ToInt32(new ASN1(((Asn1Element)c).Encode())); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadNextValue(object c) { return new Asn1Element(((PKCS7.ContentInfo)c).Content.GetBytes()); }
        
        /// <summary>
        /// Returns the interned reference, or null when the string is not in the intern pool.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object IsInternedString(object c) { return string.IsInterned(((String)(c))); }
        
        /// <summary>
        /// Zeroes g elements starting at index e. Throws when the range falls outside the array.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearArrayRange(object c, int e, int g) { Array.Clear(((Array)(c)), e, g); }
        
        /// <summary>
        /// Calls the instance's non-public Finalize through reflection. The lookup always succeeds
        /// because Object declares Finalize as protected. This runs finalizer logic synchronously,
        /// and unless finalization is suppressed the garbage collector can still run it again
        /// later.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FinalizeObject(object c) { c.GetType().GetMethod("Finalize", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, null); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetStringLength(object c) { return ((String)(c)).Length; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetWordSize() { return GetLimit(); }
        
        /// <summary>
        /// Throws IndexOutOfRangeException when e is negative or not less than the string's length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static char GetCharAt(object c, int e) { return (((String)(c)))[e]; }
        
        /// <summary>
        /// Big-endian UTF-16 uses two bytes per BMP character, so "AB" encodes to the 4 bytes 00 41
        /// 00 42.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetBigEndianUnicode() { return Encoding.BigEndianUnicode; }
        
        /// <summary>
        /// Returns the number of bytes written. Throws ArgumentException when the destination array
        /// has too little room after index w.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int EncodeStringBytes(object c, object e, int g, int h, object o, int w) { return ((Encoding)c).GetBytes(((String)(e)), g, h, ((byte[])(o)), w); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearArrayList(object c) { ((ArrayList)c).Clear(); }
        
        /// <summary>
        /// The enumerator throws InvalidOperationException if the list is modified while it is
        /// being enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetArrayListEnumerator(object c) { return ((ArrayList)c).GetEnumerator(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEnumeratorCurrent(object c) { return ((IEnumerator)c).Current; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadChunk(object c) { return ((KeyEntry)c).GetChunk(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool StringEquals(object c, object e) { return ((String)(c)).Equals(((String)(e))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadBlock(object c) { return ((KeyEntry)c).GetBlock(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateCipherInstance(object c) { return ((PKCS8.PrivateKeyInfo)c).GetBytes(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ImportDsaKeyBlob(object c, DSAParameters e) { return PKCS8.PrivateKeyInfo.DecodeDSA(((byte[])(c)), e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int AddToArrayList(object c, object e) { return ((ArrayList)c).Add(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeKeyBlob(object c) { return PKCS8.PrivateKeyInfo.DecodeRSA(((byte[])(c))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashState(object c) { return ((PKCS8.EncryptedPrivateKeyInfo)c).Algorithm; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashResult(object c) { return ((PKCS8.EncryptedPrivateKeyInfo)c).Salt; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetHashSize(object c) { return ((PKCS8.EncryptedPrivateKeyInfo)c).IterationCount; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashBytes(object c) { return ((PKCS8.EncryptedPrivateKeyInfo)c).EncryptedData; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool MoveNextEnumerator(object c) { return ((IEnumerator)c).MoveNext(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void DisposeObject(object c) { ((IDisposable)c).Dispose(); }
        
        /// <summary>
        /// ArrayList.ReadOnly wraps the list instead of copying it, so later changes to the
        /// underlying list show through the wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetReadOnlyList(object c) { return ArrayList.ReadOnly(((ArrayList)c)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearCollection(object c) { ((CollectionBase)c).Clear(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int CompareEncodedData(object c, object e) { return ((X509CertificateCollection)c).IndexOf(((X509Certificate)e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateRandomGenerator() { return RandomNumberGenerator.Create(); }
        
        /// <summary>
        /// Hashtable.Add throws ArgumentException on a duplicate key and ArgumentNullException on a
        /// null key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddToHashtable(object c, object e, object g) { ((Hashtable)c).Add(e, g); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WriteBytesToBuffer(object c, object e) { ((CipherContext)c).Password = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AppendBytes(object c, object e) { ((CipherContext)c).Salt = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetBufferOffset(object c, int e) { ((CipherContext)c).SetOffset(e); }
        
        /// <summary>
        /// The Hashtable indexer returns null for a missing key instead of throwing.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashtableItem(object c, object e) { return ((Hashtable)c)[e]; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetProtectedLabel(object c, object e) { ((CipherContext)c).SetLabel(((String)(e))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ConcatStrings(object c, object e) { return ((String)(c)) + ((String)(e)); }
        
        /// <summary>
        /// SymmetricAlgorithm.Create returns null for an unrecognised algorithm name. Later casts
        /// of that result then fail.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateSymmetricAlgorithm(object c) { return SymmetricAlgorithm.Create(((String)(c))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadPayloadSlice(object c, int e) { return ((CipherContext)c).DeriveKey(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetAlgorithmKey(object c, object e) { ((SymmetricAlgorithm)c).Key = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadPayloadBytes(object c, int e) { return ((CipherContext)c).DeriveIV(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetAlgorithmIv(object c, object e) { ((SymmetricAlgorithm)c).IV = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetCipherMode(object c, CipherMode e) { ((SymmetricAlgorithm)c).Mode = e; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateDecryptor3(object c) { return ((SymmetricAlgorithm)c).CreateDecryptor(); }
        
        /// <summary>
        /// Throws CryptographicException when the key, IV or padding does not match the data.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object TransformFinalBlock2(object c, object e, int g, int h) { return ((ICryptoTransform)c).TransformFinalBlock(((byte[])(e)), g, h); }
        
        /// <summary>
        /// Clear disposes the algorithm and zeroes its key material. The instance must not be used
        /// afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void ClearAlgorithm(object c) { ((SymmetricAlgorithm)c).Clear(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadSignature(object c) { return ((PKCS7.EncryptedData)c).EncryptionAlgorithm; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadDigest(object c) { return ((PKCS7.EncryptedData)c).EncryptedContent; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateEncryptor4(object c) { return ((SymmetricAlgorithm)c).CreateEncryptor(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetCertificateName(object c, object e) { ((PKCS8.PrivateKeyInfo)c).Algorithm = ((String)(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportRsaKey(object c) { return PKCS8.PrivateKeyInfo.Encode(((RSA)c)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WriteKeyBytes(object c, object e) { ((PKCS8.PrivateKeyInfo)c).PrivateKey = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportDsaKey(object c) { return PKCS8.PrivateKeyInfo.Encode(((DSA)c)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetHashName(object c, object e) { ((PKCS8.EncryptedPrivateKeyInfo)c).Algorithm = ((String)(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetHashSize(object c, int e) { ((PKCS8.EncryptedPrivateKeyInfo)c).IterationCount = e; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetHashAlgorithm(object c) { return ((PKCS8.PrivateKeyInfo)c).PrivateKey; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetHashKey(object c, object e) { ((PKCS8.EncryptedPrivateKeyInfo)c).EncryptedData = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeHexString(object c) { return new Asn1Element(ASN1Convert.FromOid(((String)(c))).GetBytes()); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CombineChunks(object c, object e) { return ((Asn1Element)c).AddChild(((Asn1Element)e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetSecretHandle(object c) { return ((PKCS8.EncryptedPrivateKeyInfo)c).GetBytes(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetDictionaryEnumerator(object c) { return ((IDictionary)c).GetEnumerator(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryKey(object c) { return ((IDictionaryEnumerator)c).Key; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetEntryValue(object c) { return ((IDictionaryEnumerator)c).Value; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetArrayListCount(object c) { return ((ArrayList)c).Count; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetContent(object c, object e) { ((Asn1Element)c).Content = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetRawData(object c) { return ((X509Certificate)c).RawData; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetStreamName(object c, object e) { ((PKCS7.ContentInfo)c).ContentType = ((String)(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetStreamName(object c) { return new Asn1Element(((PKCS7.ContentInfo)c).GetBytes()); }
        
        /// <summary>
        /// The parameterless Create returns the framework's default keyed hash, which is HMACSHA1
        /// on .NET Framework.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateKeyedHash() { return KeyedHashAlgorithm.Create(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadKeyedSlice(object c, int e) { return ((CipherContext)c).DeriveMAC(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetKeyedHashKey(object c, object e) { ((KeyedHashAlgorithm)c).Key = ((byte[])(e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ComputeHashBytes(object c, object e, int g, int h) { return ((HashAlgorithm)c).ComputeHash(((byte[])(e)), g, h); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetNextEntry(object c) { return ((X509CertificateCollection)c).GetEnumerator(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ReadNestedEntry(object c) { return ((X509CertificateCollection.X509CertificateEnumerator)c).Current; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool HasMoreEntries(object c) { return ((X509CertificateCollection.X509CertificateEnumerator)c).MoveNext(); }
        
        /// <summary>
        /// Fills the whole array with random bytes, whatever its length.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FillRandomBytes(object c, object e) { ((RandomNumberGenerator)c).GetBytes(((byte[])(e))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object BoxInteger(int c) { return new Asn1Element(ASN1Convert.FromInt32(c).GetBytes()); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetSourceHandle(object c) { return ((Asn1Element)c).Encode(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetStreamSource(object c, object e) { ((PKCS7.ContentInfo)c).Content = new ASN1(((Asn1Element)e).Encode()); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetArrayListItem(object c, int e) { return ((ArrayList)c)[e]; }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetDictionaryItem(object c, object e) { return ((IDictionary)c)[e]; }
        
        /// <summary>
        /// Removing an item shifts every later item down by one index. Loops that remove items must
        /// adjust their index or run backwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void RemoveArrayListItemAt(object c, int e) { ((ArrayList)c).RemoveAt(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetKeySize(object c) { return ((AsymmetricAlgorithm)c).KeySize; }
        
        /// <summary>
        /// Passing true includes the private key parameters in the XML.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object ExportXmlKey(object c, bool e) { return ((AsymmetricAlgorithm)c).ToXmlString(e); }
        
        /// <summary>
        /// The == operator accepts null on either side. StringEquals above throws
        /// NullReferenceException when its first argument is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool StringsAreEqual(object c, object e) { return ((String)(c)) == ((String)(e)); }
        
        /// <summary>
        /// IDictionary.Add throws on a duplicate key. The indexer above may return null for a
        /// missing one.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddToDictionary(object c, object e, object g) { ((IDictionary)c).Add(e, g); }
        
        /// <summary>
        /// File.OpenWrite opens an existing file without truncating it. Writing fewer bytes than
        /// the file already holds leaves the old trailing bytes in place.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenWriteFile(object c) { return File.OpenWrite(((String)(c))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void WriteStreamBytes(object c, object e, int g, int h) { ((Stream)c).Write(((byte[])(e)), g, h); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void FlushStream(object c) { ((Stream)c).Flush(); }
        
        /// <summary>
        /// Close also disposes the stream, so it cannot be used afterwards.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void CloseStream(object c) { ((Stream)c).Close(); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object DecodeBytesToString(object c, object e) { return ((Encoding)c).GetString(((byte[])(e))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void SetMaxSize(object c, int e) { ((AsymmetricKeyBlob)c).SetOffset(e); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object OpenReadFile(object c) { return File.OpenRead(((String)(c))); }
        
        /// <summary>
        /// Length is a long. Narrowing it to int overflows for streams larger than 2 GB.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static long GetStreamLength(object c) { return ((Stream)c).Length; }
        
        /// <summary>
        /// Read may return fewer bytes than h, and returns 0 at end of stream. Callers must loop
        /// until they have read the amount they need.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int ReadStreamBytes(object c, object e, int g, int h) { return ((Stream)c).Read(((byte[])(e)), g, h); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object LoadConfigFile(object c) { return ReadFileBytes(((String)(c))); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static int AddEntry(object c, object e) { return ((X509CertificateCollection)c).Add(((X509Certificate)e)); }
        
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object GetPublicKeyBytes(object c) { return ((X509Certificate)c).PublicKey; }
        
        /// <summary>
        /// File.Create truncates an existing file, so no bytes of an earlier, longer store remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static object CreateFile(object c) { return File.Create(((String)(c))); }
        
        [LicenseProviderAttribute(typeof(AsnLicenseProvider))]
        public partial class CipherContext : Mono.Security.X509.PKCS12.DeriveBytes
        {
            // The PKCS#12 key derivation (hash name, password, salt, iteration count and the
            // shared key, IV and MAC diversifiers) is Mono.Security's DeriveBytes; the members
            // below are its values under this class's names.
            
            [MethodImpl(MethodImplOptions.NoInlining)]
            public CipherContext()
            {
                // Validate throws LicenseException when no valid license is found. It comes first
                // so that a failed check leaves nothing initialised.
                LicenseManager.Validate(typeof(global::Crypto.KeyStorage.AsymmetricKeyBlob.CipherContext));
                Bootstrapper.Initialize();
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public string Label() { return HashName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetLabel(string c) { HashName = c; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public int Offset() { return IterationCount; }
            /// <summary>
            /// No range check is made, so any int, including a negative one, is stored as given.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void SetOffset(int c) { IterationCount = c; }
            /// <summary>
            /// Returns a copy rather than the stored array, so callers cannot alter the held
            /// payload through the result.
            /// </summary>
            [MethodImpl(MethodImplOptions.NoInlining)]
            public byte[] Data() { return Password; }
        }
    }
}
