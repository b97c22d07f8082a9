/*
 * Loads a delimited text asset from Resources into an in-memory grid of strings, one list per
 * line. Callers then read cells by row and column as strings, or as numbers parsed with a fallback
 * of 0. Load must succeed before any getter is called, since the getters index the grid directly.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

// Comma-Separated Values
public class CSVReader
{
    int nRowCount = 0;
    public int RowCount { get { return nRowCount; } }
    int nColCount = 0;
    public int ColCount { get { return nColCount; } }

    List<List<string>> Sheet = new List<List<string>>();

    public CSVReader() { }

    /// <summary>
    /// _filename is a Resources path without extension. Sheet is not cleared here, so a second
    /// successful Load appends its rows after the earlier ones.
    /// </summary>
    public bool Load(string _filename, char _split = ',')
    {
        bool bResult = false;
        
        TextAsset data = Resources.Load<TextAsset>(_filename);
        bResult = (data != null) ? true : false;
        if (bResult)
        {
            string dataText = data.text;

            // A trailing newline produces a final row holding one empty cell, and that row is
            // counted in RowCount.
            var lines = dataText.Split('\n');

            for (int i = 0; i < lines.Length; ++i)
            {
                var values = lines[i].Split(_split);

                var list = new List<string>();
                for (int n = 0; n < values.Length; ++n)
                {
                    list.Add(values[n]);
                }

                Sheet.Add(list);
            }
            nRowCount = Sheet.Count;
            // ColCount comes from the first row only; later rows can have more or fewer cells.
            nColCount = Sheet[0].Count;
        }

        return bResult;
    }

    public int GetInt(int _r, int _c)
    {
        int n = 0;

        // Uses the current culture. Out-of-range indices throw, while non-numeric text returns 0.
        bool bResult = int.TryParse(Sheet[_r][_c], out n);
        if(bResult)
            return n;

        return 0;
    }
    public float GetFloat(int _r, int _c)
    {
        float n = 0f;

        // Invariant culture with thousands allowed, so "1,234.5" gives 1234.5 when the split
        // character is not a comma.
        bool bResult = float.TryParse(Sheet[_r][_c], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out n);
        if (bResult)
            return n;

        return 0f;
    }
    public string GetString(int _r, int _c)
    {
        return Sheet[_r][_c];
    }


}
