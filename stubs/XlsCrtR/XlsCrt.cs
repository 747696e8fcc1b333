// Stand-in for the XlsCrtR spreadsheet engine: only the members that VBReport calls, doing the
// book work through NPOI. Every call sets ErrorNo, errNoError when it worked.
namespace XlsCrtR
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using NPOI.HSSF.UserModel;
    using NPOI.SS.UserModel;
    using NPOI.SS.Util;
    using NPOI.XSSF.UserModel;

    /// <summary>
    /// The codes this engine sets, with the numbers VBReport.xlErrorNo gives the same names.
    /// </summary>
    public enum xlErrorNo
    {
        errNoError = 0,
        errDontOpen = 1,
        errNotOpen = 3,
        errSheetNo = 4,
        errWrite = 5,
        errClear = 10,
        errCopy = 11,
        errPaste = 12,
        errInsert = 13,
        errDelete = 14,
        errParam = 18,
        errNotExcel = 28,
        errNotVariable = 38
    }

    public enum xlPoint
    {
        pxlNowValue = 1
    }

    public enum xlVarInsertMode
    {
        vmAll
    }

    public enum xlVersion
    {
        ver2003 = 1,
        ver2007 = 2
    }

    /// <summary>
    /// The cells that Cell or Pos selected last on the current sheet.
    /// </summary>
    public class XlsCrtCell
    {
        private XlsCrt m_XlsCrt;

        internal XlsCrtCell(XlsCrt xlsCrt)
        {
            this.m_XlsCrt = xlsCrt;
        }

        public object Value
        {
            get
            {
                return this.m_XlsCrt.GetValue();
            }
            set
            {
                this.m_XlsCrt.SetValue(value);
            }
        }

        /// <summary>
        /// A page break above the first selected row.
        /// </summary>
        public bool Break
        {
            set
            {
                this.m_XlsCrt.SetBreak(value);
            }
        }
    }

    public class XlsCrt : IDisposable
    {
        private IWorkbook m_Book;
        private string m_strWorkFile;
        private int m_nSheetNo;
        private xlErrorNo m_nErrorNo;
        private string m_strKeyWord;
        private xlVarInsertMode m_nInsertMode;
        private uint m_nWaitTimeout;
        private List<Point> m_alPos;
        private XlsCrtCell m_Cell;
        // The row [1] and the column [0] that RowCopy or ColumnCopy kept for a paste; -1 for none.
        private int[] m_nKeep;

        public XlsCrt(int nKey, Type type)
        {
            this.m_strKeyWord = "**";
            this.m_alPos = new List<Point>();
            this.m_Cell = new XlsCrtCell(this);
            this.m_nKeep = new int[] { -1, -1 };
        }

        public void Dispose()
        {
            this.m_Book = null;
        }

        public xlErrorNo ErrorNo
        {
            get
            {
                return this.m_nErrorNo;
            }
        }

        public string KeyWord
        {
            set
            {
                this.m_strKeyWord = value;
            }
        }

        public xlVarInsertMode VarInsertMode
        {
            set
            {
                this.m_nInsertMode = value;
            }
        }

        public uint WaitTimeout
        {
            set
            {
                this.m_nWaitTimeout = value;
            }
        }

        public XlsCrtCell Selection
        {
            get
            {
                return this.m_Cell;
            }
        }

        public void OpenBook(string strWorkFile, string strDesignFile)
        {
            byte[] bytes;
            try
            {
                bytes = File.ReadAllBytes(strDesignFile);
            }
            catch
            {
                this.m_nErrorNo = xlErrorNo.errDontOpen;
                return;
            }
            this.OpenBookEmbed(strWorkFile, bytes);
        }

        public void OpenBookEmbed(string strWorkFile, byte[] bytes)
        {
            try
            {
                this.Opened(strWorkFile, WorkbookFactory.Create(new MemoryStream(bytes)));
            }
            catch
            {
                this.m_Book = null;
                this.m_nErrorNo = xlErrorNo.errNotExcel;
            }
        }

        public void CreateBook(string strWorkFile, int nSheets, xlVersion nVersion)
        {
            IWorkbook book = (nVersion == xlVersion.ver2007) ? (IWorkbook) new XSSFWorkbook() : new HSSFWorkbook();
            for (int i = 1; i <= nSheets; i++)
            {
                book.CreateSheet("Sheet" + i);
            }
            this.Opened(strWorkFile, book);
        }

        private void Opened(string strWorkFile, IWorkbook book)
        {
            this.m_Book = book;
            this.m_strWorkFile = strWorkFile;
            this.m_nSheetNo = 0;
            this.m_alPos.Clear();
            this.m_nKeep[0] = this.m_nKeep[1] = -1;
            this.m_nErrorNo = xlErrorNo.errNoError;
        }

        /// <summary>
        /// Saving writes the book into the work file. The book is let go either way.
        /// </summary>
        public void CloseBook(bool bSave)
        {
            if (!this.Ready())
            {
                return;
            }
            if (bSave)
            {
                try
                {
                    using (FileStream stream = new FileStream(this.m_strWorkFile, FileMode.Create))
                    {
                        this.m_Book.Write(stream);
                    }
                }
                catch
                {
                    this.m_nErrorNo = xlErrorNo.errWrite;
                }
            }
            this.m_Book = null;
        }

        public void GetVersion(ref int nVersion)
        {
            nVersion = 0;
            if (this.Ready())
            {
                nVersion = (int) ((this.m_Book is HSSFWorkbook) ? xlVersion.ver2003 : (this.m_Book is XSSFWorkbook) ? xlVersion.ver2007 : 0);
            }
        }

        private bool Ready()
        {
            this.m_nErrorNo = (this.m_Book == null) ? xlErrorNo.errNotOpen : xlErrorNo.errNoError;
            return (this.m_Book != null);
        }

        private ISheet Sheet
        {
            get
            {
                return this.m_Book.GetSheetAt(this.m_nSheetNo);
            }
        }

        private bool Fail(xlErrorNo nErrorNo)
        {
            this.m_nErrorNo = nErrorNo;
            return false;
        }

        private bool IsSheet(int nIndex)
        {
            return ((nIndex >= 0) && (nIndex < this.m_Book.NumberOfSheets)) || this.Fail(xlErrorNo.errSheetNo);
        }

        public int SheetCount
        {
            get
            {
                return this.Ready() ? this.m_Book.NumberOfSheets : 0;
            }
        }

        public int SheetNo
        {
            get
            {
                return this.Ready() ? this.m_nSheetNo : -1;
            }
            set
            {
                if (this.Ready() && this.IsSheet(value))
                {
                    this.m_nSheetNo = value;
                    this.m_alPos.Clear();
                }
            }
        }

        public int SheetNo2(string strName)
        {
            return this.Ready() ? this.m_Book.GetSheetIndex(strName) : -1;
        }

        /// <summary>
        /// A name is cut to 31 characters; one that another sheet has gives errParam.
        /// </summary>
        public string SheetName
        {
            get
            {
                return this.Ready() ? this.Sheet.SheetName : "";
            }
            set
            {
                if (this.Ready())
                {
                    try
                    {
                        this.m_Book.SetSheetName(this.m_nSheetNo, (value.Length > 31) ? value.Substring(0, 31) : value);
                    }
                    catch (ArgumentException)
                    {
                        this.m_nErrorNo = xlErrorNo.errParam;
                    }
                }
            }
        }

        /// <summary>
        /// The copy is inserted at nDest. An empty name gives it a fresh one that no page name
        /// ("Name (n)") takes.
        /// </summary>
        public void CopySheet(int nSrc, int nDest, string strName)
        {
            if (!this.Ready() || !this.IsSheet(nSrc) || ((nDest != this.m_Book.NumberOfSheets) && !this.IsSheet(nDest)))
            {
                return;
            }
            ISheet sheet = this.m_Book.CloneSheet(nSrc);
            this.m_Book.SetSheetOrder(sheet.SheetName, nDest);
            for (int i = 1; strName.Length == 0; i++)
            {
                if (this.m_Book.GetSheetIndex("~" + i) < 0)
                {
                    strName = "~" + i;
                }
            }
            this.m_Book.SetSheetName(nDest, strName);
        }

        public void DelSheet(int nIndex, int nCount)
        {
            if (!this.Ready() || (nCount < 0) || !this.IsSheet(nIndex) || !this.IsSheet(nIndex + nCount - 1))
            {
                return;
            }
            for (int i = 0; i < nCount; i++)
            {
                this.m_Book.RemoveSheetAt(nIndex);
            }
            this.m_nSheetNo = Math.Max(0, Math.Min(this.m_nSheetNo, this.m_Book.NumberOfSheets - 1));
            this.m_alPos.Clear();
        }

        public void GetBreakCnt(ref int nRows, ref int nColumns)
        {
            nRows = nColumns = 0;
            if (this.Ready())
            {
                nRows = this.Sheet.RowBreaks.Length;
                nColumns = this.Sheet.ColumnBreaks.Length;
            }
        }

        public XlsCrtCell Cell(string strName)
        {
            return this.Cell(strName, 0, 0);
        }

        /// <summary>
        /// cx and cy move the selection that the name gives by columns and rows.
        /// </summary>
        public XlsCrtCell Cell(string strName, int cx, int cy)
        {
            this.m_alPos.Clear();
            if (this.Ready())
            {
                foreach (Point pt in this.Find(strName))
                {
                    this.m_alPos.Add(new Point(pt.X + cx, pt.Y + cy));
                }
                if (this.m_alPos.Exists(pt => (pt.X < 0) || (pt.Y < 0)))
                {
                    this.m_alPos.Clear();
                    this.m_nErrorNo = xlErrorNo.errParam;
                }
            }
            return this.m_Cell;
        }

        public XlsCrtCell Pos(int x, int y)
        {
            return this.Pos(x, y, x, y);
        }

        public XlsCrtCell Pos(int sx, int sy, int ex, int ey)
        {
            this.m_alPos.Clear();
            if (this.Ready() && ((sx < 0) || (sy < 0) || (ex < sx) || (ey < sy)))
            {
                this.m_nErrorNo = xlErrorNo.errParam;
            }
            for (int y = sy; (this.m_nErrorNo == xlErrorNo.errNoError) && (y <= ey); y++)
            {
                for (int x = sx; x <= ex; x++)
                {
                    this.m_alPos.Add(new Point(x, y));
                }
            }
            return this.m_Cell;
        }

        /// <summary>
        /// A name that starts with the keyword is a variable: every cell whose text it is. Else it
        /// is a defined name, else an A1 reference or range, on the current sheet.
        /// </summary>
        private List<Point> Find(string strName)
        {
            List<Point> alPos = new List<Point>();
            ISheet sheet = this.Sheet;
            if (strName.StartsWith(this.m_strKeyWord))
            {
                foreach (IRow row in sheet)
                {
                    foreach (ICell cell in row)
                    {
                        if ((cell.CellType == CellType.String) && (cell.StringCellValue == strName))
                        {
                            alPos.Add(new Point(cell.ColumnIndex, cell.RowIndex));
                        }
                    }
                }
                if (alPos.Count == 0)
                {
                    this.m_nErrorNo = xlErrorNo.errNotVariable;
                }
                return alPos;
            }
            IName name = this.m_Book.GetName(strName);
            try
            {
                AreaReference area = new AreaReference((name != null) ? name.RefersToFormula : strName);
                for (int y = area.FirstCell.Row; y <= area.LastCell.Row; y++)
                {
                    for (int x = area.FirstCell.Col; x <= area.LastCell.Col; x++)
                    {
                        alPos.Add(new Point(x, y));
                    }
                }
            }
            catch (Exception)
            {
            }
            if ((alPos.Count == 0) || (alPos[0].X < 0) || (alPos[0].Y < 0))
            {
                alPos.Clear();
                this.m_nErrorNo = xlErrorNo.errParam;
            }
            return alPos;
        }

        private ICell GetCell(ISheet sheet, int x, int y, bool bCreate)
        {
            IRow row = sheet.GetRow(y) ?? (bCreate ? sheet.CreateRow(y) : null);
            return (row == null) ? null : (row.GetCell(x) ?? (bCreate ? row.CreateCell(x) : null));
        }

        /// <summary>
        /// An empty selection keeps the error that made it, or gives errParam.
        /// </summary>
        private bool IsSelected()
        {
            if ((this.m_alPos.Count == 0) && (this.m_nErrorNo == xlErrorNo.errNoError))
            {
                this.m_nErrorNo = xlErrorNo.errParam;
            }
            return (this.m_alPos.Count > 0) && this.Ready();
        }

        internal object GetValue()
        {
            if (!this.IsSelected())
            {
                return null;
            }
            ICell cell = this.GetCell(this.Sheet, this.m_alPos[0].X, this.m_alPos[0].Y, false);
            switch ((cell == null) ? CellType.Blank : cell.CellType)
            {
                case CellType.Numeric:
                    return cell.NumericCellValue;

                case CellType.String:
                    return cell.StringCellValue;

                case CellType.Boolean:
                    return cell.BooleanCellValue;

                case CellType.Formula:
                    return cell.CellFormula;
            }
            return null;
        }

        internal void SetValue(object value)
        {
            if (!this.IsSelected())
            {
                return;
            }
            TypeCode code = Convert.GetTypeCode(value);
            foreach (Point pt in this.m_alPos)
            {
                ICell cell = this.GetCell(this.Sheet, pt.X, pt.Y, true);
                if (value == null)
                {
                    cell.SetCellType(CellType.Blank);
                }
                else if (code == TypeCode.Boolean)
                {
                    cell.SetCellValue((bool) value);
                }
                else if (code == TypeCode.DateTime)
                {
                    cell.SetCellValue((DateTime) value);
                }
                else if ((code >= TypeCode.SByte) && (code <= TypeCode.Decimal))
                {
                    cell.SetCellValue(Convert.ToDouble(value));
                }
                else
                {
                    cell.SetCellValue(value.ToString());
                }
            }
        }

        internal void SetBreak(bool bBreak)
        {
            if (this.IsSelected() && (this.m_alPos[0].Y > 0))
            {
                this.SetLineBreak(true, this.Sheet, this.m_alPos[0].Y - 1, bBreak);
            }
        }

        public void RowDelete(int y, int nCount)
        {
            this.LineDelete(true, y, nCount);
        }

        public void RowClear(int y, int nCount)
        {
            this.LineClear(true, y, nCount);
        }

        public void RowInsert(int y, int nCount)
        {
            this.LineInsert(true, y, nCount);
        }

        /// <summary>
        /// A destination of -1 keeps the row for RowPaste.
        /// </summary>
        public void RowCopy(int sy, int dy)
        {
            this.LineCopy(true, sy, dy);
        }

        public void RowPaste(int dy)
        {
            this.LinePaste(true, dy);
        }

        public void ColumnDelete(int x, int nCount)
        {
            this.LineDelete(false, x, nCount);
        }

        public void ColumnClear(int x, int nCount)
        {
            this.LineClear(false, x, nCount);
        }

        public void ColumnInsert(int x, int nCount)
        {
            this.LineInsert(false, x, nCount);
        }

        public void ColumnCopy(int sx, int dx)
        {
            this.LineCopy(false, sx, dx);
        }

        public void ColumnPaste(int dx)
        {
            this.LinePaste(false, dx);
        }

        /// <summary>
        /// This copies nCount rows of the current sheet, values, styles and heights, onto another
        /// sheet.
        /// </summary>
        public void RowCopyEx(int nDestSheet, int sy, int dy, int nCount)
        {
            if (!this.Ready() || !this.IsSheet(nDestSheet))
            {
                return;
            }
            if ((sy < 0) || (dy < 0) || (nCount < 0))
            {
                this.m_nErrorNo = xlErrorNo.errCopy;
                return;
            }
            for (int i = 0; i < nCount; i++)
            {
                this.CopyLine(true, this.Sheet, sy + i, this.m_Book.GetSheetAt(nDestSheet), dy + i);
            }
        }

        private bool IsLine(int n, int nCount, xlErrorNo nErrorNo)
        {
            return this.Ready() && (((n >= 0) && (nCount > 0)) || this.Fail(nErrorNo));
        }

        private void LineDelete(bool bRow, int n, int nCount)
        {
            if (this.IsLine(n, nCount, xlErrorNo.errDelete))
            {
                this.LineClear(bRow, n, nCount);
                this.Shift(bRow, n + nCount, -nCount);
            }
        }

        private void LineInsert(bool bRow, int n, int nCount)
        {
            if (this.IsLine(n, nCount, xlErrorNo.errInsert))
            {
                this.Shift(bRow, n, nCount);
            }
        }

        private void LineClear(bool bRow, int n, int nCount)
        {
            if (this.IsLine(n, nCount, xlErrorNo.errClear))
            {
                for (int i = n; i < n + nCount; i++)
                {
                    this.ClearLine(bRow, this.Sheet, i);
                }
            }
        }

        private void LineCopy(bool bRow, int s, int d)
        {
            if (this.IsLine(s, 1, xlErrorNo.errCopy))
            {
                if (d == -1)
                {
                    this.m_nKeep[bRow ? 1 : 0] = s;
                }
                else if (d < 0)
                {
                    this.m_nErrorNo = xlErrorNo.errCopy;
                }
                else
                {
                    this.CopyLine(bRow, this.Sheet, s, this.Sheet, d);
                }
            }
        }

        private void LinePaste(bool bRow, int d)
        {
            if (this.IsLine(d, 1, xlErrorNo.errPaste))
            {
                if (this.m_nKeep[bRow ? 1 : 0] < 0)
                {
                    this.m_nErrorNo = xlErrorNo.errPaste;
                }
                else
                {
                    this.CopyLine(bRow, this.Sheet, this.m_nKeep[bRow ? 1 : 0], this.Sheet, d);
                }
            }
        }

        private int LastLine(bool bRow, ISheet sheet)
        {
            int nLast = -1;
            foreach (IRow row in sheet)
            {
                nLast = Math.Max(nLast, bRow ? row.RowNum : row.LastCellNum - 1);
            }
            return nLast;
        }

        /// <summary>
        /// Every row (or column) from n on moves by nDelta, with its height (or width). The page
        /// breaks move with them; those of deleted lines go.
        /// </summary>
        private void Shift(bool bRow, int n, int nDelta)
        {
            ISheet sheet = this.Sheet;
            int nLast = this.LastLine(bRow, sheet);
            for (int k = 0; k <= nLast - n; k++)
            {
                // Moving down (or right) starts at the last line, so none is overwritten first.
                int i = (nDelta > 0) ? (nLast - k) : (n + k);
                this.CopyLine(bRow, sheet, i, sheet, i + nDelta);
                this.ClearLine(bRow, sheet, i);
            }
            int[] nBreaks = bRow ? sheet.RowBreaks : sheet.ColumnBreaks;
            foreach (int i in nBreaks)
            {
                this.SetLineBreak(bRow, sheet, i, false);
            }
            foreach (int i in nBreaks)
            {
                if ((i >= n) || (i < n + nDelta))
                {
                    this.SetLineBreak(bRow, sheet, (i >= n) ? (i + nDelta) : i, true);
                }
            }
        }

        /// <summary>
        /// A break below row n (or right of column n).
        /// </summary>
        private void SetLineBreak(bool bRow, ISheet sheet, int n, bool bBreak)
        {
            if (bRow && bBreak)
            {
                sheet.SetRowBreak(n);
            }
            else if (bRow)
            {
                sheet.RemoveRowBreak(n);
            }
            else if (bBreak)
            {
                sheet.SetColumnBreak(n);
            }
            else
            {
                sheet.RemoveColumnBreak(n);
            }
        }

        private List<ICell> LineCells(bool bRow, ISheet sheet, int n)
        {
            List<ICell> alCell = new List<ICell>();
            if (bRow)
            {
                IRow line = sheet.GetRow(n);
                if (line != null)
                {
                    alCell.AddRange(line);
                }
                return alCell;
            }
            foreach (IRow row in sheet)
            {
                if (row.GetCell(n) != null)
                {
                    alCell.Add(row.GetCell(n));
                }
            }
            return alCell;
        }

        private void ClearLine(bool bRow, ISheet sheet, int n)
        {
            foreach (ICell cell in this.LineCells(bRow, sheet, n))
            {
                cell.Row.RemoveCell(cell);
            }
        }

        /// <summary>
        /// The destination row (or column) is replaced by the source: values, styles and height
        /// (or width).
        /// </summary>
        private void CopyLine(bool bRow, ISheet src, int s, ISheet dest, int d)
        {
            if ((src == dest) && (s == d))
            {
                return;
            }
            List<ICell> alCell = this.LineCells(bRow, src, s);
            this.ClearLine(bRow, dest, d);
            if (bRow && ((src.GetRow(s) != null) || (dest.GetRow(d) != null)))
            {
                (dest.GetRow(d) ?? dest.CreateRow(d)).Height = (src.GetRow(s) != null) ? src.GetRow(s).Height : (short) -1;
            }
            else if (!bRow)
            {
                dest.SetColumnWidth(d, src.GetColumnWidth(s));
            }
            foreach (ICell cell in alCell)
            {
                ICell copy = this.GetCell(dest, bRow ? cell.ColumnIndex : d, bRow ? d : cell.RowIndex, true);
                copy.CellStyle = cell.CellStyle;
                switch (cell.CellType)
                {
                    case CellType.Numeric:
                        copy.SetCellValue(cell.NumericCellValue);
                        break;

                    case CellType.String:
                        copy.SetCellValue(cell.StringCellValue);
                        break;

                    case CellType.Boolean:
                        copy.SetCellValue(cell.BooleanCellValue);
                        break;

                    case CellType.Formula:
                        copy.SetCellFormula(cell.CellFormula);
                        break;

                    case CellType.Error:
                        copy.SetCellErrorValue(cell.ErrorCellValue);
                        break;
                }
            }
        }

        /// <summary>
        /// Size(last column, last row), 0-based, of the cells that hold data; -1 for none.
        /// </summary>
        public Size MaxData(xlPoint pt)
        {
            return this.Max(true);
        }

        /// <summary>
        /// Size(last column, last row), 0-based, of every cell the sheet holds; -1 for none.
        /// </summary>
        public Size MaxArea(xlPoint pt)
        {
            return this.Max(false);
        }

        private Size Max(bool bData)
        {
            Size size = new Size(-1, -1);
            if (this.Ready())
            {
                foreach (IRow row in this.Sheet)
                {
                    foreach (ICell cell in row)
                    {
                        if (!bData || ((cell.CellType != CellType.Blank) && (cell.ToString().Length > 0)))
                        {
                            size = new Size(Math.Max(size.Width, cell.ColumnIndex), Math.Max(size.Height, cell.RowIndex));
                        }
                    }
                }
            }
            return size;
        }

        public bool VarCheck(string strName)
        {
            return this.Ready() && (this.Find(strName).Count > 0);
        }

        /// <summary>
        /// Size(column, row) of the nIndex-th (from 0) cell that holds the variable.
        /// </summary>
        public Size VarNamePos(string strName, int nIndex)
        {
            List<Point> alPos = this.Ready() ? this.Find(strName) : new List<Point>();
            if ((this.m_Book != null) && ((nIndex < 0) || (nIndex >= alPos.Count)))
            {
                this.m_nErrorNo = xlErrorNo.errNotVariable;
            }
            return (this.m_nErrorNo == xlErrorNo.errNoError) ? new Size(alPos[nIndex]) : new Size(-1, -1);
        }

        /// <summary>
        /// Size(column, row) of the first cell of a defined name or an A1 reference.
        /// </summary>
        public Size NamePos(string strName)
        {
            List<Point> alPos = this.Ready() ? this.Find(strName) : new List<Point>();
            return (alPos.Count > 0) ? new Size(alPos[0]) : new Size(-1, -1);
        }
    }
}
