/*
 * Writes timestamped CSV lines to a general log file that rotates between two names, and copies
 * Game-level lines into a separate per-match log, both under the persistent data path's log
 * folder. Start loads prefs, ensures the folder, and calls Reload, which picks the current log
 * file, writes a header to any missing file, reloads the match entries and counts existing lines;
 * OpenStreams then opens both writers for appending. Every write flushes and bumps the line count,
 * and reaching maxLogFileRows triggers Rotate. StartMatch truncates the match log, and the level
 * methods need the streams open first.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

using LumenWorks.Framework.IO.Csv;

public class LogMgr : MonoBehaviour {

    public enum Level {
        Debugg = 0,
        Game,
        Info,
        Warn,
        Error
    }

    /// <summary>
    /// Threshold compared with _currentLineCount, which includes the header line; with 1000, a file
    /// holding a header plus 998 entries rotates on the next write.
    /// </summary>
    public int maxLogFileRows;

    public string logPath { get; set; }
    public string currentGameLogPath { get; set; }

    private StreamWriter _writer;
    private StreamWriter _currentGameWriter;
    /// <summary>
    /// Lines in the general log file only; set by Reload from the file and incremented per write.
    /// </summary>
    private int _currentLineCount;
    private List<ICsv> _currentGameLogs;
    public List<ICsv> currentGameLogs { get { return _currentGameLogs; } }

    public void Awake() {
        // Only the match path is set here; logPath is assigned in Reload.
        currentGameLogPath = Application.persistentDataPath + "/log/match.log.csv";
    }

    public void Start() {
        The.One.persistenceMgr.LoadPrefs();
        if (!File.Exists(Application.persistentDataPath + "/log/")) {
            Directory.CreateDirectory(Application.persistentDataPath + "/log/");
        }
        // Reload must come first: it assigns logPath and writes headers to missing files before
        // OpenStreams appends to them.
        Reload();
        OpenStreams();
    }

    public void OnDestroy() { CloseStreams(); }

    public void OpenStreams() {
        // The second argument true appends, keeping lines written earlier.
        _writer = new StreamWriter(logPath, true);
        _currentGameWriter = new StreamWriter(currentGameLogPath, true);
    }

    /// <summary>
    /// The null checks let OnDestroy and StartMatch run even if OpenStreams never did.
    /// </summary>
    public void CloseStreams() {
        if (_writer != null) {
            _writer.Close();
        }
        if (_currentGameWriter != null) {
            _currentGameWriter.Close();
        }
    }

    public void Debugg(string message) { WriteLine(LogMgr.Level.Debugg, message); }
    public void Game(string message)  { WriteLine(LogMgr.Level.Game, message); }
    public void Info(string message)  { WriteLine(LogMgr.Level.Info, message); }
    public void Warn(string message)  { WriteLine(LogMgr.Level.Warn, message); }
    public void Error(string message) { WriteLine(LogMgr.Level.Error, message); }

    private void WriteLine(LogMgr.Level level, string message) {
        // Columns follow the header written to new files: a timestamp with four fractional-second
        // digits, the level name, then the message unquoted.
        _writer.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "," + level.ToString() + "," + message);
        _writer.Flush();
        // Only Game-level lines reach the per-match log.
        if (level == LogMgr.Level.Game) {
            _currentGameWriter.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.ffff") + "," + level.ToString() + "," + message);
            _currentGameWriter.Flush();
        }
        _currentLineCount++;
        if (_currentLineCount >= maxLogFileRows) {
            Rotate();
        }
    }

    private void Rotate() {
        CloseStreams();

        // Alternates between two files: the one not recorded as current in persistenceMgr is
        // chosen and saved under the "current_log_file" pref.
        string nextLogFile = "/calculords1.log.csv";
        if (The.One.persistenceMgr.currentLogFile == nextLogFile) {
            nextLogFile = "/calculords2.log.csv";
        }

        PlayerPrefs.SetString("current_log_file", nextLogFile);
        PlayerPrefs.Save();

        logPath = Application.persistentDataPath + "/log" + nextLogFile;
        // Opened with false, so the chosen file is truncated and left with only the header before
        // reuse.
        using (StreamWriter w = new StreamWriter(logPath, false)) {
            w.WriteLine("timestamp,level,message");
        }

        Reload();
        OpenStreams();
    }

    public void Reload() {
        The.One.persistenceMgr.LoadPrefs();
        logPath = Application.persistentDataPath + "/log" + The.One.persistenceMgr.currentLogFile;
        if (!File.Exists(logPath)) {
            using (StreamWriter w = new StreamWriter(logPath, false)) {
                w.WriteLine("timestamp,level,message");
            }
        }
        
        if (!File.Exists(currentGameLogPath)) {
            using (StreamWriter w = new StreamWriter(currentGameLogPath, false)) {
                w.WriteLine("timestamp,level,message");
            }
        }

        // Rebuilds the in-memory match entries through CsvReaderX after the match file is known to
        // exist.
        _currentGameLogs = CsvReaderX.GetCsvCurrentGameLogArray();

        _currentLineCount = CountLines(logPath);
    }

    /// <summary>
    /// Counts every line, header included; an empty file gives 0.
    /// </summary>
    private int CountLines(string filePath) {
        using (StreamReader r = new StreamReader(filePath)) {
            int i = 0;
            while (r.ReadLine() != null) { i++; }
            return i;
        }
    }

    /// <summary>
    /// Streams are closed before the match file is rewritten with just a header, then reopened for
    /// appending; the in-memory list is emptied to match.
    /// </summary>
    public void StartMatch() {
        _currentGameLogs = new List<ICsv>();
        CloseStreams();
        using (StreamWriter w = new StreamWriter(currentGameLogPath, false)) {
            w.WriteLine("timestamp,level,message");
        }
        OpenStreams();
    }

}
