/*
 * Builds spreadsheet reports through the XlsCrt engine and exposes the result as a file, a stream
 * or a PDF. A Start call (StartFile, StartCreate or StartEmbed) opens a design book or a new book
 * into a temporary work file. Each PageBegin appends a copy of a template sheet. The optional
 * PageStart/PageNext pairs copy row blocks from a scratch sheet onto an output sheet, and PageEnd
 * tidies up. Reading Out deletes the design sheets, saves the book and leaves the generated sheets
 * ready for OutFile or OutPDF. Every engine call reports through SetError, which stores the error
 * code and raises the Error event, and progress reaches callers through SetProgress.
 */
namespace VBReport
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Resources;
    using System.Runtime.InteropServices;
    using System.Text;
    using XlsCrtR;

    [ToolboxBitmap(typeof (XlsReport))]
    public class XlsReport : Component
    {
        /// <summary>
        /// Designer container; it is only disposed when Dispose runs with disposing set.
        /// </summary>
        private IContainer components;
        /// <summary>
        /// Backing delegate for the Error event; OnError invokes it with this component as sender.
        /// </summary>
        private XlsReportEventHandler XlsError;
        /// <summary>
        /// Backing delegate for the Progress event; SetProgress raises it only when no progress
        /// dialog is in use.
        /// </summary>
        private XlsReportProgressHandler XlsProgress;
        /// <summary>
        /// Spreadsheet engine that every row, column, cell and sheet operation is forwarded to;
        /// Initialize only creates it outside design mode.
        /// </summary>
        private XlsCrt m_XlsCrtR;
        /// <summary>
        /// The helper objects below each get this report in their constructor and are handed out
        /// unchanged by the matching properties.
        /// </summary>
        private XlsStart m_XlsStart;
        private XlsPage m_XlsPage;
        private XlsCell m_XlsCell;
        private XlsOption m_XlsOption;
        private XlsOut m_XlsOut;
        private XlsView m_XlsView;
        /// <summary>
        /// Progress form that SetProgress updates when ProgressDialog is true.
        /// </summary>
        internal frmProgress m_Progress;
        /// <summary>
        /// Design book path that OpenBook reads; the work file path is kept separately in
        /// m_FileData.strFileName.
        /// </summary>
        private string m_strFileName;
        private bool m_bDoubleMode;
        private xlScaleMode m_nScaleMode;
        private bool m_bProgressDialog;
        private bool m_bOverFit;
        /// <summary>
        /// Variable marker handed to the engine before a design book is opened; it defaults to two
        /// asterisks.
        /// </summary>
        private string m_strKeyWord;
        /// <summary>
        /// Last error stored by SetError; ErrorMessage maps it to a resource string.
        /// </summary>
        private xlErrorNo m_nErrorNo;
        private string m_strErrorMessage;
        private int m_nDefaultSheet;
        private string m_strDefaultCell;
        private xlVarInsertMode m_nInsertMode;
        private string m_strTempPath;
        /// <summary>
        /// True when a design book (file or embedded bytes) is opened, false when CreateBook makes
        /// a new book.
        /// </summary>
        private bool m_bUseDesignFile;
        /// <summary>
        /// Book version, given to StartCreate or read from the opened book in CreateReport.
        /// </summary>
        private xlVersion m_nVersion;
        /// <summary>
        /// Work file path plus one SheetData entry per generated sheet, in the order PageBegin
        /// added them.
        /// </summary>
        private FileData m_FileData;
        private bool m_bPreView;
        /// <summary>
        /// True while the engine has the work book open; Out and GetWorkFile clear it when they
        /// close the book.
        /// </summary>
        private bool m_bOpen;
        /// <summary>
        /// True between a successful PageBegin and PageEnd; a second PageBegin while it is set
        /// fails with errBeginEnd.
        /// </summary>
        private bool m_bBegin;
        /// <summary>
        /// Private copy of the embedded design book bytes; ClearReport drops it.
        /// </summary>
        private byte[] m_bytes;
        private bool m_bEmbed;
        /// <summary>
        /// Running page estimate: PageBegin adds each sheet's range total and PageNext adds more
        /// for repeated blocks.
        /// </summary>
        private int m_nMaxPage;
        /// <summary>
        /// Page total of the range given to the current PageBegin.
        /// </summary>
        private int m_nPage;
        /// <summary>
        /// Index of the current template copy. During blocks, index +1 is the scratch sheet and +2
        /// the output sheet.
        /// </summary>
        private int m_nSheetNo;
        /// <summary>
        /// Zero-based first row of the block on the scratch sheet, from PageStart's one-based
        /// nRowNo minus one.
        /// </summary>
        private int m_nStartRow;
        /// <summary>
        /// Number of rows each block copies; -1 makes PageNext use the used area of the scratch
        /// sheet instead.
        /// </summary>
        private int m_nRowCount;
        /// <summary>
        /// Next free row on the output sheet; it grows by each block's row count and 0 means no
        /// block has been copied yet.
        /// </summary>
        private int m_nRowIndex;
        /// <summary>
        /// Number of PageStart calls for the current sheet, used by PageEnd to build the page range
        /// text.
        /// </summary>
        private int m_nStartPage;
        /// <summary>
        /// True between PageStart and PageNext; it stops PageStart from opening a second block
        /// before the first is placed.
        /// </summary>
        private bool m_bUseStartNext;
        /// <summary>
        /// Count of page breaks placed on the current sheet by PageNext.
        /// </summary>
        private int m_nSNPage;
        /// <summary>
        /// Set once SetViewData has loaded the view, so later PDF output reuses it.
        /// </summary>
        private bool m_bSetViewData;
        /// <summary>
        /// Number of generated sheets, which is also the index after the last SheetData entry.
        /// </summary>
        private int m_nSheetCount;
        /// <summary>
        /// Sheet count of the opened or created book before any page was added; Out deletes exactly
        /// these sheets.
        /// </summary>
        private int m_nSrcSheetCount;
        /// <summary>
        /// Set by reading Start and cleared by setting FileName; PageBegin refuses to run while it
        /// is false.
        /// </summary>
        private bool m_bStart;
        /// <summary>
        /// Page count the view reported after a successful PDF output; 0 until then.
        /// </summary>
        private int m_nTotalPage;
        /// <summary>
        /// Capacity of the buffer handed to GetTempFileName.
        /// </summary>
        private static int m_nMaxPath = 260;

        /// <summary>
        /// Win32 call that CreateReport uses to make the work file in TempPath; it writes the
        /// resulting name into the buffer.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetTempFileName")]
        private static extern uint GetTempFileName(string strPathName, string strPrefixString, uint uUnique, [Out] StringBuilder sbTempFileName);
        /// <summary>
        /// Removes the work file, closes the book unsaved and closes the view before the engine is
        /// released. The engine is only disposed outside design mode because Initialize only
        /// creates it there.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.ClearReport();
            this.GetWorkFile(false);
            this.m_XlsView.AllClose();
            if (!DesignMode)
            {
                this.m_XlsCrtR.Dispose();
            }
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        public event XlsReportEventHandler Error
        {
            add { XlsError += value; }
            remove { XlsError -= value; }
        }

        public event XlsReportProgressHandler Progress
        {
            add { this.XlsProgress += value; }
            remove { this.XlsProgress -= value; }
        }

        /// <summary>
        /// Raises Error only when a handler is attached; SetError calls it for every nonzero code.
        /// </summary>
        protected virtual void OnError(XlsReportEventArgs e)
        {
            if (XlsError != null)
            {
                XlsError(this, e);
            }
        }

        /// <summary>
        /// Raises Progress when a handler is attached; the handler's Stop flag is read back by
        /// SetProgress.
        /// </summary>
        protected virtual void OnProgress(XlsReportProgressArgs e)
        {
            if (XlsProgress != null)
            {
                XlsProgress(this, e);
            }
        }

        /// <summary>
        /// Initialize is skipped in design mode, so a designer instance has no helpers or engine.
        /// </summary>
        public XlsReport()
        {
            this.InitializeComponent();
            if (!DesignMode)
            {
                this.Initialize();
            }
        }

        /// <summary>
        /// Registers with the container first so the designer can dispose this component together
        /// with the form.
        /// </summary>
        public XlsReport(IContainer container)
        {
            container.Add(this);
            this.InitializeComponent();
            if (!DesignMode)
            {
                this.Initialize();
            }
        }

        /// <summary>
        /// Creates the engine and the helper objects and sets every setting to its default. The
        /// design file mode defaults to on and the row count to -1.
        /// </summary>
        private void Initialize()
        {
            if (!DesignMode)
            {
                m_XlsCrtR = new XlsCrt(800912677, typeof (XlsReport));
            }
            this.m_XlsStart = new XlsStart(this);
            this.m_XlsPage = new XlsPage(this);
            this.m_XlsCell = new XlsCell(this);
            this.m_XlsOption = new XlsOption(this);
            this.m_XlsOut = new XlsOut(this);
            this.m_XlsView = new XlsView(this);
            this.m_strFileName = "";
            this.m_bDoubleMode = false;
            this.m_bProgressDialog = false;
            this.m_bOverFit = false;
            this.m_strKeyWord = "**";
            this.m_nErrorNo = xlErrorNo.errNoError;
            this.m_strErrorMessage = "";
            this.m_nDefaultSheet = 0;
            this.m_strDefaultCell = "A1";
            this.m_nInsertMode = xlVarInsertMode.vmAll;
            this.m_FileData = new FileData();
            this.m_FileData.alSheetData = new System.Collections.ArrayList();
            this.m_bUseDesignFile = true;
            this.m_bOpen = false;
            this.m_bBegin = false;
            this.m_nRowIndex = this.m_nStartRow = this.m_nStartPage = this.m_nSNPage = 0;
            this.m_nPage = 0;
            this.m_nRowCount = -1;
            this.m_bUseStartNext = false;
            this.m_bSetViewData = false;
            this.m_nSheetCount = this.m_nSrcSheetCount = 0;
            this.m_bytes = null;
            this.m_bEmbed = false;
            this.m_bStart = false;
            this.m_nTotalPage = 0;
            this.m_strTempPath = "";
        }

        /// <summary>
        /// The one-argument overloads here pass a count of 1, and the copy overloads pass -1 as the
        /// destination. Each wrapper copies the engine's error code into SetError, which raises
        /// Error on failure.
        /// </summary>
        public void RowDelete(int sy)
        {
            this.m_XlsCrtR.RowDelete(sy, 1);
            this.SetError((xlErrorNo)this.XlsCrtR.ErrorNo);
        }

        public void RowDelete(int sy, int nCount)
        {
            this.m_XlsCrtR.RowDelete(sy, nCount);
            this.SetError((xlErrorNo)this.XlsCrtR.ErrorNo);
        }

        public void RowClear(int sy)
        {
            this.m_XlsCrtR.RowClear(sy, 1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowClear(int sy, int nCount)
        {
            this.m_XlsCrtR.RowClear(sy, nCount);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowInsert(int sy)
        {
            this.m_XlsCrtR.RowInsert(sy, 1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowInsert(int sy, int nCount)
        {
            this.m_XlsCrtR.RowInsert(sy, nCount);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowCopy(int sy)
        {
            this.m_XlsCrtR.RowCopy(sy, -1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowCopy(int sy, int dy)
        {
            this.m_XlsCrtR.RowCopy(sy, dy);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void RowPaste(int dy)
        {
            this.m_XlsCrtR.RowPaste(dy);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnDelete(int sx)
        {
            this.m_XlsCrtR.ColumnDelete(sx, 1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnDelete(int sx, int nCount)
        {
            this.m_XlsCrtR.ColumnDelete(sx, nCount);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnClear(int sx)
        {
            this.m_XlsCrtR.ColumnClear(sx, 1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnClear(int sx, int nCount)
        {
            this.m_XlsCrtR.ColumnClear(sx, nCount);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnInsert(int sx)
        {
            this.m_XlsCrtR.ColumnInsert(sx, 1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnInsert(int sx, int nCount)
        {
            this.m_XlsCrtR.ColumnInsert(sx, nCount);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnCopy(int sx)
        {
            this.m_XlsCrtR.ColumnCopy(sx, -1);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnCopy(int sx, int dx)
        {
            this.m_XlsCrtR.ColumnCopy(sx, dx);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        public void ColumnPaste(int dx)
        {
            this.m_XlsCrtR.ColumnPaste(dx);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
        }

        /// <summary>
        /// Returns the engine's maximum data extent for the current value point and records the
        /// engine's error.
        /// </summary>
        public Size GetMaxData()
        {
            Size size = this.m_XlsCrtR.MaxData(global::XlsCrtR.xlPoint.pxlNowValue);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        /// <summary>
        /// Casts the public point enum to the engine's own enum, so both must keep the same numeric
        /// values.
        /// </summary>
        public Size GetMaxData(xlPoint pt)
        {
            Size size = this.m_XlsCrtR.MaxData((XlsCrtR.xlPoint) pt);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        public Size GetMaxArea()
        {
            Size size = this.m_XlsCrtR.MaxArea(global::XlsCrtR.xlPoint.pxlNowValue);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        public Size GetMaxArea(xlPoint pt)
        {
            Size size = this.m_XlsCrtR.MaxArea((XlsCrtR.xlPoint) pt);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        /// <summary>
        /// Unlike the other wrappers, this check leaves ErrorNo untouched.
        /// </summary>
        public bool VarCheck(string strVarName)
        {
            return this.m_XlsCrtR.VarCheck(strVarName);
        }

        /// <summary>
        /// Looks up the position of the nIndex-th occurrence of a variable and records the engine's
        /// error.
        /// </summary>
        public Size GetVarNamePos(string strVarName, int nIndex)
        {
            Size size = this.m_XlsCrtR.VarNamePos(strVarName, nIndex);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        public Size GetNamePos(string strCellName)
        {
            Size size = this.m_XlsCrtR.NamePos(strCellName);
            this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
            return size;
        }

        /// <summary>
        /// Passed straight to the engine; this class never reads it back.
        /// </summary>
        public uint WaitTimeout
        {
            set
            {
                this.m_XlsCrtR.WaitTimeout = value;
            }
        }

        /// <summary>
        /// Setting a new design file clears m_bStart, so Start must be read again before PageBegin
        /// will accept a page.
        /// </summary>
        [Category("データ"), Description("デザインファイル名を指定します。"), DefaultValue("")]
        public string FileName
        {
            get
            {
                return this.m_strFileName;
            }
            set
            {
                this.m_strFileName = (value != null) ? value : "";
                this.m_bStart = false;
            }
        }

        /// <summary>
        /// Reading this property arms PageBegin by setting m_bStart, even if no Start method on the
        /// returned object is called.
        /// </summary>
        [Browsable(false)]
        public XlsStart Start
        {
            get
            {
                this.m_bStart = true;
                return this.m_XlsStart;
            }
        }
        [Browsable(false)]
        public XlsPage Page
        {
            get
            {
                return this.m_XlsPage;
            }
        }
        /// <summary>
        /// Selects a cell on the engine and returns the single shared XlsCell, which then acts on
        /// the engine's current selection.
        /// </summary>
        [Browsable(false)]
        public XlsCell Cell(string strCell)
        {
            this.m_XlsCrtR.Cell(strCell);
            return this.m_XlsCell;
        }

        /// <summary>
        /// Same as the one-argument form, with offsets cx and cy passed to the engine's selection.
        /// </summary>
        [Browsable(false)]
        public XlsCell Cell(string strCell, int cx, int cy)
        {
            this.m_XlsCrtR.Cell(strCell, cx, cy);
            return this.m_XlsCell;
        }
        /// <summary>
        /// Selects one cell by column and row index; the returned shared XlsCell works on that
        /// selection.
        /// </summary>
        [Browsable(false)]
        public XlsCell Pos(int sx, int sy)
        {
            this.m_XlsCrtR.Pos(sx, sy);
            return this.m_XlsCell;
        }

        /// <summary>
        /// Selects the rectangle from (sx, sy) to (ex, ey) on the engine.
        /// </summary>
        [Browsable(false)]
        public XlsCell Pos(int sx, int sy, int ex, int ey)
        {
            this.m_XlsCrtR.Pos(sx, sy, ex, ey);
            return this.m_XlsCell;
        }

        [Browsable(false)]
        public XlsOption Option
        {
            get
            {
                return this.m_XlsOption;
            }
        }

        /// <summary>
        /// Finishes the report before output: it closes an open PageBegin, then deletes the design
        /// sheets at indexes 0 to m_nSrcSheetCount-1. That leaves the generated sheets at 0 to
        /// m_nSheetCount-1, matching the SheetData order. Each sheet is renamed, the name the
        /// engine reports is stored back, and the book is saved and closed. A second read finds the
        /// book closed and only returns the helper.
        /// </summary>
        [Browsable(false)]
        public XlsOut Out
        {
            get
            {
                if (this.m_bBegin)
                {
                    this.PageEnd();
                    this.m_bBegin = false;
                }
                if (this.m_bOpen)
                {
                    // Generated sheets were appended after the source sheets, so removing the
                    // first m_nSrcSheetCount sheets shifts them to the front.
                    this.m_XlsCrtR.DelSheet(0, this.m_nSrcSheetCount);
                    for (int i = 0; i < this.m_nSheetCount; i++)
                    {
                        SheetData data = (SheetData) this.m_FileData.alSheetData[i];
                        this.m_XlsCrtR.SheetNo = i;
                        this.m_XlsCrtR.SheetName = data.strSheetName;
                        // The record is updated to the name the engine reports, so later view and
                        // PDF output look sheets up by that name.
                        data.strSheetName = this.m_XlsCrtR.SheetName;
                        this.m_FileData.alSheetData[i] = data;
                    }
                    this.m_XlsCrtR.CloseBook(true);
                    this.m_bOpen = false;
                }
                return this.m_XlsOut;
            }
        }

        /// <summary>
        /// Does the same finishing work as Out and returns the same helper.
        /// </summary>
        [Browsable(false)]
        public XlsOut _Out
        {
            get
            {
                if (this.m_bBegin)
                {
                    this.PageEnd();
                    this.m_bBegin = false;
                }
                if (this.m_bOpen)
                {
                    this.m_XlsCrtR.DelSheet(0, this.m_nSrcSheetCount);
                    for (int i = 0; i < this.m_nSheetCount; i++)
                    {
                        SheetData data = (SheetData) this.m_FileData.alSheetData[i];
                        this.m_XlsCrtR.SheetNo = i;
                        this.m_XlsCrtR.SheetName = data.strSheetName;
                        data.strSheetName = this.m_XlsCrtR.SheetName;
                        this.m_FileData.alSheetData[i] = data;
                    }
                    this.m_XlsCrtR.CloseBook(true);
                    this.m_bOpen = false;
                }
                return this.m_XlsOut;
            }
        }

        [Browsable(false)]
        public xlErrorNo ErrorNo
        {
            get
            {
                return this.m_nErrorNo;
            }
        }

        /// <summary>
        /// Creates a ResourceManager on each read and looks up the string whose key is the enum
        /// member name. For errNoError or a code without a case, the message stored by an earlier
        /// lookup or by InitReport is returned. A missing resource yields null, which is replaced
        /// by a fixed fallback text.
        /// </summary>
        [Browsable(false)]
        public string ErrorMessage
        {
            get
            {
                ResourceManager manager = new ResourceManager("VBReport.Resource", GetType().Assembly);
                switch (this.m_nErrorNo)
                {
                    case xlErrorNo.errDontOpen:
                        this.m_strErrorMessage = manager.GetString("errDontOpen");
                        break;

                    case xlErrorNo.errFileHandle:
                        this.m_strErrorMessage = manager.GetString("errFileHandle");
                        break;

                    case xlErrorNo.errNotOpen:
                        this.m_strErrorMessage = manager.GetString("errNotOpen");
                        break;

                    case xlErrorNo.errSheetNo:
                        this.m_strErrorMessage = manager.GetString("errSheetNo");
                        break;

                    case xlErrorNo.errWrite:
                        this.m_strErrorMessage = manager.GetString("errWrite");
                        break;

                    case xlErrorNo.errAction:
                        this.m_strErrorMessage = manager.GetString("errAction");
                        break;

                    case xlErrorNo.errDataCat:
                        this.m_strErrorMessage = manager.GetString("errDataCat");
                        break;

                    case xlErrorNo.errErrorValue:
                        this.m_strErrorMessage = manager.GetString("errErrorValue");
                        break;

                    case xlErrorNo.errComboFile:
                        this.m_strErrorMessage = manager.GetString("errComboFile");
                        break;

                    case xlErrorNo.errClear:
                        this.m_strErrorMessage = manager.GetString("errClear");
                        break;

                    case xlErrorNo.errCopy:
                        this.m_strErrorMessage = manager.GetString("errCopy");
                        break;

                    case xlErrorNo.errPaste:
                        this.m_strErrorMessage = manager.GetString("errPaste");
                        break;

                    case xlErrorNo.errInsert:
                        this.m_strErrorMessage = manager.GetString("errInsert");
                        break;

                    case xlErrorNo.errDelete:
                        this.m_strErrorMessage = manager.GetString("errDelete");
                        break;

                    case xlErrorNo.errLength:
                        this.m_strErrorMessage = manager.GetString("errLength");
                        break;

                    case xlErrorNo.errLocate:
                        this.m_strErrorMessage = manager.GetString("errLocate");
                        break;

                    case xlErrorNo.errAttr:
                        this.m_strErrorMessage = manager.GetString("errAttr");
                        break;

                    case xlErrorNo.errParam:
                        this.m_strErrorMessage = manager.GetString("errParam");
                        break;

                    case xlErrorNo.errNoData:
                        this.m_strErrorMessage = manager.GetString("errNoData");
                        break;

                    case xlErrorNo.errEndOfData:
                        this.m_strErrorMessage = manager.GetString("errEndOfData");
                        break;

                    case xlErrorNo.errVarPoint:
                        this.m_strErrorMessage = manager.GetString("errVarPoint");
                        break;

                    case xlErrorNo.errBreakCount:
                        this.m_strErrorMessage = manager.GetString("errBreakCount");
                        break;

                    case xlErrorNo.errMemory1:
                        this.m_strErrorMessage = manager.GetString("errMemory1");
                        break;

                    case xlErrorNo.errMemory2:
                        this.m_strErrorMessage = manager.GetString("errMemory2");
                        break;

                    case xlErrorNo.errOther:
                        this.m_strErrorMessage = manager.GetString("errOther");
                        break;

                    case xlErrorNo.errFunction:
                        this.m_strErrorMessage = manager.GetString("errFunction");
                        break;

                    case xlErrorNo.errDupOpen:
                        this.m_strErrorMessage = manager.GetString("errDupOpen");
                        break;

                    case xlErrorNo.errNotExcel:
                        this.m_strErrorMessage = manager.GetString("errNotExcel");
                        break;

                    case xlErrorNo.errExcelOpen:
                        this.m_strErrorMessage = manager.GetString("errExcelOpen");
                        break;

                    case xlErrorNo.errBeginEnd:
                        this.m_strErrorMessage = manager.GetString("errBeginEnd");
                        break;

                    case xlErrorNo.errNotSheet:
                        this.m_strErrorMessage = manager.GetString("errNotSheet");
                        break;

                    case xlErrorNo.errAppError:
                        this.m_strErrorMessage = manager.GetString("errAppError");
                        break;

                    case xlErrorNo.errStartOut:
                        this.m_strErrorMessage = manager.GetString("errStartOut");
                        break;

                    case xlErrorNo.errNotPrinter:
                        this.m_strErrorMessage = manager.GetString("errNotPrinter");
                        break;

                    case xlErrorNo.errSaveStop:
                        this.m_strErrorMessage = manager.GetString("errSaveStop");
                        break;

                    case xlErrorNo.errCanvasObject:
                        this.m_strErrorMessage = manager.GetString("errCanvasObject");
                        break;

                    case xlErrorNo.errSaveAbort:
                        this.m_strErrorMessage = manager.GetString("errSaveAbort");
                        break;

                    case xlErrorNo.errNotVariable:
                        this.m_strErrorMessage = manager.GetString("errNotVariable");
                        break;

                    case xlErrorNo.errPrintStop:
                        this.m_strErrorMessage = manager.GetString("errPrintStop");
                        break;

                    case xlErrorNo.errPrintAbort:
                        this.m_strErrorMessage = manager.GetString("errPrintAbort");
                        break;

                    case xlErrorNo.errFileType:
                        this.m_strErrorMessage = manager.GetString("errFileType");
                        break;

                    case xlErrorNo.errNowPrint:
                        this.m_strErrorMessage = manager.GetString("errNowPrint");
                        break;

                    case xlErrorNo.errPrintStart:
                        this.m_strErrorMessage = manager.GetString("errPrintStart");
                        break;

                    case xlErrorNo.errPrintEnd:
                        this.m_strErrorMessage = manager.GetString("errPrintEnd");
                        break;

                    case xlErrorNo.errStartNext:
                        this.m_strErrorMessage = manager.GetString("errStartNext");
                        break;

                    case xlErrorNo.errInStartNext:
                        this.m_strErrorMessage = manager.GetString("errInStartNext");
                        break;

                    case xlErrorNo.errVersion:
                        this.m_strErrorMessage = manager.GetString("errVersion");
                        break;

                    case xlErrorNo.errSaveStream:
                        this.m_strErrorMessage = manager.GetString("errSaveStream");
                        break;

                    case xlErrorNo.errSaveDelete:
                        this.m_strErrorMessage = manager.GetString("errSaveDelete");
                        break;

                    case xlErrorNo.errStart:
                        this.m_strErrorMessage = manager.GetString("errStart");
                        break;

                    case xlErrorNo.errCreate:
                        this.m_strErrorMessage = manager.GetString("errCreate");
                        break;

                    case xlErrorNo.errTempCreate:
                        this.m_strErrorMessage = manager.GetString("errTempCreate");
                        break;

                    case xlErrorNo.errTempOpen:
                        this.m_strErrorMessage = manager.GetString("errTempOpen");
                        break;

                    case xlErrorNo.errStream:
                        this.m_strErrorMessage = manager.GetString("errStream");
                        break;

                    case xlErrorNo.errProtect:
                        this.m_strErrorMessage = manager.GetString("errProtect");
                        break;

                    case xlErrorNo.errMutex:
                        this.m_strErrorMessage = manager.GetString("errMutex");
                        break;

                    case xlErrorNo.errMaxFileName:
                        this.m_strErrorMessage = manager.GetString("errMaxFileName");
                        break;

                    case xlErrorNo.errInvalidFileName:
                        this.m_strErrorMessage = manager.GetString("errInvalidFileName");
                        break;

                    case xlErrorNo.errEmbedFile:
                        this.m_strErrorMessage = manager.GetString("errEmbedFile");
                        break;
                }

                if (this.m_strErrorMessage == null)
                {
                    return "エラーメッセージが取得できません。";
                }
                return this.m_strErrorMessage;
            }
        }

        /// <summary>
        /// Folder for the work file; an empty value makes CreateReport use the system temp folder.
        /// </summary>
        [Browsable(false)]
        public string TempPath
        {
            get
            {
                return this.m_strTempPath;
            }
            set
            {
                this.m_strTempPath = value;
            }
        }

        /// <summary>
        /// Starts a report from the design book named by FileName. ClearReport resets m_bEmbed, so
        /// the mode flags are set after it.
        /// </summary>
        internal void StartFile()
        {
            this.ClearReport();
            this.InitReport();
            this.m_bUseDesignFile = true;
            this.m_bEmbed = false;
            this.CreateReport();
        }

        /// <summary>
        /// Starts a report on a new book of the given version instead of a design file.
        /// </summary>
        internal void StartCreate(xlVersion nVersion)
        {
            this.ClearReport();
            this.InitReport();
            this.m_nVersion = nVersion;
            this.m_bUseDesignFile = false;
            this.m_bEmbed = false;
            this.CreateReport();
        }

        /// <summary>
        /// Starts from a design book held in memory. The bytes are copied, so later changes to the
        /// caller's array do not reach the report. A null array only sets errEmbedFile and leaves
        /// the book closed.
        /// </summary>
        internal void StartEmbed(byte[] bytes)
        {
            this.ClearReport();
            this.InitReport();
            this.m_bUseDesignFile = true;
            this.m_bEmbed = true;
            if (bytes == null)
            {
                this.SetError(xlErrorNo.errEmbedFile);
            }
            else
            {
                this.m_bytes = new byte[bytes.Length];
                bytes.CopyTo(this.m_bytes, 0);
                this.CreateReport();
            }
        }

        /// <summary>
        /// Appends one generated sheet. The checks run in order, so a closed book reports
        /// errStartOut before any parameter error. The design sheet named strSheetName, or sheet 0
        /// of a created book, is copied to the end of the book and becomes the current sheet. The
        /// SheetData entry is added before the sheet lookup, so it stays in the list even when the
        /// sheet is not found.
        /// </summary>
        internal void PageBegin(string strSheetName, string strPage)
        {
            if (!this.m_bOpen)
            {
                this.SetError(xlErrorNo.errStartOut);
            }
            else if (this.m_bBegin)
            {
                this.SetError(xlErrorNo.errBeginEnd);
            }
            else if ((strSheetName == null) || (strSheetName.Length == 0))
            {
                this.SetError(xlErrorNo.errParam);
            }
            else if ((strPage == null) || (strPage.Length == 0))
            {
                this.SetError(xlErrorNo.errParam);
            }
            else if (!this.m_bStart)
            {
                this.SetError(xlErrorNo.errStart);
            }
            else
            {
                // Per-sheet block state is reset so PageStart, PageNext and PageEnd start from an
                // empty output sheet.
                this.m_nRowIndex = this.m_nStartRow = this.m_nStartPage = 0;
                this.m_nRowCount = -1;
                this.m_nSheetNo = 0;
                this.m_nSNPage = 0;
                this.m_nPage = 0;
                // FromTo parses the page range text; its Total is the number of pages that range
                // covers.
                FromTo to = new FromTo(strPage);
                int total = to.Total;
                // PageNext adds this page's count again for each later block that ends in a break.
                this.m_nPage = total;
                this.m_nMaxPage += total;
                SheetData data = new SheetData();
                // The sheet count is incremented inside the call. A string ignores the # format
                // and an int gets plain digits, so "Sales" as the third sheet becomes "Sales (3)".
                data.strSheetName = string.Format("{0:#} ({1:#})", strSheetName, this.m_nSheetCount += 1);
                data.strPage = strPage;
                data.nPageCount = total;
                this.m_FileData.nPageCount += total;
                this.m_FileData.alSheetData.Add(data);
                this.m_XlsView.InitViewData(false);
                // The current sheet count is where the copy lands, so the new sheet's index equals
                // this count.
                int sheetCount = this.m_XlsCrtR.SheetCount;
                if (this.m_bUseDesignFile)
                {
                    this.m_nSheetNo = this.m_XlsCrtR.SheetNo2(strSheetName);
                    if (this.m_nSheetNo < 0)
                    {
                        // A missing design sheet ends the whole report: the book closes unsaved
                        // and later calls fail with errStartOut.
                        this.SetError(xlErrorNo.errNotSheet);
                        this.m_XlsCrtR.CloseBook(false);
                        this.m_bOpen = false;
                        this.m_bBegin = false;
                    }
                    else
                    {
                        this.m_XlsCrtR.CopySheet(this.m_nSheetNo, sheetCount, "");
                        this.m_XlsCrtR.SheetNo = this.m_nSheetNo = sheetCount;
                        this.m_bBegin = true;
                    }
                }
                else
                {
                    this.m_XlsCrtR.CopySheet(0, sheetCount, "");
                    this.m_XlsCrtR.SheetNo = this.m_nSheetNo = sheetCount;
                    this.m_bBegin = true;
                }
            }
        }

        /// <summary>
        /// Opens a row block. On the first block it makes two copies of the template after it:
        /// index +1 as the scratch sheet and index +2 as the output sheet. Later blocks delete the
        /// old scratch sheet and copy a fresh one from the template, so each block starts from the
        /// design rows. Writes then go to the scratch sheet. The call is ignored while a block is
        /// already open.
        /// </summary>
        internal void PageStart(int nRowNo, int nRowCount)
        {
            if (!this.m_bUseStartNext)
            {
                this.m_nStartRow = nRowNo - 1;
                this.m_nRowCount = nRowCount;
                if (this.m_nRowIndex != 0)
                {
                    // Deleting index +1 moves the output sheet down to +1 until the new copy below
                    // pushes it back to +2.
                    this.m_XlsCrtR.DelSheet(this.m_nSheetNo + 1, 1);
                }
                this.m_XlsCrtR.CopySheet(this.m_nSheetNo, this.m_nSheetNo + 1, "");
                if (this.m_nRowIndex == 0)
                {
                    this.m_XlsCrtR.CopySheet(this.m_nSheetNo, this.m_nSheetNo + 2, "");
                }
                this.m_XlsCrtR.SheetNo = this.m_nSheetNo + 1;
                this.m_nStartPage++;
                this.m_bUseStartNext = true;
            }
        }

        /// <summary>
        /// Places the open block: rows from m_nStartRow of the scratch sheet are copied onto the
        /// output sheet at m_nRowIndex. For example, a start row of 5 and a count of 10 with the
        /// index at 0 move rows 4 to 13 to rows 0 to 9, leaving the index at 10. When bBreak is
        /// set, a page break goes at the new index and the sheet's page count becomes the number of
        /// breaks so far. The call does nothing unless PageStart opened a block.
        /// </summary>
        internal void PageNext(bool bBreak)
        {
            if (this.m_bUseStartNext)
            {
                bool firstBlock = (this.m_nRowIndex == 0);
                this.m_XlsCrtR.SheetNo = this.m_nSheetNo + 1;
                int rowCount = this.m_nRowCount;
                if (rowCount == -1)
                {
                    // With no explicit count, the used area's height plus one is taken, so a
                    // height of 29 copies 30 rows.
                    rowCount = this.m_XlsCrtR.MaxArea(global::XlsCrtR.xlPoint.pxlNowValue).Height + 1;
                }
                this.m_XlsCrtR.RowCopyEx(this.m_nSheetNo + 2, this.m_nStartRow, this.m_nRowIndex, rowCount);
                if (this.m_XlsCrtR.ErrorNo != global::XlsCrtR.xlErrorNo.errNoError)
                {
                    // On a failed copy the block stays open and the row index is unchanged.
                    this.SetError(xlErrorNo.errLocate);
                }
                else
                {
                    this.m_nRowIndex += rowCount;
                    if (bBreak)
                    {
                        this.m_XlsCrtR.SheetNo = this.m_nSheetNo + 2;
                        this.m_XlsCrtR.Pos(0, this.m_nRowIndex).Break = true;
                        // With a range total of 2 and three breaking blocks, PageBegin adds 2 and
                        // the second and third blocks add 2 each, 6 in all.
                        if (!firstBlock)
                        {
                            this.m_nMaxPage += this.m_nPage;
                        }
                        this.m_nSNPage++;
                        SheetData data = (SheetData) this.m_FileData.alSheetData[this.m_nSheetCount - 1];
                        data.nPageCount = this.m_nSNPage;
                        this.m_FileData.alSheetData[this.m_nSheetCount - 1] = data;
                    }
                    // The output sheet becomes current, so cell writes outside a block land on the
                    // assembled rows.
                    this.m_XlsCrtR.SheetNo = this.m_nSheetNo + 2;
                    this.m_bUseStartNext = false;
                }
            }
        }

        /// <summary>
        /// Closes the current sheet. An open block is placed first with a break. If any block was
        /// copied, the template copy and the scratch sheet are deleted so the output sheet moves to
        /// m_nSheetNo and takes the stored name. The page text becomes "1" for a single block
        /// without row breaks. Otherwise the block count is multiplied by the row breaks plus one,
        /// so 3 blocks with 2 breaks give "1-9". Without blocks, the template copy itself is the
        /// sheet and keeps its original range.
        /// </summary>
        internal void PageEnd()
        {
            if (this.m_bUseStartNext)
            {
                this.PageNext(true);
            }
            if (this.m_nRowIndex != 0)
            {
                SheetData data = (SheetData) this.m_FileData.alSheetData[this.m_nSheetCount - 1];
                this.m_XlsCrtR.SheetNo = this.m_nSheetNo;
                this.m_XlsCrtR.DelSheet(this.m_nSheetNo, 2);
                this.m_XlsCrtR.SheetName = data.strSheetName;
                int rowBreaks = 0;
                int columnBreaks = 0;
                this.m_XlsCrtR.GetBreakCnt(ref rowBreaks, ref columnBreaks);
                if ((this.m_nStartPage == 1) && (rowBreaks == 0))
                {
                    data.strPage = string.Format("{0:#}", this.m_nStartPage);
                }
                else
                {
                    this.m_nStartPage *= rowBreaks + 1;
                    data.strPage = string.Format("1-{0:#}", this.m_nStartPage);
                }
                this.m_FileData.alSheetData[this.m_nSheetCount - 1] = data;
            }
            this.m_bBegin = false;
        }

        /// <summary>
        /// Before a PDF is written this returns the running estimate; afterwards it returns the
        /// count the view reported.
        /// </summary>
        internal int GetTotalPage()
        {
            if (this.m_nTotalPage == 0)
            {
                return this.m_nMaxPage;
            }
            return this.m_nTotalPage;
        }

        /// <summary>
        /// Renames the most recently begun sheet, so at least one PageBegin must have run. A
        /// rejected name only sets errParam and leaves the stored name as it was.
        /// </summary>
        internal void SetPageName(string strPageName)
        {
            // The name must be under 32 characters, must not contain \ / : [ ] ? *, and
            // must not match an existing sheet. These are the same rules spreadsheet sheet names
            // follow.
            if (strPageName.Length >= 32)
            {
                this.SetError(xlErrorNo.errParam);
            }
            else
            {
                for (int i = 0; i < strPageName.Length; i++)
                {
                    char ch = strPageName[i];
                    if ((ch == '\\') || (ch == '/') || (ch == ':') || (ch == '[') || (ch == ']') || (ch == '?') || (ch == '*'))
                    {
                        this.SetError(xlErrorNo.errParam);
                        return;
                    }
                }
                // Any sheet already in the book, including design sheets that Out later deletes,
                // blocks the name.
                if (this.m_XlsCrtR.SheetNo2(strPageName) >= 0)
                {
                    this.SetError(xlErrorNo.errParam);
                }
                else
                {
                    SheetData data = (SheetData) this.m_FileData.alSheetData[this.m_nSheetCount - 1];
                    data.strSheetName = strPageName;
                    this.m_FileData.alSheetData[this.m_nSheetCount - 1] = data;
                }
            }
        }

        /// <summary>
        /// Creates or truncates the target file and writes the report into it. A bad path gives
        /// errInvalidFileName and any other creation failure gives errSaveAbort.
        /// </summary>
        internal void OutFile(string strFileName)
        {
            if ((strFileName == null) || (strFileName.Length == 0))
            {
                this.SetError(xlErrorNo.errSaveAbort);
            }
            else
            {
                FileStream strm;
                try
                {
                    strm = new FileStream(strFileName, FileMode.Create);
                }
                catch (ArgumentException)
                {
                    // Invalid as a File-Name, Etc...
                    this.SetError(xlErrorNo.errInvalidFileName);
                    return;
                }
                catch
                {
                    // Creation Fail...
                    this.SetError(xlErrorNo.errSaveAbort);
                    return;
                }
                this.OutFile(strm);
                strm.Close();
            }
        }

        /// <summary>
        /// Copies the saved work file byte for byte into strm, so it needs Out to have saved the
        /// book first. An empty sheet list or a null stream gives errSaveAbort. Success clears the
        /// error code.
        /// </summary>
        internal void OutFile(Stream strm)
        {
            if ((this.m_FileData.alSheetData.Count == 0) || (strm == null))
            {
                this.SetError(xlErrorNo.errSaveAbort);
            }
            else
            {
                FileStream stream = null;
                try
                {
                    stream = new FileStream(this.m_FileData.strFileName, FileMode.Open);
                    byte[] buffer = new byte[stream.Length];
                    stream.Read(buffer, 0, (int) stream.Length);
                    strm.Write(buffer, 0, (int) stream.Length);
                }
                catch (ArgumentException)
                {
                    // Invalid as a File-Name, Etc...
                    this.SetError(xlErrorNo.errInvalidFileName);
                    return;
                }
                catch
                {
                    this.SetError(xlErrorNo.errSaveAbort);
                    return;
                }
                finally
                {
                    // The work file is closed on every path, also when writing to strm throws.
                    if (stream != null)
                    {
                        stream.Close();
                    }
                }
                this.SetError(xlErrorNo.errNoError);
            }
        }

        /// <summary>
        /// Same file handling as OutFile, but the stream is filled by the PDF writer; a failing
        /// close also sets errSaveAbort.
        /// </summary>
        internal void OutPDF(string strFileName)
        {
            if ((strFileName == null) || (strFileName.Length == 0))
            {
                this.SetError(xlErrorNo.errSaveAbort);
            }
            else
            {
                FileStream strm;
                try
                {
                    strm = new FileStream(strFileName, FileMode.Create);
                }
                catch (ArgumentException)
                {
                    // Invalid as a File-Name, Etc...
                    this.SetError(xlErrorNo.errInvalidFileName);
                    return;
                }
                catch
                {
                    // Creation Fail...
                    this.SetError(xlErrorNo.errSaveAbort);
                    return;
                }
                this.OutPDF(strm);
                try
                {
                    strm.Close();
                }
                catch
                {
                    // Closing - Fail...
                    this.SetError(xlErrorNo.errSaveAbort);
                }
            }
        }

        /// <summary>
        /// Loads the view data once, writes every generated sheet as PDF and, on success, records
        /// the view's total page count for GetTotalPage. A null stream gives errSaveAbort and an
        /// empty report gives errStartOut.
        /// </summary>
        internal void OutPDF(Stream strm)
        {
            if (strm == null)
            {
                this.SetError(xlErrorNo.errSaveAbort);
            }
            else if (this.m_FileData.alSheetData.Count == 0)
            {
                this.SetError(xlErrorNo.errStartOut);
            }
            else
            {
                this.SetViewData();
                xlErrorNo nErrorNo = this.m_XlsView.ViewSavePDF(strm, this.m_nSheetCount);
                if (nErrorNo != xlErrorNo.errNoError)
                {
                    this.SetError(nErrorNo);
                }
                else
                {
                    this.m_nTotalPage = this.m_XlsView.GetAllPage();
                    this.SetError(xlErrorNo.errNoError);
                }
            }
        }

        /// <summary>
        /// Drops the report: the work file is deleted, the book closed unsaved and the view data
        /// marked for reload.
        /// </summary>
        internal void OutCancel()
        {
            this.ClearReport();
            this.GetWorkFile(false);
            this.m_bSetViewData = this.m_bPreView = false;
        }

        /// <summary>
        /// Gives the helper classes direct access to the engine.
        /// </summary>
        internal XlsCrt XlsCrtR
        {
            get
            {
                return this.m_XlsCrtR;
            }
        }

        internal bool DoubleMode
        {
            get
            {
                return this.m_bDoubleMode;
            }
            set
            {
                this.m_bDoubleMode = value;
            }
        }

        internal xlScaleMode CanvasScale
        {
            get
            {
                return this.m_nScaleMode;
            }
            set
            {
                this.m_nScaleMode = value;
            }
        }

        internal bool ProgressDialog
        {
            get
            {
                return this.m_bProgressDialog;
            }
            set
            {
                this.m_bProgressDialog = value;
            }
        }

        internal bool OverFit
        {
            get
            {
                return this.m_bOverFit;
            }
            set
            {
                this.m_bOverFit = value;
            }
        }

        internal string KeyWord
        {
            get
            {
                return this.m_strKeyWord;
            }
            set
            {
                this.m_strKeyWord = value;
            }
        }

        internal int DefaultSheet
        {
            get
            {
                return this.m_nDefaultSheet;
            }
            set
            {
                this.m_nDefaultSheet = value;
            }
        }

        internal string DefaultCell
        {
            get
            {
                return this.m_strDefaultCell;
            }
            set
            {
                this.m_strDefaultCell = value;
            }
        }

        /// <summary>
        /// The PDF settings below are passed straight to the view and only take effect on the next
        /// OutPDF.
        /// </summary>
        internal string PDFTitle
        {
            set
            {
                this.m_XlsView.PDFTitle = value;
            }
        }

        internal string PDFAuthor
        {
            set
            {
                this.m_XlsView.PDFAuthor = value;
            }
        }

        internal string PDFSubject
        {
            set
            {
                this.m_XlsView.PDFSubject = value;
            }
        }

        internal string PDFCreator
        {
            set
            {
                this.m_XlsView.PDFCreator = value;
            }
        }

        internal string PDFProducer
        {
            set
            {
                this.m_XlsView.PDFProducer = value;
            }
        }

        internal xlImageType PDFImageType
        {
            set
            {
                this.m_XlsView.PDFImageType = value;
            }
        }

        internal string[] PDFEmbedFonts
        {
            set
            {
                this.m_XlsView.PDFEmbedFonts = value;
            }
        }

        internal int PDFQuality
        {
            set
            {
                this.m_XlsView.PDFQuality = value;
            }
        }

        internal bool PDFIsReplaceYenSign
        {
            set
            {
                this.m_XlsView.PDFIsReplaceYenSign = value;
            }
        }

        internal bool PDFIsLegacyFontStyle
        {
            set
            {
                this.m_XlsView.PDFIsLegacyFontStyle = value;
            }
        }

        internal string OwnerPassword
        {
            set
            {
                this.m_XlsView.OwnerPassword = value;
            }
        }

        internal string UserPassword
        {
            set
            {
                this.m_XlsView.UserPassword = value;
            }
        }

        internal xlPDFEncryptionType PDFEncryptionType
        {
            set
            {
                this.m_XlsView.PDFEncryptionType = value;
            }
        }

        internal xlPDFPermit PDFPermit
        {
            set
            {
                this.m_XlsView.PDFPermit = value;
            }
        }

        /// <summary>
        /// Copied to the engine by CreateReport, so it must be set before a Start call to affect
        /// that report.
        /// </summary>
        internal xlVarInsertMode VarInsertMode
        {
            set
            {
                this.m_nInsertMode = value;
            }
        }

        /// <summary>
        /// True while a PageStart block is open and not yet placed by PageNext.
        /// </summary>
        internal bool IsInStartNext()
        {
            return this.m_bUseStartNext;
        }

        internal FileData GetFileData()
        {
            return this.m_FileData;
        }

        internal string GetPrinterName()
        {
            return this.m_XlsView.GetSelectedPrinter();
        }

        /// <summary>
        /// Distance between the scratch block rows and their place on the output sheet. With a
        /// start row of 4 and the index at 20, the offset is 16.
        /// </summary>
        internal int GetRowOffset()
        {
            return (this.m_nRowIndex - this.m_nStartRow);
        }

        /// <summary>
        /// The argument is not read; the method closes the book and clears all open, begin and
        /// block flags.
        /// </summary>
        private void GetWorkFile(bool bDelete)
        {
            // A discarded report closes the engine's book unsaved, so that the next Start can
            // begin pages again.
            if (this.m_bOpen)
            {
                this.m_XlsCrtR.CloseBook(false);
            }
            this.m_bOpen = this.m_bBegin = this.m_bUseStartNext = false;
        }

        /// <summary>
        /// Deletes the work file and empties the sheet list. A failed delete, for example when no
        /// file name is set yet, is ignored. The embedded bytes and flag are dropped too.
        /// </summary>
        private void ClearReport()
        {
            try
            {
                File.Delete(this.m_FileData.strFileName);
            }
            catch
            {
            }

            this.m_FileData.strFileName = "";
            this.m_FileData.alSheetData.Clear();
            this.m_FileData.nPageCount = 0;
            this.m_bytes = null;
            this.m_bEmbed = false;
        }

        /// <summary>
        /// Resets the view, page totals, error state and sheet count for a new report; the sheet
        /// list itself is cleared by ClearReport.
        /// </summary>
        private void InitReport()
        {
            this.m_bSetViewData = this.m_bPreView = false;
            this.m_XlsView.InitViewData(true);
            this.m_nMaxPage = 0;
            this.m_nTotalPage = 0;
            this.m_nErrorNo = xlErrorNo.errNoError;
            this.m_strErrorMessage = "";
            this.m_nSheetCount = 0;
        }

        /// <summary>
        /// Creates the work file, then opens or creates the book into it. A book reporting version
        /// 0 is closed with errVersion and the report stays closed. On success, m_nSrcSheetCount
        /// records the sheets Out must later delete, and m_bOpen lets PageBegin run.
        /// </summary>
        private void CreateReport()
        {
            try
            {
                StringBuilder sbTempFileName = new StringBuilder(m_nMaxPath);
                string strPathName = this.m_strTempPath;
                if (this.m_strTempPath.Length == 0)
                {
                    strPathName = Path.GetTempPath();
                }
                // An empty prefix and a unique value of zero make the API create the file itself
                // and return its full name. The buffer is sized to the 260-character path limit.
                // A zero return means the call failed, for example on a missing or read-only
                // folder, and the same fallback is used as when the call throws.
                this.m_FileData.strFileName = (GetTempFileName(strPathName, "", 0, sbTempFileName) == 0) ? Path.GetTempFileName() : sbTempFileName.ToString();
            }
            catch
            {
                // This is the fallback when the native call throws or fails. The framework method
                // also creates a zero-byte file in the user temp folder.
                this.m_FileData.strFileName = Path.GetTempFileName();
            }
            if (this.m_bUseDesignFile)
            {
                // Keyword and insert mode must reach the engine before the book is opened.
                this.m_XlsCrtR.KeyWord = this.m_strKeyWord;
                this.m_XlsCrtR.VarInsertMode = (XlsCrtR.xlVarInsertMode)this.m_nInsertMode;
                if (!this.m_bEmbed)
                {
                    this.m_XlsCrtR.OpenBook(this.m_FileData.strFileName, this.m_strFileName);
                }
                else
                {
                    this.m_XlsCrtR.OpenBookEmbed(this.m_FileData.strFileName, this.m_bytes);
                }
                if (this.m_XlsCrtR.ErrorNo != global::XlsCrtR.xlErrorNo.errNoError)
                {
                    this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
                }
                else
                {
                    int nVersion = 0;
                    this.m_XlsCrtR.GetVersion(ref nVersion);
                    if (nVersion == 0)
                    {
                        this.SetError(xlErrorNo.errVersion);
                        this.m_XlsCrtR.CloseBook(false);
                    }
                    else
                    {
                        this.m_nVersion = (xlVersion)nVersion;
                        this.m_nSrcSheetCount = this.m_XlsCrtR.SheetCount;
                        this.m_bOpen = true;
                    }
                }
            }
            else
            {
                XlsCrtR.xlVersion version = (XlsCrtR.xlVersion)this.m_nVersion;
                this.m_XlsCrtR.CreateBook(this.m_FileData.strFileName, 1, version);
                if (this.m_XlsCrtR.ErrorNo != global::XlsCrtR.xlErrorNo.errNoError)
                {
                    this.SetError((xlErrorNo)this.m_XlsCrtR.ErrorNo);
                }
                else
                {
                    this.m_nSrcSheetCount = this.m_XlsCrtR.SheetCount;
                    this.m_bOpen = true;
                }
            }
        }

        /// <summary>
        /// Runs once per report: it hands the view every sheet's name and page range from the work
        /// file, then reads back the page count the view computed for each sheet into
        /// nRealPageCount.
        /// </summary>
        private void SetViewData()
        {
            if (!this.m_bSetViewData)
            {
                string strFileName = this.m_FileData.strFileName;
                this.m_XlsView.InitData();
                for (int i = 0; i < this.m_nSheetCount; i++)
                {
                    SheetData data = (SheetData)this.m_FileData.alSheetData[i];
                    this.m_XlsView.SetData(strFileName, data.strSheetName, i, data.strPage);
                }
                this.m_XlsView.TermData(true);

                for (int j = 0; j < this.m_nSheetCount; j++)
                {
                    SheetData data2 = (SheetData)this.m_FileData.alSheetData[j];
                    data2.nRealPageCount = this.m_XlsView.GetPageCount(j);
                    this.m_FileData.alSheetData[j] = data2;
                }
                this.m_bSetViewData = true;
            }
        }

        /// <summary>
        /// Stores the code even when it is errNoError, so a success clears the earlier error, but
        /// only nonzero codes raise Error.
        /// </summary>
        internal void SetError(xlErrorNo nErrorNo)
        {
            this.m_nErrorNo = nErrorNo;
            if (this.m_nErrorNo != xlErrorNo.errNoError)
            {
                XlsReportEventArgs e = new XlsReportEventArgs(this.m_nErrorNo);
                this.OnError(e);
            }
        }

        /// <summary>
        /// Returns true when output should stop. Without the dialog, the Progress handler decides
        /// through its Stop flag. With the dialog, the form shows the count, and DoEvents lets it
        /// process input so its state can report a stop request.
        /// </summary>
        internal bool SetProgress(xlProgressType nType, int nCount, int nTotal)
        {
            bool stop = false;
            if (!this.m_bProgressDialog)
            {
                XlsReportProgressArgs e = new XlsReportProgressArgs(nType, nCount, nTotal, stop);
                this.OnProgress(e);
                return e.Stop;
            }

            this.m_Progress.SetPage(nTotal, nCount);
            if (this.m_Progress.GetState())
            {
                stop = true;
            }
            System.Windows.Forms.Application.DoEvents();
            return stop;
        }
    }
}
