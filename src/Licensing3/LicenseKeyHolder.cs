/*
 * Holds a license key made of 32 key bytes, an RSA key and that RSA key's XML text, and converts
 * it between three forms: a raw 32-byte file, a 32- or 96-character key string, and a text line of
 * base64 key bytes, a separator and the RSA XML. Both constructors first pass LicenseManager
 * validation and run the bootstrap. The parameterless constructor makes a fresh random key and
 * 1024-bit RSA pair, and ApplyKeyString does the same on empty or unparsable input.
 * ImportRsaFromString rebuilds an RSA key by cutting each parameter out of the XML between
 * markers. SignData and VerifyData sign and check data with PKCS#1 signatures over a hash, and the
 * small static helpers each cast their object arguments and make one framework call.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Security.Cryptography;
using ProcessMemoryTools;

namespace Licensing3
{
	[global::System.ComponentModel.LicenseProviderAttribute(typeof(global::AsnLicensing.KeyLicenseProvider))]
	internal sealed partial class LicenseKeyHolder
	{

		/// <summary>
		/// Backing field for GetRsa/SetRsa. It may be null; GetRsa then creates a default key on
		/// demand. It is not kept in step with rsaXml by SetRsa.
		/// </summary>
		private global::System.Security.Cryptography.RSA rsa;

		/// <summary>
		/// The key material. Constructors and parse paths give it 32 bytes, but SetKeyBytes and the
		/// base64 branches accept any length.
		/// </summary>
		private byte[] keyBytes;

		/// <summary>
		/// RSA key XML as exported by ToXmlString with private parameters, or as read from a key
		/// string or file. It stays empty when the export throws or when the RSA constructor is
		/// used.
		/// </summary>
		private string rsaXml;

		/// <summary>
		/// True after a 96-character decimal key string is applied or after a 32-byte raw file is
		/// loaded. Generated keys, base64 key text and RSA-only construction leave it false.
		/// </summary>
		private bool isDecimalEncoded;

		/// <summary>
		/// Runs the startup initializer once, before the first instance is made or any static
		/// member is used.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		static LicenseKeyHolder()
		{
			global::Startup.Initializer.Run();
		}

		/// <summary>
		/// Validate throws a LicenseException when the provider named in the class attribute grants
		/// no license, so no field is set in that case. CheckLicenseContext calls the bootstrap
		/// again right after the direct call, so it runs twice for each construction.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LicenseKeyHolder()
		{
			global::System.ComponentModel.LicenseManager.Validate(typeof(global::Licensing3.LicenseKeyHolder));
			global::LicenseSupport.Bootstrapper.Initialize();
			CheckLicenseContext();
			keyBytes = new byte[0];
			rsaXml = "";
			isDecimalEncoded = false;
			// Generates a new identity: 32 cryptographically random key bytes and a new 1024-bit
			// RSA pair.
			global::System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new global::System.Security.Cryptography.RNGCryptoServiceProvider();
			keyBytes = new byte[32];
			GetRandomBytes(rNGCryptoServiceProvider, keyBytes);
			SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
			// The export includes private parameters. Any failure is swallowed and leaves rsaXml
			// empty, so ExportKey then carries the key bytes with no RSA text.
			try
			{
				rsaXml = (string)ExportXml(GetRsa(), true);
			}
			catch
			{
			}
			isDecimalEncoded = false;
		}

		/// <summary>
		/// Uses a caller-supplied RSA key. keyBytes and rsaXml stay empty here, so ExportKey
		/// returns only the separator string until other state is set.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public LicenseKeyHolder(global::System.Security.Cryptography.RSA rsaKey)
		{
			global::System.ComponentModel.LicenseManager.Validate(typeof(global::Licensing3.LicenseKeyHolder));
			global::LicenseSupport.Bootstrapper.Initialize();
			CheckLicenseContext();
			keyBytes = new byte[0];
			rsaXml = "";
			isDecimalEncoded = false;
			// The null check follows the license validation and bootstrap calls, so those still
			// run for a null argument. The exception message comes from DecryptString.
			if (rsaKey == null)
			{
				throw new global::System.ArgumentNullException(ProcessMemoryAccessor.DecryptString(1702));
			}
			SetRsa(rsaKey);
			isDecimalEncoded = false;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void LoadFromFile(string path)
		{
			// A file of exactly 32 bytes is taken as raw key bytes. Any other length is reread as
			// text. A text file saved from a 32-byte key is never 32 bytes long, because the
			// base64 part alone is 44 characters.
			global::System.IO.Stream stream = new global::System.IO.FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
			global::System.IO.BinaryReader binaryReader = new global::System.IO.BinaryReader(stream);
			bool loaded = false;
			if (GetStreamLength(GetBaseStream(binaryReader)) == 32L)
			{
				SetKeyBytes(new byte[GetStreamLength(GetBaseStream(binaryReader))]);
				SetKeyBytes((byte[])ReadBytes(binaryReader, (int)GetStreamLength(GetBaseStream(binaryReader))));
				loaded = true;
				// The raw-file path sets the decimal flag to true, the same as the 96-character
				// string form in ApplyKeyString.
				isDecimalEncoded = true;
			}
			// The binary reader and the stream are closed before the text reader reopens the same
			// path.
			CloseReader(binaryReader);
			CloseStream(stream);
			if (loaded)
			{
				return;
			}
			// From here on a throw leaves the object partly updated: keyBytes and rsaXml may
			// already be replaced while rsa still holds the old key.
			isDecimalEncoded = false;
			global::System.IO.StreamReader streamReader = new global::System.IO.StreamReader(path);
			try
			{
				// ReadLine returns null on an empty file. Split then throws, and so does indexing
				// parts[1] when the line has no '|'. Both errors reach the caller because there is
				// no catch.
				string line = (string)ReadLine(streamReader);
				// Only the first two '|'-separated parts are used. Any further parts are ignored.
				// A bad base64 first part throws FormatException.
				string[] parts = (string[])SplitString(line, new char[] { '|' });
				keyBytes = (byte[])DecodeBase64(parts[0]);
				rsaXml = parts[1];
				// This throwaway key is replaced at once by the key imported from the XML.
				SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
				SetRsa((global::System.Security.Cryptography.RSA)ImportRsaFromXml(rsaXml));
			}
			finally
			{
				if (streamReader != null)
				{
					DisposeObject(streamReader);
				}
			}
		}

		/// <summary>
		/// Builds the key by text slicing, not XML parsing. For each parameter the start is the
		/// index of an opening marker plus a marker's length, and the length is the last index of a
		/// closing marker minus the opening index minus that marker length. For example, an opening
		/// marker of length 9 at index 10 and a closing marker at 40 give Substring(19, 21).
		/// Exceptions from Substring, base64 decoding or ImportParameters reach the caller.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static global::System.Security.Cryptography.RSA ImportRsaFromString(string xml)
		{
			// The XML must hold all eight parameters, including the private ones such as D, for
			// each slice and decode to succeed.
			global::System.Security.Cryptography.RSA rSA = new global::System.Security.Cryptography.RSACryptoServiceProvider(1024);
			global::System.Security.Cryptography.RSAParameters parameters = default(global::System.Security.Cryptography.RSAParameters);
			parameters.Modulus = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1048)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1070)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1092)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1116)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1138))));
			parameters.Exponent = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1160)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1184)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1208)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1234)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1258))));
			parameters.P = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1282)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1292)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1302)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1314)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1324))));
			parameters.Q = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1334)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1344)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1354)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1366)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1376))));
			parameters.DP = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1386)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1398)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1410)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1424)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1436))));
			parameters.DQ = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1448)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1460)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1472)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1486)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1498))));
			parameters.InverseQ = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1510)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1534)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1558)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1584)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1608))));
			parameters.D = (byte[])DecodeBase64(SubstringOf(xml, IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1632)) + GetStringLength(ProcessMemoryAccessor.DecryptString(1642)), LastIndexOfString(xml, ProcessMemoryAccessor.DecryptString(1652)) - IndexOfString(xml, ProcessMemoryAccessor.DecryptString(1664)) - GetStringLength(ProcessMemoryAccessor.DecryptString(1674))));
			// Loads all eight sliced parameters into the new key before it is returned.
			ImportParameters(rSA, parameters);
			return rSA;
		}

		/// <summary>
		/// Checks whether ApplyKeyString would parse the key, without changing any instance. Parsed
		/// values are built and then dropped.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool TryParseKey(string key)
		{
			bool result;
			// Trimming happens before the try, so a null key throws instead of returning false.
			string trimmedKey = (string)TrimString(key);
			try
			{
				// Any 32-character string passes. Each char is cast to a byte, which cannot fail.
				if (GetStringLength(trimmedKey) == 32)
				{
					byte[] bytes = new byte[32];
					for (int i = 0; i < 32; i++)
					{
						bytes[i] = (byte)((char[])ToCharArray(trimmedKey))[i];
					}
					result = true;
				}
				else if (GetStringLength(trimmedKey) == 96)
				{
					byte[] bytes = new byte[32];
					for (int j = 0; j < 32; j++)
					{
						bytes[j] = ParseByte(SubstringOf(trimmedKey, j * 3, 3));
					}
					result = true;
				}
				else
				{
					// Other lengths must split on '|' into base64 key bytes and RSA XML that
					// ImportRsaFromString accepts. A missing '|' makes parts[1] throw.
					string[] parts = (string[])SplitString(trimmedKey, new char[] { '|' });
					DecodeBase64(parts[0]);
					string xml = parts[1];
					new global::System.Security.Cryptography.RSACryptoServiceProvider(1024);
					ImportRsaFromXml(xml);
					result = true;
				}
			}
			catch
			{
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Replaces the holder's key from a string in one of the forms TryParseKey accepts. Empty
		/// or unparsable input is replaced by a freshly generated key and RSA pair instead of
		/// raising an error.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void ApplyKeyString(string key)
		{
			// Trim runs outside the try, so a null key throws NullReferenceException rather than
			// falling back to a generated key.
			key = (string)TrimString(key);
			try
			{
				// An all-whitespace or empty key generates a new random identity, the same as the
				// parameterless constructor.
				if (AreEqual(key, string.Empty))
				{
					global::System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new global::System.Security.Cryptography.RNGCryptoServiceProvider();
					keyBytes = new byte[32];
					GetRandomBytes(rNGCryptoServiceProvider, keyBytes);
					SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
					try
					{
						rsaXml = (string)ExportXml(GetRsa(), true);
					}
					catch
					{
					}
					isDecimalEncoded = false;
				}
				else if (GetStringLength(key) == 0)
				{
					global::System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new global::System.Security.Cryptography.RNGCryptoServiceProvider();
					keyBytes = new byte[32];
					GetRandomBytes(rNGCryptoServiceProvider, keyBytes);
					SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
					try
					{
						rsaXml = (string)ExportXml(GetRsa(), true);
					}
					catch
					{
					}
					isDecimalEncoded = false;
				}
				else if (GetStringLength(key) == 32)
				{
					keyBytes = new byte[32];
					for (int i = 0; i < 32; i++)
					{
						keyBytes[i] = (byte)((char[])ToCharArray(key))[i];
					}
				}
				else if (GetStringLength(key) == 96)
				{
					keyBytes = new byte[32];
					for (int i = 0; i < 32; i++)
					{
						keyBytes[i] = ParseByte(SubstringOf(key, i * 3, 3));
					}
					isDecimalEncoded = true;
				}
				else
				{
					isDecimalEncoded = false;
					string[] parts = (string[])SplitString(key, new char[] { '|' });
					keyBytes = (byte[])DecodeBase64(parts[0]);
					rsaXml = parts[1];
					SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
					SetRsa((global::System.Security.Cryptography.RSA)ImportRsaFromXml(rsaXml));
				}
			}
			catch
			{
				global::System.Security.Cryptography.RNGCryptoServiceProvider rNGCryptoServiceProvider = new global::System.Security.Cryptography.RNGCryptoServiceProvider();
				keyBytes = new byte[32];
				GetRandomBytes(rNGCryptoServiceProvider, keyBytes);
				SetRsa(new global::System.Security.Cryptography.RSACryptoServiceProvider(1024));
				try
				{
					rsaXml = (string)ExportXml(GetRsa(), true);
				}
				catch
				{
				}
				isDecimalEncoded = false;
			}
		}

		/// <summary>
		/// Writes the same base64-key, separator and XML text that ExportKey returns, with no
		/// newline. LoadFromFile's text branch reads it back by splitting its first line on '|'. An
		/// existing file is overwritten.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal void SaveToFile(string path)
		{
			global::System.IO.StreamWriter streamWriter = new global::System.IO.StreamWriter(path);
			try
			{
				// Only keyBytes and rsaXml are written. An RSA key set through SetRsa without
				// updating rsaXml is not saved.
				WriteText(streamWriter, ConcatStrings(EncodeBase64(keyBytes), ProcessMemoryAccessor.DecryptString(1684), rsaXml));
			}
			finally
			{
				if (streamWriter != null)
				{
					DisposeObject(streamWriter);
				}
			}
		}

		/// <summary>
		/// Returns the full exported key text, including the RSA XML with private parameters when
		/// it was exported that way.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override string ToString()
		{
			return (string)ConcatStrings(EncodeBase64(keyBytes), ProcessMemoryAccessor.DecryptString(1690), rsaXml);
		}

		/// <summary>
		/// Produces the string form that ApplyKeyString's final branch parses back into key bytes
		/// and RSA XML.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string ExportKey()
		{
			return (string)ConcatStrings(EncodeBase64(keyBytes), ProcessMemoryAccessor.DecryptString(1696), rsaXml);
		}

		/// <summary>
		/// Returns the internal array itself, so changes the caller makes to it change the held
		/// key.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public byte[] GetKeyBytes()
		{
			return keyBytes;
		}

		/// <summary>
		/// Stores the reference as given, with no length check and without changing the decimal
		/// flag.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetKeyBytes(byte[] value)
		{
			keyBytes = value;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public bool GetIsDecimalEncoded()
		{
			return isDecimalEncoded;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetIsDecimalEncoded(bool value)
		{
			isDecimalEncoded = value;
		}

		/// <summary>
		/// Returns the stored XML text. It may be empty or may not match the current RSA key, for
		/// example after the RSA constructor or SetRsa.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public string GetRsaXml()
		{
			return rsaXml;
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetRsaXml(string value)
		{
			rsaXml = value;
		}

		/// <summary>
		/// Reads a whole file into an array sized from the stream length using a single Read call.
		/// The file stream is closed even when reading throws.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static byte[] ReadFileBytes(string path)
		{
			byte[] bytes = null;
			global::System.IO.FileStream fileStream = (global::System.IO.FileStream)OpenFile(path, global::System.IO.FileMode.Open, global::System.IO.FileAccess.Read, global::System.IO.FileShare.Read);
			try
			{
				bytes = new byte[GetStreamLength(fileStream)];
				ReadStream(fileStream, bytes, 0, bytes.Length);
			}
			finally
			{
				CloseStream(fileStream);
			}
			return bytes;
		}

		/// <summary>
		/// Creates a default key with RSA.Create the first time the field is null, and also after
		/// SetRsa(null). The created key's size comes from the platform default, not from the 1024
		/// bits used elsewhere.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public global::System.Security.Cryptography.RSA GetRsa()
		{
			if (rsa == null)
			{
				rsa = (global::System.Security.Cryptography.RSA)CreateRsa();
			}
			return rsa;
		}

		/// <summary>
		/// Replaces the key without updating rsaXml or the key bytes.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		[global::System.Runtime.CompilerServices.SpecialName]
		public void SetRsa(global::System.Security.Cryptography.RSA value)
		{
			rsa = value;
		}

		/// <summary>
		/// Hashes the data with the named algorithm and signs the hash with PKCS#1 v1.5 padding, so
		/// rsaKey must hold a private key.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] SignData(global::System.Security.Cryptography.RSA rsaKey, byte[] data)
		{
			global::System.Security.Cryptography.HashAlgorithm hashAlgorithm = (global::System.Security.Cryptography.HashAlgorithm)CreateHashAlgorithm(ProcessMemoryAccessor.DecryptString(1712));
			InitializeHash(hashAlgorithm);
			byte[] hash = (byte[])ComputeHash(hashAlgorithm, data);
			global::System.Security.Cryptography.RSAPKCS1SignatureFormatter rSAPKCS1SignatureFormatter = new global::System.Security.Cryptography.RSAPKCS1SignatureFormatter(rsaKey);
			// The formatter's hash name must describe the hash computed above, or CreateSignature
			// produces a signature over mismatched digest information.
			SetSignHashAlgorithm(rSAPKCS1SignatureFormatter, ProcessMemoryAccessor.DecryptString(1722));
			return (byte[])CreateSignature(rSAPKCS1SignatureFormatter, hash);
		}

		/// <summary>
		/// Recomputes the hash of data and checks it against signature with the public part of
		/// rsaKey. It returns true only when both the hash algorithm and the name set here match
		/// those used when signing.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifyData(global::System.Security.Cryptography.RSA rsaKey, byte[] data, byte[] signature)
		{
			global::System.Security.Cryptography.HashAlgorithm hashAlgorithm = (global::System.Security.Cryptography.HashAlgorithm)CreateHashAlgorithm(ProcessMemoryAccessor.DecryptString(1732));
			InitializeHash(hashAlgorithm);
			byte[] hash = (byte[])ComputeHash(hashAlgorithm, data);
			global::System.Security.Cryptography.RSAPKCS1SignatureDeformatter rSAPKCS1SignatureDeformatter = new global::System.Security.Cryptography.RSAPKCS1SignatureDeformatter(rsaKey);
			SetVerifyHashAlgorithm(rSAPKCS1SignatureDeformatter, ProcessMemoryAccessor.DecryptString(1742));
			return VerifySignature(rSAPKCS1SignatureDeformatter, hash, signature);
		}

		/// <summary>
		/// Only runs the bootstrap. Both constructors reach it after already calling the bootstrap
		/// directly.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CheckLicenseContext()
		{
			global::LicenseSupport.Bootstrapper.Initialize();
		}

		/// <summary>
		/// Fills the whole buffer with random bytes from the generator.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void GetRandomBytes(object generator, object buffer)
		{
			((global::System.Security.Cryptography.RandomNumberGenerator)generator).GetBytes((byte[])buffer);
		}

		/// <summary>
		/// The flag selects whether private parameters go into the XML. Some providers throw here
		/// when the private key cannot be exported, which the callers catch.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ExportXml(object algorithm, bool includePrivateParameters)
		{
			return ((global::System.Security.Cryptography.AsymmetricAlgorithm)algorithm).ToXmlString(includePrivateParameters);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object GetBaseStream(object reader)
		{
			return ((global::System.IO.BinaryReader)reader).BaseStream;
		}

		/// <summary>
		/// Length requires a seekable stream, which both FileStream callers supply.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static long GetStreamLength(object stream)
		{
			return ((global::System.IO.Stream)stream).Length;
		}

		/// <summary>
		/// Returns at most count bytes, fewer if the stream ends first.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadBytes(object reader, int count)
		{
			return ((global::System.IO.BinaryReader)reader).ReadBytes(count);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseReader(object reader)
		{
			((global::System.IO.BinaryReader)reader).Close();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void CloseStream(object stream)
		{
			((global::System.IO.Stream)stream).Close();
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ReadLine(object reader)
		{
			return ((global::System.IO.TextReader)reader).ReadLine();
		}

		/// <summary>
		/// Splits on every separator char with empty entries kept, so "a||b" gives three parts.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SplitString(object text, object separators)
		{
			return ((string)text).Split((char[])separators);
		}

		/// <summary>
		/// Throws FormatException for text that is not valid base64.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object DecodeBase64(object text)
		{
			return System.Convert.FromBase64String((string)text);
		}

		/// <summary>
		/// Wraps ImportRsaFromString so that callers can pass an object.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ImportRsaFromXml(object xml)
		{
			return global::Licensing3.LicenseKeyHolder.ImportRsaFromString((string)xml);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void DisposeObject(object disposable)
		{
			((global::System.IDisposable)disposable).Dispose();
		}

		/// <summary>
		/// Uses a culture-sensitive string search and returns -1 when the value is absent, which
		/// throws off the slice arithmetic in ImportRsaFromString.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int IndexOfString(object text, object value)
		{
			return ((string)text).IndexOf((string)value);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int GetStringLength(object text)
		{
			return ((string)text).Length;
		}

		/// <summary>
		/// Finds the last occurrence, so the slice ends at the final closing marker even if an
		/// earlier one appears.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int LastIndexOfString(object text, object value)
		{
			return ((string)text).LastIndexOf((string)value);
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException when the start or length falls outside the string,
		/// for example after a marker search returns -1.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object SubstringOf(object text, int startIndex, int length)
		{
			return ((string)text).Substring(startIndex, length);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void ImportParameters(object rsaKey, global::System.Security.Cryptography.RSAParameters parameters)
		{
			((global::System.Security.Cryptography.RSA)rsaKey).ImportParameters(parameters);
		}

		/// <summary>
		/// Removes leading and trailing white space, so " key " and "key" are handled alike.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object TrimString(object text)
		{
			return ((string)text).Trim();
		}

		/// <summary>
		/// Returns a new array on each call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ToCharArray(object text)
		{
			return ((string)text).ToCharArray();
		}

		/// <summary>
		/// Convert.ToByte parses a decimal integer from 0 to 255. "300" throws OverflowException
		/// and "ab" throws FormatException, and both are caught by the key parsers.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte ParseByte(object text)
		{
			return global::System.Convert.ToByte((string)text);
		}

		/// <summary>
		/// Uses string equality by value, ordinal and case-sensitive.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool AreEqual(object left, object right)
		{
			return (string)left == (string)right;
		}

		/// <summary>
		/// Thirty-two bytes encode to 44 base64 characters, with one '=' pad.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object EncodeBase64(object bytes)
		{
			return global::System.Convert.ToBase64String((byte[])bytes);
		}

		/// <summary>
		/// A null part is treated as empty by string.Concat.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ConcatStrings(object first, object second, object third)
		{
			return string.Concat((string)first, (string)second, (string)third);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteText(object writer, object text)
		{
			((global::System.IO.TextWriter)writer).Write((string)text);
		}

		/// <summary>
		/// The FileStream is returned open, and the caller must close it.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object OpenFile(object path, global::System.IO.FileMode mode, global::System.IO.FileAccess access, global::System.IO.FileShare share)
		{
			return global::System.IO.File.Open((string)path, mode, access, share);
		}

		/// <summary>
		/// Returns the number of bytes actually read, which may be less than count.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static int ReadStream(object stream, object buffer, int offset, int count)
		{
			return ((global::System.IO.Stream)stream).Read((byte[])buffer, offset, count);
		}

		/// <summary>
		/// Produces the platform's default RSA implementation.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateRsa()
		{
			return global::System.Security.Cryptography.RSA.Create();
		}

		/// <summary>
		/// Returns null for a name the framework does not recognise, and the following Initialize
		/// call then throws.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateHashAlgorithm(object name)
		{
			return global::System.Security.Cryptography.HashAlgorithm.Create((string)name);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void InitializeHash(object hashAlgorithm)
		{
			((global::System.Security.Cryptography.HashAlgorithm)hashAlgorithm).Initialize();
		}

		/// <summary>
		/// Hashes the whole array in one call.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object ComputeHash(object hashAlgorithm, object data)
		{
			return ((global::System.Security.Cryptography.HashAlgorithm)hashAlgorithm).ComputeHash((byte[])data);
		}

		/// <summary>
		/// Sets the hash algorithm whose identifier is embedded in the PKCS#1 signature.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetSignHashAlgorithm(object formatter, object name)
		{
			((global::System.Security.Cryptography.AsymmetricSignatureFormatter)formatter).SetHashAlgorithm((string)name);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static object CreateSignature(object formatter, object hash)
		{
			return ((global::System.Security.Cryptography.AsymmetricSignatureFormatter)formatter).CreateSignature((byte[])hash);
		}

		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void SetVerifyHashAlgorithm(object deformatter, object name)
		{
			((global::System.Security.Cryptography.AsymmetricSignatureDeformatter)deformatter).SetHashAlgorithm((string)name);
		}

		/// <summary>
		/// Returns false on a mismatch rather than throwing.
		/// </summary>
		[global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool VerifySignature(object deformatter, object hash, object signature)
		{
			return ((global::System.Security.Cryptography.AsymmetricSignatureDeformatter)deformatter).VerifySignature((byte[])hash, (byte[])signature);
		}
	}
}
