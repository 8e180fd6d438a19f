/*
 * Splits comma-separated text into a string grid and can log a grid for debugging. SplitCsvGrid
 * cuts the text into lines and runs SplitCsvLine on each line twice: once to find the widest row,
 * and again to fill a grid indexed [column, row]. DebugOutputGrid writes a grid back out row by
 * row with '|' between cells.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;

public static class CSVUtil
{
    public static void DebugOutputGrid(string[,] grid)
    {
        string textOutput = String.Empty;
        // GetUpperBound returns the last valid index, so each loop stops one short of it. For
        // grids from SplitCsvGrid, which are one larger than the data in each dimension, the
        // skipped column and row are that padding.
        for (int y = 0; y < grid.GetUpperBound(1); y++)
        {
            for (int x = 0; x < grid.GetUpperBound(0); x++)
            {
                textOutput += grid[x, y];
                textOutput += "|";
            }
            textOutput += "\n";
        }
        Log.Info(typeof(CSVUtil), textOutput);
    }

    public static string[,] SplitCsvGrid(string csvText)
    {
        // Splits on '\n' only, so a '\r' from CRLF text stays at the end of each line.
        string[] lines = csvText.Split("\n"[0]);

        // find the max number of columns
        int maxcolumns = 0;
        int index;
        string[] lineValues;
        for (index = 0; index < lines.Length; index++)
        {
            lineValues = SplitCsvLine(lines[index]);
            // The first pass only measures. For example, rows with 3, 5 and 2 fields give
            // maxcolumns 5.
            maxcolumns = Mathf.Max(maxcolumns, lineValues.Length);
        }

        // Size our grid
        string[,] outputGrid = new string[maxcolumns + 1, lines.Length + 1];

        // Fill our grid
        for (int y = 0; y < lines.Length; y++)
        {
            // Cells past the end of a shorter row stay null.
            string[] lineColumns = SplitCsvLine(lines[y]);
            for (int x = 0; x < lineColumns.Length; x++)
            {
                outputGrid[x, y] = lineColumns[x];
                // Doubled quotes inside a quoted field are turned back into one quote character.
                outputGrid[x, y] = outputGrid[x, y].Replace("\"\"", "\"");
            }
        }

        return outputGrid;
    }

    public static string[] SplitCsvLine(string line)
    {
        // ExplicitCapture keeps only the named group x, so Groups[1] is the field text. The three
        // alternatives are an empty field (a zero-width match before a comma, CR or LF), a quoted
        // field whose inner text may contain "", or an unquoted run. For example, a,,b yields "a",
        // "" and "b".
        return (from Match m in System.Text.RegularExpressions.Regex.Matches(line,
                                         "(((?<x>(?=[,\\r\\n]+))|\"(?<x>([^\"]|\"\")+)\"|(?<x>[^,\\r\\n]+)),?)",
                                         System.Text.RegularExpressions.RegexOptions.ExplicitCapture)
                select m.Groups[1].Value).ToArray();
    }
        
}
