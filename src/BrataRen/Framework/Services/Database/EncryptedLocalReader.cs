/*
 * Reads a file line by line, Base64-decoding and decrypting each line on its own, which matches
 * the one-ciphertext-per-line format EncryptedLocalWriter writes.
 */
using UnityEngine;

namespace BrataRen.Framework.Services.Database {
	public class EncryptedLocalReader : LocalFileReader {
		private readonly Crypter _crypter;

		public EncryptedLocalReader(string i_fileName, string i_key, byte[] i_iv) : base(i_fileName) {
			_crypter = new Crypter(i_key, i_iv);
		}
		
		override public string ReadLine() {
			return m_reader.EndOfStream ? null : _crypter.decrypt (m_reader.ReadLine ());
		}
	}
}
