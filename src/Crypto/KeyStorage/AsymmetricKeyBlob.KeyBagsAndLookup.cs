/*
 * Adds, removes and finds keys and certificates held as typed entries in the shared entries list
 * of AsymmetricKeyBlob. AddKey and RemoveKey decode the private key in each entry of one type and
 * compare it with the given key through KeysMatch, then append or remove one entry and set
 * keysDirty. LoadKey and LoadCertificate walk the same list and return the first entry of the
 * wanted type whose stored attribute conditions all agree with the caller's dictionary, or null if
 * none does. Key bytes decoded along the way are zeroed with ClearArrayRange once a key object has
 * been built from them.
 */
namespace Crypto.KeyStorage {
internal partial class AsymmetricKeyBlob : System.ICloneable {
 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 public void AddKey(System.Security.Cryptography.AsymmetricAlgorithm key, System.Collections.IDictionary attributes) {
  // The scan stops at the first entry whose key equals the given one, so adding a key already
  // present leaves entries and keysDirty untouched.
  bool found = false;
  for (int index = 0; !found && index < GetArrayListCount(entries); index++) {
   KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
   if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31148))) {
    continue;
   }
   // Child 1 of the entry element holds the PKCS#8 PrivateKeyInfo bytes, and GetPrivateKeyBytes
   // then yields the inner key encoding.
   Asn1Encoding.Asn1Element element = (Asn1Encoding.Asn1Element)GetAt(GetEntryElement(entry), 1);
   Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo((byte[])GetContent(element));
   byte[] data = (byte[])GetPrivateKeyBytes(keyInfo);
   System.Security.Cryptography.AsymmetricAlgorithm stored = null;
   // The leading byte chooses the decoder: 2 goes to DecodeDsa and 48 to the byte-array LoadKey
   // overload. Any other value clears the buffer and throws, which ends the whole scan instead of
   // skipping the entry.
   byte tag = data[0];
   if (tag == 2) {
    stored = (System.Security.Cryptography.AsymmetricAlgorithm)DecodeDsa(data, default(System.Security.Cryptography.DSAParameters));
   } else if (tag == 48) {
    stored = LoadKey(data);
   } else {
    ClearArrayRange(data, 0, data.Length);
    throw new System.Security.Cryptography.CryptographicException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31204));
   }
   // The bytes are zeroed before the comparison because stored already holds the key built from
   // them.
   ClearArrayRange(data, 0, data.Length);
   if (KeysMatch(key, stored)) {
    found = true;
   }
  }
  if (found) {
   return;
  }
  // Reached only when no existing entry matched; the new entry's element comes from EncodeKeyBag
  // with the given attributes.
  AddToArrayList(entries, new KeyEntry(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31260), EncodeKeyBag(key, attributes)));
  keysDirty = true;
 }
 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 public void RemoveKey(System.Security.Cryptography.AsymmetricAlgorithm key) {
  // The value -1 means not found. The loop condition ends the scan at the first match, so at most
  // one entry is removed even if several hold the same key.
  int foundIndex = -1;
  for (int index = 0; foundIndex == -1 && index < GetArrayListCount(entries); index++) {
   KeyEntry entry = (KeyEntry)GetArrayListItem(entries, index);
   if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31316))) {
    continue;
   }
   Asn1Encoding.Asn1Element element = (Asn1Encoding.Asn1Element)GetAt(GetEntryElement(entry), 1);
   Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo((byte[])GetContent(element));
   byte[] data = (byte[])GetPrivateKeyBytes(keyInfo);
   System.Security.Cryptography.AsymmetricAlgorithm stored = null;
   byte tag = data[0];
   if (tag == 2) {
    stored = (System.Security.Cryptography.AsymmetricAlgorithm)DecodeDsa(data, default(System.Security.Cryptography.DSAParameters));
   } else if (tag == 48) {
    stored = LoadKey(data);
   } else {
    ClearArrayRange(data, 0, data.Length);
    throw new System.Security.Cryptography.CryptographicException(ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31372));
   }
   ClearArrayRange(data, 0, data.Length);
   if (KeysMatch(key, stored)) {
    foundIndex = index;
   }
  }
  if (foundIndex == -1) {
   return;
  }
  // Removal happens after the loop, so the list is not changed while it is being indexed.
  RemoveArrayListItemAt(entries, foundIndex);
  keysDirty = true;
 }
 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 public System.Security.Cryptography.AsymmetricAlgorithm LoadKey(System.Collections.IDictionary attributes) {
  // The enumerator is released in the finally block, as a foreach loop would release it.
  System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetArrayListEnumerator(entries);
  try {
   while (MoveNextEnumerator(enumerator)) {
    KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
    // Two entry types are accepted, and the later branch tells them apart as plain or encrypted
    // key info.
    if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31428))
     && !StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31484))) {
     continue;
    }
    Asn1Encoding.Asn1Element value = (Asn1Encoding.Asn1Element)GetEntryElement(entry);
    // The element must have exactly three children, with the key at child 1 and the list of
    // attribute conditions at child 2. Entries of any other shape are skipped.
    if (GetCount(value) != 3) {
     continue;
    }
    Asn1Encoding.Asn1Element conditions = (Asn1Encoding.Asn1Element)GetAt(value, 2);
    // Each condition pairs an attribute OID (child 0) with a set of values (child 1). A condition
    // counts only if attributes holds a list under that OID with the same count and every value
    // equal at the same index, so order matters. For example, if an entry has two conditions and
    // attributes lists only the first OID, the count ends at 1 of 2 and the entry is skipped. An
    // entry with no conditions matches any dictionary, and dictionary keys the entry does not
    // mention are ignored.
    int matchedConditions = 0;
    for (int conditionIndex = 0; conditionIndex < GetCount(conditions); conditionIndex++) {
     Asn1Encoding.Asn1Element condition = (Asn1Encoding.Asn1Element)GetAt(conditions, conditionIndex);
     Asn1Encoding.Asn1Element nameElement = (Asn1Encoding.Asn1Element)GetAt(condition, 0);
     string attributeName = (string)DecodeOid(nameElement);
     System.Collections.ArrayList expected = (System.Collections.ArrayList)GetDictionaryItem(attributes, attributeName);
     if (expected == null) {
      continue;
     }
     Asn1Encoding.Asn1Element values = (Asn1Encoding.Asn1Element)GetAt(condition, 1);
     if (GetArrayListCount(expected) != GetCount(values)) {
      continue;
     }
     int equalValues = 0;
     for (int valueIndex = 0; valueIndex < GetCount(values); valueIndex++) {
      Asn1Encoding.Asn1Element valueElement = (Asn1Encoding.Asn1Element)GetAt(values, valueIndex);
      byte[] expectedBytes = (byte[])GetArrayListItem(expected, valueIndex);
      if (ArraysEqual(expectedBytes, (byte[])GetContent(valueElement))) {
       equalValues++;
      }
     }
     if (equalValues == GetCount(values)) {
      matchedConditions++;
     }
    }
    // Every condition must match, so one missing or differing attribute rejects the entry.
    if (matchedConditions != GetCount(conditions)) {
     continue;
    }
    Asn1Encoding.Asn1Element keyElement = (Asn1Encoding.Asn1Element)GetAt(value, 1);
    System.Security.Cryptography.AsymmetricAlgorithm result = null;
    // Unlike AddKey, an unknown leading byte here throws nothing: result stays null, and that null
    // is returned without trying later entries.
    if (StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31540))) {
     Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo((byte[])GetContent(keyElement));
     byte[] data = (byte[])GetPrivateKeyBytes(keyInfo);
     byte tag = data[0];
     if (tag == 2) {
      result = (System.Security.Cryptography.AsymmetricAlgorithm)DecodeDsa(data, default(System.Security.Cryptography.DSAParameters));
     } else if (tag == 48) {
      result = LoadKey(data);
     }
     ClearArrayRange(data, 0, data.Length);
    } else if (StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31596))) {
     Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo encryptedKeyInfo = new Mono.Security.Cryptography.PKCS8.EncryptedPrivateKeyInfo((byte[])GetContent(keyElement));
     // The algorithm, salt, iteration count and encrypted data all come from the
     // EncryptedPrivateKeyInfo, and DecryptWithKey turns them into plain PrivateKeyInfo bytes.
     byte[] decrypted = DecryptWithKey((string)GetEncryptedKeyAlgorithm(encryptedKeyInfo), (byte[])GetEncryptedKeySalt(encryptedKeyInfo), GetEncryptedKeyIterationCount(encryptedKeyInfo), (byte[])GetEncryptedKeyData(encryptedKeyInfo));
     Mono.Security.Cryptography.PKCS8.PrivateKeyInfo keyInfo = new Mono.Security.Cryptography.PKCS8.PrivateKeyInfo(decrypted);
     byte[] data = (byte[])GetPrivateKeyBytes(keyInfo);
     byte tag = data[0];
     if (tag == 2) {
      result = (System.Security.Cryptography.AsymmetricAlgorithm)DecodeDsa(data, default(System.Security.Cryptography.DSAParameters));
     } else if (tag == 48) {
      result = LoadKey(data);
     }
     ClearArrayRange(data, 0, data.Length);
     // Both the decoded key bytes and the decrypted buffer hold key material, so both are cleared.
     ClearArrayRange(decrypted, 0, decrypted.Length);
    }
    // The first entry that passes the attribute check ends the search.
    return result;
   }
  } finally {
   System.IDisposable disposable = enumerator as System.IDisposable;
   if (disposable != null) {
    DisposeObject(disposable);
   }
  }
  // Reached when no entry matched, which includes an empty entries list.
  return null;
 }
 [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
 public Mono.Security.X509.X509Certificate LoadCertificate(System.Collections.IDictionary attributes) {
  // Uses the same three-child layout and the same all-conditions matching rule as LoadKey, but
  // over a single entry type.
  System.Collections.IEnumerator enumerator = (System.Collections.IEnumerator)GetArrayListEnumerator(entries);
  try {
   while (MoveNextEnumerator(enumerator)) {
    KeyEntry entry = (KeyEntry)GetEnumeratorCurrent(enumerator);
    if (!StringsAreEqual(GetEntryType(entry), ProcessMemoryTools.ProcessMemoryAccessor.DecryptString(31652))) {
     continue;
    }
    Asn1Encoding.Asn1Element value = (Asn1Encoding.Asn1Element)GetEntryElement(entry);
    if (GetCount(value) != 3) {
     continue;
    }
    Asn1Encoding.Asn1Element conditions = (Asn1Encoding.Asn1Element)GetAt(value, 2);
    int matchedConditions = 0;
    for (int conditionIndex = 0; conditionIndex < GetCount(conditions); conditionIndex++) {
     Asn1Encoding.Asn1Element condition = (Asn1Encoding.Asn1Element)GetAt(conditions, conditionIndex);
     Asn1Encoding.Asn1Element nameElement = (Asn1Encoding.Asn1Element)GetAt(condition, 0);
     string attributeName = (string)DecodeOid(nameElement);
     System.Collections.ArrayList expected = (System.Collections.ArrayList)GetDictionaryItem(attributes, attributeName);
     if (expected == null) {
      continue;
     }
     Asn1Encoding.Asn1Element values = (Asn1Encoding.Asn1Element)GetAt(condition, 1);
     if (GetArrayListCount(expected) != GetCount(values)) {
      continue;
     }
     int equalValues = 0;
     for (int valueIndex = 0; valueIndex < GetCount(values); valueIndex++) {
      Asn1Encoding.Asn1Element valueElement = (Asn1Encoding.Asn1Element)GetAt(values, valueIndex);
      byte[] expectedBytes = (byte[])GetArrayListItem(expected, valueIndex);
      if (ArraysEqual(expectedBytes, (byte[])GetContent(valueElement))) {
       equalValues++;
      }
     }
     if (equalValues == GetCount(values)) {
      matchedConditions++;
     }
    }
    if (matchedConditions != GetCount(conditions)) {
     continue;
    }
    Asn1Encoding.Asn1Element keyElement = (Asn1Encoding.Asn1Element)GetAt(value, 1);
    // Child 1 holds a PKCS#7 ContentInfo. The certificate is the content of the first child of
    // that ContentInfo's content, passed as raw bytes to X509Certificate.
    Mono.Security.PKCS7.ContentInfo container = new Mono.Security.PKCS7.ContentInfo((byte[])GetContent(keyElement));
    return new Mono.Security.X509.X509Certificate((byte[])GetContent(GetAt(GetContentInfoContent(container), 0)));
   }
  } finally {
   System.IDisposable disposable = enumerator as System.IDisposable;
   if (disposable != null) {
    DisposeObject(disposable);
   }
  }
  // Null when no entry of that type satisfies all of its conditions.
  return null;
 }
}
}
