/*
 * Encodes either a private key or a certificate as an ASN.1 element made of an object identifier,
 * a [0]-tagged content element and an optional set of attributes. It also computes an HMAC-SHA1
 * over data, keyed with a MAC key derived from a password. The two encoders share the same
 * attribute rules. They read an IDictionary whose keys are strings and whose values are ArrayLists
 * of byte arrays. Only two keys are recognised, and every other entry is skipped. ComputeKeyedHash
 * stands apart: it fills a CipherContext completely before asking that context for a key.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Permissions;
using System.Text;

namespace Crypto.KeyStorage
{
	internal partial class AsymmetricKeyBlob : System.ICloneable
	{
		/// <summary>
		/// Wraps an RSA or DSA private key in a PKCS#8 PrivateKeyInfo, then builds a sequence
		/// holding an identifier, a [0] element with the serialized key info, and the attributes
		/// when at least one is encoded.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Asn1Encoding.Asn1Element EncodeKeyBag(System.Security.Cryptography.AsymmetricAlgorithm algorithm, System.Collections.IDictionary attributes)
		{
			// The algorithm identifier and the key bytes must both be written into this structure
			// before GetPrivateKeyInfoBytes serializes it below.
			Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyData = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo();
			if (algorithm is System.Security.Cryptography.RSA)
			{
				SetPrivateKeyAlgorithm(keyData, Resources2.StringTable.GetString(39014));
				WriteKeyBytes(keyData, ExportRsaKey((System.Security.Cryptography.RSA)algorithm));
			}
			else if (algorithm is System.Security.Cryptography.DSA)
			{
				// The DSA path passes null as the algorithm identifier, unlike the RSA path, which
				// takes it from the string table.
				SetPrivateKeyAlgorithm(keyData, null);
				WriteKeyBytes(keyData, ExportDsaKey((System.Security.Cryptography.DSA)algorithm));
			}
			else
			{
				// Any other algorithm type is rejected. A null algorithm fails at the ToString
				// call with a NullReferenceException instead.
				throw new System.Security.Cryptography.CryptographicException(Resources2.StringTable.GetString(38896), algorithm.ToString());
			}

			Asn1Encoding.Asn1Element result = new Asn1Encoding.Asn1Element((byte)48);
			AddChild(result, EncodeOid(Resources2.StringTable.GetString(38024)));
			Asn1Encoding.Asn1Element content = new Asn1Encoding.Asn1Element((byte)160);
			// The key info is added as already-encoded bytes, so the [0] element wraps the
			// complete PrivateKeyInfo encoding.
			AddChild(content, new Asn1Encoding.Asn1Element((byte[])GetPrivateKeyInfoBytes(keyData)));
			AddChild(result, content);

			// With a null dictionary the result has just two children, the identifier and the
			// content.
			if (attributes == null)
				return result;

			// Matching attributes are collected here first, so that an empty set can be left out
			// at the end.
			Asn1Encoding.Asn1Element attributeSet = new Asn1Encoding.Asn1Element((byte)49);
			System.Collections.IDictionaryEnumerator entries = (System.Collections.IDictionaryEnumerator)GetDictionaryEnumerator(attributes);
			while (MoveNextEnumerator(entries))
			{
				string key = (string)GetEntryKey(entries);
				if (key == null)
					continue;
				// Keys are compared by reference below, so a key matches only when this lookup
				// yields the very same string object that the string table returns.
				key = (string)IsInternedString(key);

				if ((object)key == (object)Resources2.StringTable.GetString(38578))
				{
					System.Collections.ArrayList values = (System.Collections.ArrayList)GetEntryValue(entries);
					// An empty value list adds no attribute at all, not even an attribute with an
					// empty value set.
					if (GetArrayListCount(values) <= 0)
						continue;

					Asn1Encoding.Asn1Element attribute = new Asn1Encoding.Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38578)));
					Asn1Encoding.Asn1Element valueSet = new Asn1Encoding.Asn1Element((byte)49);
					System.Collections.IEnumerator items = (System.Collections.IEnumerator)GetArrayListEnumerator(values);
					try
					{
						while (MoveNextEnumerator(items))
						{
							byte[] value = (byte[])GetEnumeratorCurrent(items);
							// Each byte array becomes the content of a tag-30 element. The bytes
							// are stored as given, so callers must supply them already in that
							// encoding.
							Asn1Encoding.Asn1Element item = new Asn1Encoding.Asn1Element((byte)30);
							SetContent(item, value);
							AddChild(valueSet, item);
						}
					}
					finally
					{
						// Disposes the enumerator when it supports IDisposable, as a foreach loop
						// would, even if a value fails its byte[] cast.
						System.IDisposable disposable = items as System.IDisposable;
						if (disposable != null)
							DisposeObject(disposable);
					}
					AddChild(attribute, valueSet);
					AddChild(attributeSet, attribute);
				}
				else if ((object)key == (object)Resources2.StringTable.GetString(38624))
				{
					System.Collections.ArrayList values = (System.Collections.ArrayList)GetEntryValue(entries);
					if (GetArrayListCount(values) <= 0)
						continue;

					Asn1Encoding.Asn1Element attribute = new Asn1Encoding.Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38624)));
					Asn1Encoding.Asn1Element valueSet = new Asn1Encoding.Asn1Element((byte)49);
					System.Collections.IEnumerator items = (System.Collections.IEnumerator)GetArrayListEnumerator(values);
					try
					{
						while (MoveNextEnumerator(items))
						{
							byte[] value = (byte[])GetEnumeratorCurrent(items);
							// Values for this second key are wrapped as tag-4 octet strings
							// instead of tag-30 elements, but otherwise follow the same steps.
							Asn1Encoding.Asn1Element item = new Asn1Encoding.Asn1Element((byte)4);
							SetContent(item, value);
							AddChild(valueSet, item);
						}
					}
					finally
					{
						System.IDisposable disposable = items as System.IDisposable;
						if (disposable != null)
							DisposeObject(disposable);
					}
					AddChild(attribute, valueSet);
					AddChild(attributeSet, attribute);
				}
			}

			// If no dictionary entry matched a known key with a non-empty list, the attribute set
			// is dropped. Example: a dictionary with only unrecognised keys yields the same
			// two-child result as a null dictionary.
			if (GetCount(attributeSet) > 0)
				AddChild(result, attributeSet);
			return result;
		}

		/// <summary>
		/// Wraps the certificate's raw data as an octet string inside a certificate content-info
		/// structure, then builds the same identifier, [0] content, optional attributes layout as
		/// EncodeKeyBag.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private Asn1Encoding.Asn1Element EncodeCertificateBag(Mono.Security.X509.X509Certificate certificate, System.Collections.IDictionary attributes)
		{
			// The certificate's encoded bytes are embedded unchanged, with no re-encoding.
			Asn1Encoding.Asn1Element certificateData = new Asn1Encoding.Asn1Element((byte)4, (byte[])GetRawData(certificate));
			Mono.Security.PKCS7.ContentInfo certificateInfo = new Mono.Security.PKCS7.ContentInfo();
			SetContentType(certificateInfo, Resources2.StringTable.GetString(38760));
			// The content element is fetched, given the certificate data and stored back.
			// EncodeContentInfo then sees that data only because SetContentInfoContent runs before
			// it.
			Asn1Encoding.Asn1Element certificateContent = (Asn1Encoding.Asn1Element)GetContentInfoContent(certificateInfo);
			AddChild(certificateContent, certificateData);
			SetContentInfoContent(certificateInfo, certificateContent);

			Asn1Encoding.Asn1Element content = new Asn1Encoding.Asn1Element((byte)160);
			AddChild(content, EncodeContentInfo(certificateInfo));

			Asn1Encoding.Asn1Element result = new Asn1Encoding.Asn1Element((byte)48);
			AddChild(result, EncodeOid(Resources2.StringTable.GetString(38136)));
			AddChild(result, content);

			// Attribute handling below follows the same rules as in EncodeKeyBag, so changes
			// to one should be made to both.
			if (attributes == null)
				return result;

			Asn1Encoding.Asn1Element attributeSet = new Asn1Encoding.Asn1Element((byte)49);
			System.Collections.IDictionaryEnumerator entries = (System.Collections.IDictionaryEnumerator)GetDictionaryEnumerator(attributes);
			while (MoveNextEnumerator(entries))
			{
				string key = (string)GetEntryKey(entries);
				if (key == null)
					continue;
				key = (string)IsInternedString(key);

				if ((object)key == (object)Resources2.StringTable.GetString(38578))
				{
					System.Collections.ArrayList values = (System.Collections.ArrayList)GetEntryValue(entries);
					if (GetArrayListCount(values) <= 0)
						continue;

					Asn1Encoding.Asn1Element attribute = new Asn1Encoding.Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38578)));
					Asn1Encoding.Asn1Element valueSet = new Asn1Encoding.Asn1Element((byte)49);
					System.Collections.IEnumerator items = (System.Collections.IEnumerator)GetArrayListEnumerator(values);
					try
					{
						while (MoveNextEnumerator(items))
						{
							byte[] value = (byte[])GetEnumeratorCurrent(items);
							Asn1Encoding.Asn1Element item = new Asn1Encoding.Asn1Element((byte)30);
							SetContent(item, value);
							AddChild(valueSet, item);
						}
					}
					finally
					{
						System.IDisposable disposable = items as System.IDisposable;
						if (disposable != null)
							DisposeObject(disposable);
					}
					AddChild(attribute, valueSet);
					AddChild(attributeSet, attribute);
				}
				else if ((object)key == (object)Resources2.StringTable.GetString(38624))
				{
					System.Collections.ArrayList values = (System.Collections.ArrayList)GetEntryValue(entries);
					if (GetArrayListCount(values) <= 0)
						continue;

					Asn1Encoding.Asn1Element attribute = new Asn1Encoding.Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38624)));
					Asn1Encoding.Asn1Element valueSet = new Asn1Encoding.Asn1Element((byte)49);
					System.Collections.IEnumerator items = (System.Collections.IEnumerator)GetArrayListEnumerator(values);
					try
					{
						while (MoveNextEnumerator(items))
						{
							byte[] value = (byte[])GetEnumeratorCurrent(items);
							Asn1Encoding.Asn1Element item = new Asn1Encoding.Asn1Element((byte)4);
							SetContent(item, value);
							AddChild(valueSet, item);
						}
					}
					finally
					{
						System.IDisposable disposable = items as System.IDisposable;
						if (disposable != null)
							DisposeObject(disposable);
					}
					AddChild(attribute, valueSet);
					AddChild(attributeSet, attribute);
				}
			}

			if (GetCount(attributeSet) > 0)
				AddChild(result, attributeSet);
			return result;
		}

		/// <summary>
		/// Derives a 20-byte MAC key from the password, salt and iteration count through the
		/// context, then returns the HMAC-SHA1 of all of data. Data must not be null, because
		/// data.Length is read.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private byte[] ComputeKeyedHash(byte[] password, byte[] salt, int iterations, byte[] data)
		{
			AsymmetricKeyBlob.CipherContext context = new AsymmetricKeyBlob.CipherContext();
			// The hash name is set first, along with the password, salt and iteration count,
			// because DeriveContextMac reads all of them from the context.
			SetContextHashName(context, ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(30158));
			SetContextPassword(context, password);
			SetContextSalt(context, salt);
			SetContextIterationCount(context, iterations);

			System.Security.Cryptography.HMACSHA1 hmac = (System.Security.Cryptography.HMACSHA1)CreateKeyedHash();
			// 20 bytes matches the SHA-1 output size, so the derived key fills exactly one
			// HMAC-SHA1 block of output.
			SetKeyedHashKey(hmac, DeriveContextMac(context, 20));
			// The hash covers the whole array, from offset 0 for data.Length bytes. An empty array
			// still yields a 20-byte MAC.
			return (byte[])ComputeHashBytes(hmac, data, 0, data.Length);
		}
	}
}
