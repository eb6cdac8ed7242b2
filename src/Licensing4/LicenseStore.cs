/*
 * Loads license data from SecurityElement trees into two process-wide hashtables and answers
 * lookups against them. Initialize fills a table of key strings indexed by 16-character type text,
 * and LoadCachedValues fills a table of per-token AssemblyLicense entries. ResolveKey and
 * IsAssemblyLicensed read those tables by hex-encoding their input, so results depend on which
 * loader ran first. ToString prints the per-token table.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Security;
using System.Text;
using ProcessMemoryTools;

namespace Licensing4
{
    internal partial class LicenseStore
    {
        /// <summary>
        /// Maps uppercased 16-character type text to a key string; stays null until Initialize
        /// runs, and ResolveKey returns null until then.
        /// </summary>
        private static Hashtable _store;
        /// <summary>
        /// Maps uppercased token text to an AssemblyLicense; while it is null, IsAssemblyLicensed
        /// treats every assembly as licensed.
        /// </summary>
        private static Hashtable _litsCache;

        /// <summary>
        /// Merges matching child elements into _store; a child is skipped if it has the wrong tag,
        /// lacks either attribute, or has type text that is not exactly 16 characters.
        /// </summary>
        private static void Initialize(SecurityElement xml)
        {
            if (_store == null)
                _store = new Hashtable();

            lock (_store.SyncRoot)
            {
                foreach (SecurityElement key in xml.Children)
                {
                    if (key.Tag != ProcessMemoryAccessor.DecryptString(25808))
                        continue;

                    string licensedType = key.Attribute(ProcessMemoryAccessor.DecryptString(25818));
                    if (licensedType == null)
                        continue;
                    if (licensedType.Length != 16)
                        continue;
                    licensedType = licensedType.ToUpper(CultureInfo.InvariantCulture);

                    string licensedKey = key.Attribute(ProcessMemoryAccessor.DecryptString(25832));
                    if (licensedKey == null)
                        continue;

                    // For a duplicate type, the later element's key replaces the earlier one, so
                    // the last entry wins.
                    if (_store[licensedType] != null)
                        _store[licensedType] = licensedKey;
                    else
                        _store.Add(licensedType, licensedKey);
                }
            }
        }

        /// <summary>
        /// Groups matching child elements by uppercased token. A missing name or value falls back
        /// to a fixed default string.
        /// </summary>
        private static void LoadCachedValues(SecurityElement xml)
        {
            if (_litsCache == null)
                _litsCache = new Hashtable();

            lock (_litsCache.SyncRoot)
            {
                foreach (SecurityElement key in xml.Children)
                {
                    if (key.Tag != ProcessMemoryAccessor.DecryptString(25854))
                        continue;

                    var licensedType = key.Attribute(ProcessMemoryAccessor.DecryptString(25866));
                    if (licensedType == null)
                        continue;
                    licensedType = licensedType.ToUpper(CultureInfo.InvariantCulture);

                    var name = key.Attribute(ProcessMemoryAccessor.DecryptString(25880));
                    if (name == null)
                        name = ProcessMemoryAccessor.DecryptString(25900);

                    var value = key.Attribute(ProcessMemoryAccessor.DecryptString(25906));
                    if (value == null)
                        value = ProcessMemoryAccessor.DecryptString(25920);

                    // The first element for a token creates its entry and moves on, because that
                    // name and value are already stored.
                    var license = (AssemblyLicense)_litsCache[licensedType];
                    if (license == null)
                    {
                        license = new AssemblyLicense(name, value);
                        _litsCache.Add(licensedType, license);
                        continue;
                    }

                    // For a repeated name, one marker value overwrites the stored text with a
                    // fixed string. Any other value is appended after a separator, building one
                    // combined string per name.
                    var existing = (string)license.licenses[name];
                    if (existing == null)
                        license.licenses.Add(name, value);
                    else if (value == ProcessMemoryAccessor.DecryptString(25926))
                        license.licenses[name] = ProcessMemoryAccessor.DecryptString(25932);
                    else
                        license.licenses[name] = existing + ProcessMemoryAccessor.DecryptString(25938) + value;
                }
            }
        }

        /// <summary>
        /// Hex-encodes the bytes and returns the stored key decoded from hex, or null. An 8-byte
        /// input yields 16 hex characters, matching the length Initialize accepts; the table keys
        /// were uppercased, so only text in that case will match.
        /// </summary>
        public static byte[] ResolveKey(byte[] key)
        {
            if (_store == null)
                return null;
            if (key == null)
                return null;

            string keyText = Mono.Security.Cryptography.CryptoConvert.ToHex(key);
            string stored = (string)_store[keyText];
            if (stored == null)
                return null;
            return Mono.Security.Cryptography.CryptoConvert.FromHex(stored);
        }

        /// <summary>
        /// Returns true whenever no rule applies: a null name, no cache, an unknown token, or no
        /// entry for the name or the fallback name.
        /// </summary>
        public static bool IsAssemblyLicensed(AssemblyName name)
        {
            if (name == null)
                return true;
            if (_litsCache == null)
                return true;

            string token = Mono.Security.Cryptography.CryptoConvert.ToHex(name.GetPublicKeyToken());
            var lits = (AssemblyLicense)_litsCache[token];
            if (lits == null)
                return true;

            // An entry for the assembly's own name takes precedence; the fixed fallback name is
            // consulted only when that entry is missing.
            string users = lits.FindLicense(name.Name);
            if (users == null)
                users = lits.FindLicense(ProcessMemoryAccessor.DecryptString(25944));
            if (users == null)
                return true;
            // A value equal to this marker denies every user.
            if (users == ProcessMemoryAccessor.DecryptString(25950))
                return false;
            // This is a substring search, so a user named "bo" counts as listed in "bob,ann" and
            // gets false.
            return users.IndexOf(Environment.UserName) < 0;
        }

        /// <summary>
        /// Reads only the static cache, so every instance prints the same text; Hashtable
        /// enumeration order is not defined.
        /// </summary>
        public override string ToString()
        {
            var str = new StringBuilder();
            str.Append(ProcessMemoryAccessor.DecryptString(25956));
            str.Append(Environment.NewLine);

            if (_litsCache == null)
            {
                str.Append(ProcessMemoryAccessor.DecryptString(26028));
                return str.ToString();
            }

            foreach (DictionaryEntry key in _litsCache)
            {
                str.Append((string)key.Key);
                var value = (AssemblyLicense)key.Value;
                var p = true;
                // The first entry of each token gets one prefix and later entries another, so each
                // token's first line stays joined to the token.
                foreach (DictionaryEntry lic in value.licenses)
                {
                    if (p)
                    {
                        str.Append(ProcessMemoryAccessor.DecryptString(26040));
                        p = false;
                    }
                    else
                        str.Append(ProcessMemoryAccessor.DecryptString(26046));
                    str.Append((string)lic.Key);
                    str.Append(ProcessMemoryAccessor.DecryptString(26056));
                    var licValue = (string)lic.Value;
                    // Values equal to this marker are printed as a substitute string instead.
                    if (licValue == ProcessMemoryAccessor.DecryptString(26062))
                        licValue = ProcessMemoryAccessor.DecryptString(26068);
                    str.Append(licValue);
                    str.Append(Environment.NewLine);
                }
            }
            return str.ToString();
        }

        private partial class AssemblyLicense
        {
            /// <summary>
            /// Maps each name to its string value; AddLicense uses Hashtable.Add, which throws on a
            /// duplicate name, so callers merge repeats themselves.
            /// </summary>
            internal Hashtable licenses;

            public AssemblyLicense()
            {
                licenses = new Hashtable();
            }

            public AssemblyLicense(string name, string value) : this()
            {
                AddLicense(licenses, name, value);
            }

            public string FindLicense(string name)
            {
                return (string)GetLicense(licenses, name);
            }

            internal static void AddLicense(object table, object key, object value)
            {
                ((Hashtable)table).Add(key, value);
            }

            internal static object GetLicense(object table, object key)
            {
                return ((Hashtable)table)[key];
            }
        }
    }
}
