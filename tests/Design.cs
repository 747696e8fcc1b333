/*
 * Builds small workbooks in memory for the tests and reads back the cells a report saved. Bytes
 * turns cell specs into an .xlsx or .xls book with one Sheet1. File writes those bytes to a temp
 * path with the matching extension, ready for the report to open. Read and Text reopen a saved
 * file and fetch one cell as text for the assertions.
 */
namespace VBReport.Tests
{
    using System.IO;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;
    using NPOI.XSSF.UserModel;

    /// <summary>
    /// Design books for the tests, and reading back what a report wrote.
    /// </summary>
    internal static class Design
    {
        /// <summary>
        /// A book with one sheet "Sheet1"; each cell is given as "B2=text", a defined name as
        /// "#Name=B2:C3".
        /// </summary>
        internal static byte[] Bytes(bool bXlsx, params string[] strCells)
        {
            // bXlsx picks the format: true gives an XSSF (.xlsx) book, false an HSSF (.xls) one,
            // and both are filled through the same IWorkbook calls.
            IWorkbook book = bXlsx ? (IWorkbook) new XSSFWorkbook() : new HSSFWorkbook();
            ISheet sheet = book.CreateSheet("Sheet1");
            foreach (string strCell in strCells)
            {
                // Splitting into at most two parts keeps any later '=' inside the value, so
                // "A2=---" gives "A2" and "---".
                string[] strParts = strCell.Split(new char[] { '=' }, 2);
                if (strParts[0].StartsWith("#"))
                {
                    IName name = book.CreateName();
                    name.NameName = strParts[0].Substring(1);
                    // Every name is anchored to Sheet1, so "#Total=$B$2:$C$3" refers to
                    // Sheet1!$B$2:$C$3.
                    name.RefersToFormula = "Sheet1!" + strParts[1];
                    continue;
                }
                CellReference cellRef = new CellReference(strParts[0]);
                // Reusing a row that already exists lets entries such as A8, B8 and C8 share row
                // 8.
                IRow row = sheet.GetRow(cellRef.Row) ?? sheet.CreateRow(cellRef.Row);
                // Values are always written as strings, so "E6=" leaves a cell holding empty text.
                row.CreateCell(cellRef.Col).SetCellValue(strParts[1]);
            }
            MemoryStream stream = new MemoryStream();
            book.Write(stream);
            return stream.ToArray();
        }

        internal static string File(bool bXlsx, params string[] strCells)
        {
            string strFileName = Path.GetTempFileName() + (bXlsx ? ".xlsx" : ".xls");
            System.IO.File.WriteAllBytes(strFileName, Bytes(bXlsx, strCells));
            return strFileName;
        }

        internal static IWorkbook Read(string strFileName)
        {
            return WorkbookFactory.Create(new MemoryStream(System.IO.File.ReadAllBytes(strFileName)));
        }

        internal static string Text(ISheet sheet, string strCell)
        {
            CellReference cellRef = new CellReference(strCell);
            IRow row = sheet.GetRow(cellRef.Row);
            ICell cell = (row == null) ? null : row.GetCell(cellRef.Col);
            // A missing row or cell reads as "", which is how the tests check cleared or deleted
            // positions.
            return (cell == null) ? "" : cell.ToString();
        }
    }
}
