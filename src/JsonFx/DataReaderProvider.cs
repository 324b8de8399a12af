/*
 * Indexes IDataReader instances by content type, so a reader can be picked from a Content-Type
 * header.
 */
using System;
using System.Collections.Generic;

namespace JsonFx
{
	public class DataReaderProvider : IDataReaderProvider
	{
		/// <summary>
		/// Lookups ignore case. When two readers share a content type the later one wins, and
		/// readers with an empty ContentType are skipped.
		/// </summary>
		private readonly IDictionary<string, IDataReader> ReadersByMime = new Dictionary<string, IDataReader> (StringComparer.OrdinalIgnoreCase);

		public DataReaderProvider (IEnumerable<IDataReader> readers)
		{
			if (readers != null) {
				foreach (IDataReader reader in readers) {
					if (!String.IsNullOrEmpty (reader.ContentType))
						ReadersByMime [reader.ContentType] = reader;
				}
			}
		}

		public IDataReader Find (string contentTypeHeader)
		{
			// The header goes through DataWriterProvider.ParseMediaType, and an unmatched result
			// returns null.
			string mediaType = DataWriterProvider.ParseMediaType (contentTypeHeader);
			if (ReadersByMime.ContainsKey (mediaType))
				return ReadersByMime [mediaType];
			return null;
		}
	}
}
