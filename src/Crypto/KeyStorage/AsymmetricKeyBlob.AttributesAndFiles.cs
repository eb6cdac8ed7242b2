/*
 * Reads the attribute lists stored alongside key and certificate entries, saves, loads and clones
 * the whole store as bytes, and provides small accessors over ASN.1 elements. GetKeyAttributes and
 * GetCertificateAttributes walk the shared entries list, turn each candidate entry into a key or
 * certificate, compare it with the caller's, and merge the attribute sets of matching entries into
 * one Hashtable keyed by OID string. SaveToFile and Clone both serialize through BuildBlob, while
 * the loaders read a whole file and hand it to a constructor. The password length limit and the
 * default iteration count are static, so they apply to every instance.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using Asn1Encoding;
using ProcessMemoryTools;
using Mono.Security.X509;
using Mono.Security.Cryptography;
using Mono.Security;

namespace Crypto.KeyStorage
{
	internal partial class AsymmetricKeyBlob : ICloneable
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDictionary GetKeyAttributes(AsymmetricAlgorithm key)
		{
			// Stays empty when no entry matches, so callers get an empty map rather than null.
			IDictionary dictionary = new Hashtable();
			// Entries are matched against the given key one by one; every matching entry's name
			// lists are merged into one map, so a name that recurs in a later entry is handled by
			// AddToDictionary.
			IEnumerator enumerator = (IEnumerator)GetArrayListEnumerator(entries);
			try
			{
				while (MoveNextEnumerator(enumerator))
				{
					KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
					// Entries of any other type are skipped before their element is touched.
					if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(31708)) && !StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(31764)))
					{
						continue;
					}
					Asn1Element root = (Asn1Element)GetEntryElement(entry);
					// Child 1 of an entry holds the key content; child 2, when present, holds the
					// attributes.
					Asn1Element keyElement = (Asn1Element)GetAt(root, 1);
					// If neither of the type checks below matches, this stays null and the entry
					// is skipped at the match test.
					AsymmetricAlgorithm asymmetricAlgorithm = null;
					if (StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(31820)))
					{
						PKCS8.PrivateKeyInfo keyInfo = new PKCS8.PrivateKeyInfo((byte[])GetContent(keyElement));
						byte[] keyBytes = (byte[])GetPrivateKeyBytes(keyInfo);
						asymmetricAlgorithm = LoadKey(keyBytes);
						// The plain key bytes are cleared once the key object is built, so they
						// don't linger in memory.
						ClearArrayRange(keyBytes, 0, keyBytes.Length);
					}
					else if (StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(31876)))
					{
						PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(keyElement));
						// The salt and iteration count carried in the encrypted structure drive
						// the decryption, so each entry can use its own values.
						byte[] decrypted = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
						PKCS8.PrivateKeyInfo keyInfo = new PKCS8.PrivateKeyInfo(decrypted);
						byte[] keyBytes = (byte[])GetPrivateKeyBytes(keyInfo);
						asymmetricAlgorithm = LoadKey(keyBytes);
						ClearArrayRange(keyBytes, 0, keyBytes.Length);
						// Both the decrypted structure and the extracted key bytes hold secret
						// material, so both are cleared.
						ClearArrayRange(decrypted, 0, decrypted.Length);
					}
					// Attributes are read only from entries whose key matches and which have
					// exactly three children; a two-child entry has no attribute set.
					if (asymmetricAlgorithm == null || !KeysMatch(asymmetricAlgorithm, key) || GetCount(root) != 3)
					{
						continue;
					}
					Asn1Element items = (Asn1Element)GetAt(root, 2);
					for (int i = 0; i < GetCount(items); i++)
					{
						Asn1Element item = (Asn1Element)GetAt(items, i);
						Asn1Element nameElement = (Asn1Element)GetAt(item, 0);
						// The attribute name is the dotted OID string, which becomes the
						// dictionary key.
						string name = (string)DecodeOid(nameElement);
						ArrayList values = new ArrayList();
						Asn1Element valueList = (Asn1Element)GetAt(item, 1);
						for (int j = 0; j < GetCount(valueList); j++)
						{
							Asn1Element value = (Asn1Element)GetAt(valueList, j);
							// Each value is stored as the content of its element, not the encoded
							// element.
							AddToArrayList(values, GetContent(value));
						}
						AddToDictionary(dictionary, name, values);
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
			return dictionary;
		}

		private AsymmetricAlgorithm LoadKey(byte[] keyBytes)
		{
			// The first byte picks the decoder: 2 (ASN.1 INTEGER) goes to DSA and 48 (0x30,
			// SEQUENCE) goes to RSA. An empty array throws here.
			byte tag = keyBytes[0];
			if (tag == 2)
			{
				return (AsymmetricAlgorithm)DecodeDsa(keyBytes, default(DSAParameters));
			}
			if (tag == 48)
			{
				return (AsymmetricAlgorithm)DecodeRsa(keyBytes);
			}
			// Any other leading byte gives null, which GetKeyAttributes treats as no match.
			return null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDictionary GetCertificateAttributes(X509Certificate certificate)
		{
			IDictionary dictionary = new Hashtable();
			IEnumerator enumerator = (IEnumerator)GetArrayListEnumerator(entries);
			try
			{
				while (MoveNextEnumerator(enumerator))
				{
					KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
					if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryAccessor.DecryptString(31932)))
					{
						continue;
					}
					Asn1Element root = (Asn1Element)GetEntryElement(entry);
					Asn1Element certificateElement = (Asn1Element)GetAt(root, 1);
					// The certificate sits inside a PKCS#7 ContentInfo, and the first child of its
					// content holds the certificate bytes.
					PKCS7.ContentInfo contentInfo = new PKCS7.ContentInfo((byte[])GetContent(certificateElement));
					X509Certificate storedCertificate = new X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(contentInfo), 0)));
					// Certificates are matched by public key bytes, so a stored certificate with
					// the same key but other fields still counts as a match.
					if (!ArraysEqual((byte[])GetPublicKeyBytes(certificate), (byte[])GetPublicKeyBytes(storedCertificate)))
					{
						continue;
					}
					if (GetCount(root) != 3)
					{
						continue;
					}
					Asn1Element items = (Asn1Element)GetAt(root, 2);
					for (int i = 0; i < GetCount(items); i++)
					{
						Asn1Element item = (Asn1Element)GetAt(items, i);
						Asn1Element nameElement = (Asn1Element)GetAt(item, 0);
						string name = (string)DecodeOid(nameElement);
						ArrayList values = new ArrayList();
						Asn1Element valueList = (Asn1Element)GetAt(item, 1);
						for (int j = 0; j < GetCount(valueList); j++)
						{
							Asn1Element value = (Asn1Element)GetAt(valueList, j);
							AddToArrayList(values, GetContent(value));
						}
						AddToDictionary(dictionary, name, values);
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
			return dictionary;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveToFile(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException(ProcessMemoryAccessor.DecryptString(31988));
			}
			// The file is opened before the blob is built.
			FileStream fileStream = (FileStream)CreateFile(path);
			try
			{
				byte[] bytes = BuildBlob();
				WriteStreamBytes(fileStream, bytes, 0, bytes.Length);
				FlushStream(fileStream);
				// The stream is closed explicitly and disposed again in the finally, so it is
				// released even when building or writing throws.
				CloseStream(fileStream);
			}
			finally
			{
				if (fileStream != null)
				{
					DisposeObject(fileStream);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public object Clone()
		{
			AsymmetricKeyBlob clone;
			if (password == null)
			{
				// Without a password the clone is rebuilt from the serialized bytes alone.
				clone = new AsymmetricKeyBlob(BuildBlob());
			}
			else
			{
				// When password is set, the clone is built with that text, decoded with the store's
				// text encoding, so it can be opened the same way.
				clone = new AsymmetricKeyBlob(BuildBlob(), (string)DecodeBytesToString(GetBigEndianUnicode(), password));
			}
			// The iteration count is copied after construction because the constructor does not carry it
			// over.
			SetBlobIterationCount(clone, GetIterationCount());
			return clone;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static int GetLimit()
		{
			// The default is int.MaxValue, set in the static constructor.
			return maximumPasswordLength;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void SetLimit(int value)
		{
			// Values below 32 are rejected; the limit is static and shared by every instance.
			if (value < 32)
			{
				throw new ArgumentOutOfRangeException(ProcessMemoryAccessor.DecryptString(32008));
			}
			maximumPasswordLength = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private static byte[] ReadFileBytes(string path)
		{
			FileStream fileStream = (FileStream)OpenReadFile(path);
			byte[] bytes;
			try
			{
				// The buffer is sized from the stream length and filled by a single read call, so
				// the whole file is loaded into memory at once.
				bytes = new byte[GetStreamLength(fileStream)];
				ReadStreamBytes(fileStream, bytes, 0, bytes.Length);
				CloseStream(fileStream);
			}
			finally
			{
				if (fileStream != null)
				{
					DisposeObject(fileStream);
				}
			}
			return bytes;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AsymmetricKeyBlob LoadFromFile(string path)
		{
			if (path == null)
			{
				throw new ArgumentNullException(ProcessMemoryAccessor.DecryptString(32104));
			}
			// The bytes-only constructor is used, so no password is applied.
			return new AsymmetricKeyBlob(AsymmetricKeyBlob.ReadFileBytes(path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static AsymmetricKeyBlob LoadFromFile(string path, string password)
		{
			if (path == null)
			{
				throw new ArgumentNullException(ProcessMemoryAccessor.DecryptString(32124));
			}
			// The password is passed through unchanged to the constructor.
			return new AsymmetricKeyBlob(AsymmetricKeyBlob.ReadFileBytes(path), password);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte GetTag(object element)
		{
			return ((Asn1Element)element).Tag;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetAt(object element, int index)
		{
			return ((Asn1Element)element)[index];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object GetContentType(object contentInfo)
		{
			return ((PKCS7.ContentInfo)contentInfo).ContentType;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool NotEqualStrings(object a, object b)
		{
			return (string)a != (string)b;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static int GetCount(object element)
		{
			return ((Asn1Element)element).ChildCount;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static object DecodeOid(object element)
		{
			// The element is re-encoded and parsed again with Mono's ASN1 class, because
			// ASN1Convert.ToOid works on that type; the result is the dotted OID string.
			return Mono.Security.ASN1Convert.ToOid(new Mono.Security.ASN1(((Asn1Element)element).Encode()));
		}

		static AsymmetricKeyBlob()
		{
			// Sets the default iteration count and an effectively unlimited password length for
			// all instances before any of them is used.
			defaultIterationCount = 2000;
			maximumPasswordLength = int.MaxValue;
		}
	}
}
