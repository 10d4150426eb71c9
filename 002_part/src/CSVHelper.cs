/*
 * Reads a comma-separated table from the bytes returned by the Lua script loader, and writes a
 * table of strings back to disk as comma-joined lines. Both directions split or join on bare
 * commas with no quoting, so a cell that contains a comma does not round-trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public class CSVHelper
{
    public static List<List<string>> ReadCSV(string fileName)
    {
        byte[] bytes = Root.Instance.LuaScript.ReadScriptFile(fileName);
        string text = System.Text.Encoding.UTF8.GetString(bytes);

        List<List<string>> table = new List<List<string>>();
        // Both Windows and Unix line endings end a row, so a trailing newline leaves one final
        // empty line, which splits into a single empty cell.
        string[] lineArray = text.Split(new string[]{"\r\n","\n"},StringSplitOptions.None);

        int colCount = 0;
        for (int row = 0; row < lineArray.Length; row++)
        {
            List<string> rowData = new List<string>();
            string[] cellArray = lineArray[row].Split(',');
            if (row == 0)
                colCount = cellArray.Length;
            for (int col = 0; col < cellArray.Length; col++)
            {
                rowData.Add(cellArray[col]);
            }
            if(rowData.Count== colCount)
                table.Add(rowData);
        }
        return table;
    }

    /// <summary>
    /// Overwrites filePath. Cells are written as-is and joined by commas, so rows may differ in
    /// length. UTF-8 is written without a byte-order mark, which ReadCSV would keep in the first cell.
    /// </summary>
    public static void WriteCSV(List<List<string>> table,string filePath)
    {
        if (table == null || table.Count == 0 || string.IsNullOrEmpty(filePath))
            return;
        FileInfo fileInfo = new FileInfo(filePath);
        if (!fileInfo.Directory.Exists)
            fileInfo.Directory.Create();
        FileStream fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite);
        StreamWriter streamWriter = new StreamWriter(fileStream, new UTF8Encoding(false));

        for (int row = 0; row < table.Count; row++)
        {
            var rowData = table[row];
            string lineText = "";
            for (int col = 0; col < rowData.Count; col++)
            {
                lineText += rowData[col];
                if (col < rowData.Count - 1)
                {
                    lineText += ",";
                }
            }
            streamWriter.WriteLine(lineText);
        }
        
        // Closing the writer flushes its buffered text before the underlying stream is closed.
        streamWriter.Close();
        fileStream.Close();
    }
}
