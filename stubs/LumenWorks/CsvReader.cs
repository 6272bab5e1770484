// Stand-in for LumenWorks' CsvReader (LumenWorks.Framework.IO.Csv), handing the parsing to the NuGet package CsvHelper.
using System;
using System.Globalization;
using System.IO;
using CsvHelper;
using CsvHelper.Configuration;

namespace LumenWorks.Framework.IO.Csv {

	public class CsvReader : IDisposable {
		CsvParser parser;
		bool hasHeaders;
		string[] headers;
		string[] record;

		public CsvReader(TextReader reader, bool hasHeaders) {
			CsvConfiguration config = new CsvConfiguration(CultureInfo.InvariantCulture);
			config.Delimiter = ",";
			config.BadDataFound = null;
			parser = new CsvParser(reader, config);
			this.hasHeaders = hasHeaders;
		}

		/// The header names (the first row, read on first use); empty without headers.
		public string[] GetFieldHeaders() {
			ReadHeaders();
			return headers;
		}

		public bool ReadNextRecord() {
			ReadHeaders();
			if (!parser.Read()) {
				record = null;
				return false;
			}
			record = parser.Record;
			return true;
		}

		/// The field of the current record; a missing field reads as an empty string.
		public string this[int field] {
			get {
				if (record == null) {
					throw new InvalidOperationException("No current record.");
				}
				return field < record.Length ? record[field] : string.Empty;
			}
		}

		void ReadHeaders() {
			if (headers != null) {
				return;
			}
			headers = new string[0];
			if (hasHeaders && parser.Read()) {
				headers = parser.Record;
			}
		}

		public void Dispose() {
			parser.Dispose();
		}
	}
}
