using System.IO;
using System.Collections.Generic;
using System.Reflection;
using LumenWorks.Framework.IO.Csv;
using UnityEngine;

/// <summary>
/// Reads the CSV files under persistentDataPath into rows. Each column fills the row field of the
/// same name; blank cells come back as "", and columns with no such field are skipped.
/// </summary>
public class CsvReaderX {

	public static List<ICsv> GetCsvCardsArray() {
		return GetCsvArray<CsvCard>("/csv/cards.csv");
	}

	public static List<ICsv> GetCsvAbilitiesArray() {
		return GetCsvArray<CsvAbility>("/csv/abilities.csv");
	}

	public static List<ICsv> GetCsvDialogArray() {
		return GetCsvArray<CsvDialog>("/csv/dialog.csv");
	}

	public static List<ICsv> GetCsvDecksArray() {
		return GetCsvArray<CsvDeck>("/csv/decks.csv");
	}

	public static List<ICsv> GetCsvTacticsArray() {
		return GetCsvArray<CsvTactic>("/csv/tactics.csv");
	}

	public static List<ICsv> GetCsvCommandersArray() {
		return GetCsvArray<CsvCommander>("/csv/commanders.csv");
	}

	public static List<ICsv> GetCsvLevelsArray() {
		return GetCsvArray<CsvLevel>("/csv/levels.csv");
	}

	public static List<ICsv> GetCsvScoringArray() {
		return GetCsvArray<CsvScoring>("/csv/scoring.csv");
	}

	public static List<ICsv> GetCsvNumberArray() {
		return GetCsvArray<CsvNumber>("/csv/numbers.csv");
	}

	/// <summary>
	/// The lines of the current match, as LogMgr writes them.
	/// </summary>
	public static List<ICsv> GetCsvCurrentGameLogArray() {
		return GetCsvArray<CsvLog>("/log/match.log.csv");
	}

	/// <summary>
	/// Rows come back in file order.
	/// </summary>
	private static List<ICsv> GetCsvArray<T>(string file) where T : ICsv, new() {
		string path = Application.persistentDataPath + file;
		List<ICsv> rows = new List<ICsv>();

		// The log files stay open for writing while they are read.
		using (StreamReader streamReader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) {
			using (CsvReader csv = new CsvReader(streamReader, true)) {
				string[] headers = csv.GetFieldHeaders();
				FieldInfo[] fields = new FieldInfo[headers.Length];
				for (int i = 0; i < headers.Length; i++) {
					fields[i] = typeof(T).GetField(headers[i].Trim(), BindingFlags.Public | BindingFlags.Instance);
				}

				while (csv.ReadNextRecord()) {
					T row = new T();
					for (int i = 0; i < headers.Length; i++) {
						if (fields[i] != null) {
							fields[i].SetValue(row, csv[i]);
						}
					}
					rows.Add(row);
				}
			}
		}
		return rows;
	}
}
