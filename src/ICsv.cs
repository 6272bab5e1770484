/// <summary>
/// Marks a row read by CsvReaderX, so every table can be held in one list type.
/// </summary>
public interface ICsv {
}
