using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class LogTests {
	private static string[] ReadLines(string path) {
		List<string> lines = new List<string>();
		using (StreamReader reader = new StreamReader(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))) {
			string line;
			while ((line = reader.ReadLine()) != null) {
				lines.Add(line);
			}
		}
		return lines.ToArray();
	}

	[Fact]
	public void LinesReachTheRotatingFileAndTheMatchFile() {
		The the = TestGame.Start();
		string logDir = Application.persistentDataPath + "/log";
		Assert.Equal(PersistenceMgr.firstLogFile, the.persistenceMgr.currentLogFile);
		string firstPath = logDir + PersistenceMgr.firstLogFile;
		Assert.Equal(firstPath, the.logMgr.logPath);

		the.logMgr.StartMatch();
		// Three more rows fill the file, counting the header and what the start wrote.
		int rowsBefore = ReadLines(the.logMgr.logPath).Length;
		the.logMgr.maxLogFileRows = rowsBefore + 3;

		the.logMgr.Game("first move");
		the.logMgr.Info("a note");
		the.logMgr.Game("second move");
		// The file is full, so the next line goes to the second file, started afresh.
		Assert.NotEqual(PersistenceMgr.firstLogFile, the.persistenceMgr.currentLogFile);
		string secondPath = logDir + the.persistenceMgr.currentLogFile;
		Assert.Equal(secondPath, the.logMgr.logPath);
		the.logMgr.Warn("after rotation");

		string[] first = ReadLines(firstPath);
		Assert.Equal(rowsBefore + 3, first.Length);
		Assert.Equal("timestamp,level,message", first[0]);
		Assert.EndsWith(",Game,first move", first[rowsBefore]);
		Assert.EndsWith(",Info,a note", first[rowsBefore + 1]);
		Assert.EndsWith(",Game,second move", first[rowsBefore + 2]);

		string[] second = ReadLines(secondPath);
		Assert.Equal(2, second.Length);
		Assert.Equal("timestamp,level,message", second[0]);
		Assert.EndsWith(",Warn,after rotation", second[1]);

		// Only game lines reach the match file; the rotation read them back.
		string[] match = ReadLines(logDir + "/match.log.csv");
		Assert.Equal(3, match.Length);
		Assert.EndsWith(",Game,first move", match[1]);
		Assert.EndsWith(",Game,second move", match[2]);
		Assert.Equal(2, the.logMgr.currentGameLogs.Count);
		Assert.Equal("second move", ((CsvLog)the.logMgr.currentGameLogs[1]).message);

		// The next launch keeps writing where the last one left off.
		the = TestGame.Restart();
		Assert.Equal(secondPath, the.logMgr.logPath);
	}
}
