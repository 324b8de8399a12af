/*
 * Creates or truncates a text file and writes lines to it, and AutoFlush passes each line on to
 * the file at once, so nothing waits for Close.
 */
using System.IO;
using UnityEngine;

namespace BrataRen.Framework.Services.Database {
	public class LocalFileWriter {
		private readonly string				m_fileName;
		protected readonly StreamWriter		m_writer;

		public LocalFileWriter(string i_fileName) {
			m_fileName = i_fileName;

			m_writer = File.CreateText( m_fileName );
			m_writer.AutoFlush = true;
		}

		~LocalFileWriter() {
			Close ();
		}

		virtual public void WriteLine(string i_line) {
			m_writer.WriteLine (i_line);
		}

		public void Close() {
			m_writer.Close();
		}
	}
}
