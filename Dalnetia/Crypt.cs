/*
 * String utilities for a COM client: hex SHA-256, HMAC-SHA256 and MD5 digests, AES with a key
 * derived from the key text's SHA-256, Base64 and URL conversion, a few HTML entities, and
 * Blowfish crypt through CryptSharp. Every method takes and returns strings, so input text becomes
 * UTF-8 bytes and results come back as hex, Base64 or text. AESEncode and AESDecode share the key
 * derivation and IV, and carry ciphertext as Windows-1252 text, so a string from one is meant to
 * go to the other unchanged. No state is kept between calls.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using CryptSharp;

namespace Dalnetia
{
	/// <summary>
	/// No class interface is generated, so COM clients reach these methods through ICrypt, and
	/// events are exposed through ICrypt_Events.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[ComSourceInterfaces(typeof(ICrypt_Events))]
	[Guid("0AE710EF-BADB-49F3-B228-F51B8CFDE371")]
	[ComVisible(true)]
	public class Crypt : ICrypt
	{
		public string SHA256(string text)
		{
			var sha256 = new SHA256Managed();
			byte[] hash = sha256.ComputeHash(Encoding.UTF8.GetBytes(text));
			string hashString = string.Empty;
			foreach (byte x in hash)
			{
				// Each byte gives two lowercase hex digits, so the 32-byte digest becomes 64
				// characters.
				hashString += string.Format("{0:x2}", x);
			}

			return hashString;
		}

		public string HMAC256(string text, string key)
		{
			var hmacsha256 = new HMACSHA256(Encoding.UTF8.GetBytes(key));
			byte[] hash = hmacsha256.ComputeHash(Encoding.UTF8.GetBytes(text));
			string hashString = string.Empty;
			foreach (byte x in hash)
			{		      
				// The key text is used whole as the HMAC key, and the result is 64 lowercase hex
				// characters like SHA256.
				hashString += string.Format("{0:x2}", x);
			}
			return hashString;
		}

		public string HTMLSpecialChars_Decode(string EncodedString)
		{
			// "&amp;" goes last, so that "&amp;quot;" becomes "&quot;".
			return EncodedString.Replace("&deg;", "°")
				.Replace("&quot;", "\"")
				.Replace("&#220;", "Ü")
				.Replace("&#196;", "Ä")
				.Replace("&amp;", "&");
		}

		public string AESDecode(string encryptedString, string key)
		{
			string iv = "0000000000000000";
			//The key needs to have a fixed Size. So, take a hash Value that always has same Length.
			string S256key = SHA256(key).Substring(0, 16);

			Rijndael rijndaelCipher = Rijndael.Create();

			rijndaelCipher.Key = Encoding.UTF8.GetBytes(S256key);
			rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);

			var decryptedData = new System.IO.MemoryStream();

			CryptoStream encryptedStream = new CryptoStream(decryptedData, rijndaelCipher.CreateDecryptor(), CryptoStreamMode.Write);

			// The ciphertext comes as Windows-1252 text, the host's ANSI code page, whatever this
			// machine's default code page is.
			encryptedStream.Write(System.Text.Encoding.GetEncoding(1252).GetBytes(encryptedString), 0, System.Text.Encoding.GetEncoding(1252).GetBytes(encryptedString).Length);

			// Closing flushes the final block and strips the padding, so reading decryptedData
			// before this would lose the last block.
			encryptedStream.Close();

			byte[] decryptedByteDat = decryptedData.ToArray();

			string decryptedText = System.Text.Encoding.UTF8.GetString(decryptedByteDat);

			return decryptedText;
		}

		public string AESEncode(string plaintext, string key)
		{
			string iv = "0000000000000000";

			byte[] plainData = Encoding.UTF8.GetBytes(plaintext);

			//The key needs to have a fixed Size. So, take a hash Value that always has same Length.
			string S256key = SHA256(key).Substring(0, 16);

			byte[] plainEncryptedData;

			System.Security.Cryptography.Rijndael rijndaelCipher = System.Security.Cryptography.Rijndael.Create();

			rijndaelCipher.Key = Encoding.UTF8.GetBytes(S256key);
			rijndaelCipher.IV = Encoding.UTF8.GetBytes(iv);

			var encryptedData = new System.IO.MemoryStream();

			var encryptedStream = new System.Security.Cryptography.CryptoStream(encryptedData, rijndaelCipher.CreateEncryptor(), System.Security.Cryptography.CryptoStreamMode.Write);

			encryptedStream.Write(plainData, 0, plainData.Length);

			// Close writes the padded last block, so 5 plaintext bytes become 16 ciphertext bytes
			// and 16 become 32.
			encryptedStream.Close();

			plainEncryptedData = encryptedData.ToArray();

			// Each ciphertext byte becomes one Windows-1252 character, as AESDecode reads it back.
			return System.Text.Encoding.GetEncoding(1252).GetString(plainEncryptedData);
		}

		public string EncodeBase64(string text)
		{
			byte[] textAsBytes = System.Text.Encoding.UTF8.GetBytes(text);
			return Convert.ToBase64String(textAsBytes);
		}

		public string DecodeBase64(string base64Data)
		{
			// Throws FormatException when the text is not valid Base64.
			byte[] decBase64Bytes = Convert.FromBase64String(base64Data);
			return System.Text.Encoding.UTF8.GetString(decBase64Bytes);
		}

		public string URLDecode(string Url)
		{
			// Without an encoding argument, %xx sequences are read as UTF-8, while the ANSI
			// variants use Encoding.Default instead.
			return HttpUtility.UrlDecode(Url);
		}

		public string UrlDecodeANSI(string Url)
		{
			return HttpUtility.UrlDecode(Url, Encoding.Default);
		}

		public string URLEncode(string Url)
		{
			return HttpUtility.UrlEncode(Url);
		}

		public string URLEncodeANSI(string Url)
		{
			return HttpUtility.UrlEncode(Url, Encoding.Default);
		}

		public string MD5(string input)
		{
			// Use input string to calculate MD5 hash
			var md5 = new System.Security.Cryptography.MD5CryptoServiceProvider();
			byte[] hashedData = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			for (int i = 0; i < hashedData.Length; i++)
			{
				// The 16 digest bytes give 32 hex characters.
				sb.Append(hashedData[i].ToString("x2"));
			}
			return sb.ToString();
		}

		public string Blowfish(string data, string salt)
		{
			// The salt string carries the bcrypt settings and salt, and the result starts with
			// them, so it can be passed back as salt to check a password.
			return CryptSharp.Crypter.Blowfish.Crypt(data, salt);
		}
	}
}
