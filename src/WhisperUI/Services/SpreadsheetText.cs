/*
 * Turns a workbook into text, picking the reader from the file extension. A case-insensitive
 * ".xls" goes through ExcelDataReader's sheet-by-sheet reader, and any other extension is opened
 * as an XLWorkbook.
 */
using System.Text;
using ClosedXML.Excel;
using ExcelDataReader;

namespace WhisperUI;

/// <summary>A workbook as text: each sheet's name, then its rows with the cells separated by tabs.
/// .xlsx through ClosedXML, .xls (the binary format) through ExcelDataReader.</summary>
public static class SpreadsheetText
{
    public static string Read(string path)
    {
        var text = new StringBuilder();
        if (Path.GetExtension(path).ToLowerInvariant() == ".xls")
        {
            // ExcelDataReader needs the legacy code-page encodings to decode .xls text, and .NET
            // Core does not register them by default.
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            using var stream = File.OpenRead(path);
            using var reader = ExcelReaderFactory.CreateReader(stream);
            do
            {
                text.AppendLine($"## {reader.Name}");
                while (reader.Read())
                    text.AppendLine(string.Join("\t", Enumerable.Range(0, reader.FieldCount).Select(i => reader.GetValue(i)?.ToString())));
            } while (reader.NextResult());
            return text.ToString();
        }
        using var workbook = new XLWorkbook(path);
        foreach (var sheet in workbook.Worksheets)
        {
            text.AppendLine($"## {sheet.Name}");
            // RowsUsed skips empty rows, and each row is read from column 1 to its last used cell,
            // so leading blank cells stay as empty fields.
            foreach (var row in sheet.RowsUsed())
                text.AppendLine(string.Join("\t", row.Cells(1, row.LastCellUsed().Address.ColumnNumber).Select(c => c.GetFormattedString())));
        }
        return text.ToString();
    }
}
