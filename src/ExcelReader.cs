/*
 * Opens a spreadsheet file from disk with NPOI and records each of its named sheets in a
 * dictionary keyed by sheet name. The file extension decides whether the legacy binary or the XML
 * workbook reader is used. Typed getters then look up a sheet by name and read a cell by
 * zero-based row and column. Load must run first, because the getters rely on Sheets being filled.
 */
using UnityEngine;
using System.IO;
using System;
using System.Collections.Generic;
using NPOI.HSSF.UserModel;           //Excel 2003 (.xls)
using NPOI.XSSF.UserModel;           //Excel 2007 (.xlsx)
using NPOI.SS.UserModel;             //공통

public class ExcelReader
{
    IWorkbook WorkBook;

    Dictionary<string, ISheet> Sheets = new Dictionary<string, ISheet>();

    public ExcelReader() { }

    /// <summary>
    /// Path.GetExtension returns ".xlsx" for "data.xlsx", and splitting on '.' gives ["", "xlsx"],
    /// so words[1] is "xlsx". A path with no extension yields [""], and words[1] then throws.
    /// </summary>
    public string GetExtension(string _path)
    {
        string ext = Path.GetExtension(_path);
        string[] words = ext.Split('.');

        return words[1];
    }

    public void Load(string _path)
    {
        using (var stream = new FileStream(_path, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            //xlsx 는 2007버전 이며 xls라면 2003버전입니다.
            string ext = GetExtension(_path);
            // The comparison is case-sensitive, so "XLSX" or any other extension leaves WorkBook
            // unassigned.
            if (ext == "xls")
                WorkBook = new HSSFWorkbook(stream);                            
            else if (ext == "xlsx")
                WorkBook = new XSSFWorkbook(stream);

            for (int i = 0; i < WorkBook.NumberOfSheets; ++i)
            {
                string sheetName = WorkBook.GetSheetName(i);
                if (!string.IsNullOrEmpty(sheetName))
                {
                    ISheet t_sheet = null;
                    // Names already present are skipped, so across several Loads the sheet from
                    // the earliest file that used a name is the one kept.
                    if (!Sheets.TryGetValue(sheetName, out t_sheet))
                    {
                        t_sheet = WorkBook.GetSheet(sheetName);
                        Sheets.Add(sheetName, t_sheet);
                    }
                }
            }

            stream.Close();
        }
    }

    public ISheet GetSheet(string _sheet)
    {
        // The dictionary indexer throws KeyNotFoundException for an unknown name, so callers' null
        // checks never see a missing sheet.
        return Sheets[_sheet];
    }

    public int GetInt(string _sheet, int _row, int _col)
    {
        ISheet sheet = GetSheet(_sheet);
        if(sheet != null)
        {
            // The cast truncates toward zero, so a cell holding 3.9 returns 3.
            return (int)sheet.GetRow(_row).GetCell(_col).NumericCellValue;
        }
        return 0;
    }
    public float GetFloat(string _sheet, int _row, int _col)
    {
        ISheet sheet = GetSheet(_sheet);
        if (sheet != null)
        {
            return (float)sheet.GetRow(_row).GetCell(_col).NumericCellValue;
        }
        return 0f;
    }
    public string GetString(string _sheet, int _row, int _col)
    {
        ISheet sheet = GetSheet(_sheet);
        if (sheet != null)
        {
            return sheet.GetRow(_row).GetCell(_col).StringCellValue;
        }
        return string.Empty;
    }
}
