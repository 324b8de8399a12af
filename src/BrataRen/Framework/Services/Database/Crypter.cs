/*
 * Encrypts and decrypts single strings with a Rijndael cipher in CBC mode using one fixed key and
 * IV, turning text into Base64 and back. The constructor sets the cipher up once, and encrypt and
 * decrypt each build a fresh transform from it, so calls don't depend on one another. A value
 * encrypted here decrypts only with the same hex key and IV.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace BrataRen.Framework.Services.Database {
	public class Crypter {
		private readonly RijndaelManaged _aes;

		public Crypter(string i_key, byte[] i_iv) {
			_aes = new RijndaelManaged();

			_aes.Mode = CipherMode.CBC;
			_aes.Padding = PaddingMode.ISO10126;

			// The key arrives as hex text and becomes bytes two digits at a time, e.g. "0aff"
			// gives {0x0A, 0xFF}, so 32 hex digits make a 16-byte key.
			_aes.Key = fromHexString (i_key);
			_aes.IV = i_iv;
		}
		
		public string encrypt(string i_value) {
			string result = string.Empty; // for null or empty string inputs nothing *to* encrypt...
			// Null, empty or whitespace-only input returns an empty string, so such values are not
			// kept through a round trip.
			if (i_value != null && i_value.Trim () != string.Empty) {
				// need to build enc object each time to make it stateless...
				ICryptoTransform encryptor = _aes.CreateEncryptor();
				byte[] encoded = Encoding.UTF8.GetBytes (i_value);
				byte[] encrypted = encryptor.TransformFinalBlock (encoded, 0, encoded.Length);
				result = Convert.ToBase64String (encrypted);
			}
			return result;
		}
		
		public string decrypt(string i_value) {
			string result = string.Empty; // for null or empty inputs nothing *to* decrypt...
			if (i_value != null && i_value.Trim() != string.Empty) {
				ICryptoTransform decryptor = _aes.CreateDecryptor();
				byte[] decoded = Convert.FromBase64CharArray (i_value.ToCharArray (), 0, i_value.Length);
				byte[] decrypted = decryptor.TransformFinalBlock (decoded, 0, decoded.Length);
				result = Encoding.UTF8.GetString (decrypted);
			}
			return result;
		}
		
		private byte[] fromHexString(string i_hexString) {
			if (i_hexString == null || i_hexString.Trim () == string.Empty)
				return new byte[0];

			var bytes = new byte[i_hexString.Length / 2];

			char[] hexArray = i_hexString.ToCharArray();
			
			for (var i = 0; i < hexArray.Length; i += 2) {
				bytes[i / 2] = (byte) Convert.ToInt32(Convert.ToString(hexArray[i]) + hexArray[i + 1], 16);
			}
			
			return bytes;
		}
	}
}
