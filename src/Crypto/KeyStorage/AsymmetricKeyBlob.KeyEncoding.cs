/*
 * Reads and writes single bag records of an ASN.1-encoded asymmetric key store. ParseBag checks a
 * record's structure and, depending on its identifier, turns the content into a plain private key,
 * a decrypted private key or a certificate. It then checks the two known attribute kinds and keeps
 * the whole record in entries. EncodeEncryptedKeyBag goes the other way for one RSA or DSA key: it
 * wraps the exported key in a PKCS#8 structure, encrypts it with the blob's iteration count, and
 * builds a record using the same tags ParseBag checks for.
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
		/// <summary>
		/// Expects tag 48 (SEQUENCE) whose first child is tag 6 (an object identifier) naming the
		/// record kind and whose second child holds the content. A third child, if present, must be
		/// a tag-49 SET of attributes. The key or certificate is added before the attributes are
		/// checked, so an attribute error can throw after that addition but before the record
		/// reaches entries.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void ParseBag(Asn1Element bag)
		{
			if (GetTag(bag) != 48)
			{
				throw new ArgumentException(Resources2.StringTable.GetString(38726));
			}
			Asn1Element identifier = (Asn1Element)GetAt(bag, 0);
			if (GetTag(identifier) != 6)
			{
				throw new ArgumentException(Resources2.StringTable.GetString(38416));
			}
			Asn1Element content = (Asn1Element)GetAt(bag, 1);
			string name = (string)DecodeOid(identifier);
			if (name == Resources2.StringTable.GetString(38024))
			{
				// Unencrypted key: the content bytes are parsed directly as a PKCS#8
				// PrivateKeyInfo.
				AddDecodedKey(new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo((byte[])GetContent(content)));
			}
			else if (name == Resources2.StringTable.GetString(38080))
			{
				Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(content));
				// Algorithm, salt and iteration count are read from the encrypted structure
				// itself, so each record is decrypted with its own stored parameters.
				byte[] plain = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
				AddDecodedKey(new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo(plain));
				// Zeroes the decrypted key bytes once the key object has been built from them.
				ClearArrayRange(plain, 0, plain.Length);
			}
			else if (name == Resources2.StringTable.GetString(38136))
			{
				PKCS7.ContentInfo wrapped = new PKCS7.ContentInfo((byte[])GetContent(content));
				// Only one content type is handled; any other throws NotSupportedException rather
				// than ArgumentException.
				if (NotEqualStrings(GetContentType(wrapped), Resources2.StringTable.GetString(38760)))
				{
					throw new NotSupportedException(Resources2.StringTable.GetString(38670));
				}
				// The certificate bytes are taken from the first child of the wrapped content.
				X509Certificate certificate = new X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(wrapped), 0)));
				AddCertificateToCollection(certificates, certificate);
			}
			else if (name != Resources2.StringTable.GetString(38192) && name != Resources2.StringTable.GetString(38248) && name != Resources2.StringTable.GetString(38304))
			{
				throw new ArgumentException(Resources2.StringTable.GetString(38810));
			}
			if (GetCount(bag) > 2)
			{
				Asn1Element attributes = (Asn1Element)GetAt(bag, 2);
				if (GetTag(attributes) != 49)
				{
					throw new ArgumentException(Resources2.StringTable.GetString(38516));
				}
				for (int i = 0; i < GetCount(attributes); i++)
				{
					Asn1Element attribute = (Asn1Element)GetAt(attributes, i);
					if (GetTag(attribute) != 48)
					{
						throw new ArgumentException(Resources2.StringTable.GetString(38456));
					}
					Asn1Element attributeIdentifier = (Asn1Element)GetAt(attribute, 0);
					if (GetTag(attributeIdentifier) != 6)
					{
						throw new ArgumentException(Resources2.StringTable.GetString(38852));
					}
					string attributeName = (string)DecodeOid(attributeIdentifier);
					Asn1Element values = (Asn1Element)GetAt(attribute, 1);
					for (int j = 0; j < GetCount(values); j++)
					{
						Asn1Element value = (Asn1Element)GetAt(values, j);
						// Only two attribute names have their values checked: the first requires
						// tag 30 (BMPString), the second tag 4 (OCTET STRING). Values under any
						// other name pass unchecked.
						if (attributeName == Resources2.StringTable.GetString(38578))
						{
							if (GetTag(value) != 30)
							{
								throw new ArgumentException(Resources2.StringTable.GetString(38360));
							}
						}
						else if (attributeName == Resources2.StringTable.GetString(38624))
						{
							if (GetTag(value) != 4)
							{
								throw new ArgumentException(Resources2.StringTable.GetString(38360));
							}
						}
					}
				}
			}
			// The whole bag element is stored with its name, including attributes, so a later
			// rewrite can keep them.
			AddToArrayList(entries, new KeyEntry(name, bag));
		}

		/// <summary>
		/// Builds one encrypted key record for an RSA or DSA key; any other key type throws
		/// CryptographicException. attributes maps names to ArrayLists of byte arrays, and only the
		/// two names ParseBag checks are written.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private Asn1Element EncodeEncryptedKeyBag(AsymmetricAlgorithm key, IDictionary attributes)
		{
			Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyData = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo();
			if (key is RSA)
			{
				SetPrivateKeyAlgorithm(keyData, Resources2.StringTable.GetString(39014));
				WriteKeyBytes(keyData, ExportRsaKey((RSA)key));
			}
			else if (key is DSA)
			{
				SetPrivateKeyAlgorithm(keyData, null);
				WriteKeyBytes(keyData, ExportDsaKey((DSA)key));
			}
			else
			{
				throw new CryptographicException(Resources2.StringTable.GetString(38896), key.ToString());
			}
			Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo();
			// The same algorithm string is used here and in the EncryptWithKey call below, so the
			// stored algorithm matches the one the data was encrypted with.
			SetEncryptedKeyAlgorithm(encryptedKeyInfo, Resources2.StringTable.GetString(38964));
			SetEncryptedKeyIterationCount(encryptedKeyInfo, iterationCount);
			// The salt passed here is whatever the new blob already holds. The iteration count is
			// the iterationCount field, the same value set on the line above, so decryption reads it back
			// from the blob.
			SetEncryptedKeyData(encryptedKeyInfo, EncryptWithKey(Resources2.StringTable.GetString(38964), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), iterationCount, (byte[])GetPrivateKeyInfoBytes(keyData)));
			Asn1Element bag = new Asn1Element((byte)48);
			AddChild(bag, EncodeOid(Resources2.StringTable.GetString(38080)));
			// Tag 160 is the context-specific [0] constructed wrapper around the encrypted key
			// bytes.
			Asn1Element content = new Asn1Element((byte)160);
			AddChild(content, new Asn1Element((byte[])GetEncryptedKeyInfoBytes(encryptedKeyInfo)));
			AddChild(bag, content);
			// When attributes is null, the record is written with no attribute set at all.
			if (attributes == null)
			{
				return bag;
			}
			Asn1Element attributeSet = new Asn1Element((byte)49);
			IDictionaryEnumerator enumerator = (IDictionaryEnumerator)GetDictionaryEnumerator(attributes);
			while (MoveNextEnumerator(enumerator))
			{
				string name = (string)GetEntryKey(enumerator);
				if (name == Resources2.StringTable.GetString(38578))
				{
					ArrayList names = (ArrayList)GetEntryValue(enumerator);
					// An empty list adds no attribute for that name.
					if (GetArrayListCount(names) <= 0)
					{
						continue;
					}
					Asn1Element attribute = new Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38578)));
					Asn1Element values = new Asn1Element((byte)49);
					IEnumerator valueEnumerator = (IEnumerator)GetArrayListEnumerator(names);
					try
					{
						while (MoveNextEnumerator(valueEnumerator))
						{
							byte[] bytes = (byte[])GetEnumeratorCurrent(valueEnumerator);
							// Each byte array becomes, as is, the content of a tag-30 value,
							// matching the check in ParseBag.
							Asn1Element value = new Asn1Element((byte)30);
							SetContent(value, bytes);
							AddChild(values, value);
						}
					}
					finally
					{
						// The enumerator is disposed only if it implements IDisposable, the same
						// pattern a foreach loop follows.
						IDisposable disposable = valueEnumerator as IDisposable;
						if (disposable != null)
						{
							DisposeObject(disposable);
						}
					}
					AddChild(attribute, values);
					AddChild(attributeSet, attribute);
				}
				else if (name == Resources2.StringTable.GetString(38624))
				{
					ArrayList identifiers = (ArrayList)GetEntryValue(enumerator);
					if (GetArrayListCount(identifiers) <= 0)
					{
						continue;
					}
					Asn1Element attribute = new Asn1Element((byte)48);
					AddChild(attribute, EncodeOid(Resources2.StringTable.GetString(38624)));
					Asn1Element values = new Asn1Element((byte)49);
					IEnumerator valueEnumerator = (IEnumerator)GetArrayListEnumerator(identifiers);
					try
					{
						while (MoveNextEnumerator(valueEnumerator))
						{
							byte[] bytes = (byte[])GetEnumeratorCurrent(valueEnumerator);
							// Tag 4 here matches the second attribute's check in ParseBag.
							Asn1Element value = new Asn1Element((byte)4);
							SetContent(value, bytes);
							AddChild(values, value);
						}
					}
					finally
					{
						IDisposable disposable = valueEnumerator as IDisposable;
						if (disposable != null)
						{
							DisposeObject(disposable);
						}
					}
					AddChild(attribute, values);
					AddChild(attributeSet, attribute);
				}
			}
			// Example: a dictionary whose only entry is the first name with an empty list yields
			// an empty set. That set is dropped, so the record has two children, the same as for a
			// null dictionary.
			if (GetCount(attributeSet) > 0)
			{
				AddChild(bag, attributeSet);
			}
			return bag;
		}
	}
}
