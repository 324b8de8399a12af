/*
 * Opens a text file for reading, first creating an empty one if it is missing so OpenText can
 * succeed, and returns lines or the remaining text, or null once the end is reached.
 */
using System.IO;
using UnityEngine;

namespace BrataRen.Framework.Services.Database {
	public class LocalFileReader {
		protected readonly string			m_fileName;
		protected readonly StreamReader		m_reader;

		public LocalFileReader(string i_fileName) {
			m_fileName = i_fileName;

			if (!File.Exists (m_fileName)) 
			{
				File.CreateText (m_fileName).Close ();
			}

			m_reader = File.OpenText (m_fileName);
		}

		~LocalFileReader() {
			Close ();
		}

		virtual public string ReadLine() {
			return m_reader != null && !m_reader.EndOfStream ? m_reader.ReadLine() : null;
		}

		virtual public string ReadToEnd() {
			return m_reader != null && !m_reader.EndOfStream ? m_reader.ReadToEnd () : null;
		}

		public void Close() {
			if (m_reader != null) {
				m_reader.Close ();
			}
		}
	}
}
