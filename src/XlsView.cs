// A plain stand-in for a full renderer: it lays out the cells' text of each page sheet on A4
// pages and writes them as a PDF with PDFsharp. No pictures, borders or fonts of the book are
// drawn; the image type, quality, embedded fonts, yen sign and legacy font style settings are
// kept only.
namespace VBReport
{
    using System.Collections.Generic;
    using System.IO;
    using NPOI.SS.UserModel;
    using PdfSharp.Drawing;
    using PdfSharp.Fonts;
    using PdfSharp.Pdf;
    using PdfSharp.Pdf.Security;

    /// <summary>
    /// Holds the page layout of a report for PDF output. SetData registers page sheets by index.
    /// TermData reads the work file and lays out each registered sheet as text pages. GetPageCount
    /// and GetAllPage count those pages, and ViewSavePDF draws them. The PDF settings wait in
    /// fields until a save reads them.
    /// </summary>
    internal class XlsView
    {
        // A4 and its margin, in points.
        private const double m_dWidth = 595;
        private const double m_dHeight = 842;
        private const double m_dMargin = 36;
        private XlsReport m_XlsReport;
        /// <summary>
        /// Overwritten by each SetData; TermData reads the work file from this path.
        /// </summary>
        private string m_strFileName;
        /// <summary>
        /// Sheet names by position. That position is the sheet index stored in each ViewPage's
        /// nSheet and asked for by GetPageCount.
        /// </summary>
        private List<string> m_alSheet;
        /// <summary>
        /// Pages in layout order, sheet by sheet. TermData rebuilds the list on each call.
        /// </summary>
        private List<ViewPage> m_alPage;
        private string m_strTitle;
        private string m_strAuthor;
        private string m_strSubject;
        private string m_strCreator;
        private string m_strProducer;
        private string m_strOwnerPassword;
        private string m_strUserPassword;
        private xlPDFEncryptionType m_nEncryptionType;
        private xlPDFPermit m_nPermit;
        private xlImageType m_nImageType;
        private string[] m_strEmbedFonts;
        private int m_nQuality;
        private bool m_bReplaceYenSign;
        private bool m_bLegacyFontStyle;

        internal XlsView(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
            this.m_alSheet = new List<string>();
            this.m_alPage = new List<ViewPage>();
            // The strings start empty, not null, because ViewSavePDF reads the password lengths
            // and passes the information strings straight to PDFsharp.
            this.m_strTitle = this.m_strAuthor = this.m_strSubject = this.m_strCreator = this.m_strProducer = "";
            this.m_strOwnerPassword = this.m_strUserPassword = "";
            // All four permissions (15) are granted by default; they take effect only when a
            // password is set.
            this.m_nPermit = xlPDFPermit.ppPrint | xlPDFPermit.ppModify | xlPDFPermit.ppCopy | xlPDFPermit.ppAnnotate;
        }

        internal string PDFTitle
        {
            set
            {
                this.m_strTitle = value;
            }
        }

        internal string PDFAuthor
        {
            set
            {
                this.m_strAuthor = value;
            }
        }

        internal string PDFSubject
        {
            set
            {
                this.m_strSubject = value;
            }
        }

        internal string PDFCreator
        {
            set
            {
                this.m_strCreator = value;
            }
        }

        internal string PDFProducer
        {
            set
            {
                this.m_strProducer = value;
            }
        }

        internal string OwnerPassword
        {
            set
            {
                this.m_strOwnerPassword = value;
            }
        }

        internal string UserPassword
        {
            set
            {
                this.m_strUserPassword = value;
            }
        }

        internal xlPDFEncryptionType PDFEncryptionType
        {
            set
            {
                this.m_nEncryptionType = value;
            }
        }

        internal xlPDFPermit PDFPermit
        {
            set
            {
                this.m_nPermit = value;
            }
        }

        internal xlImageType PDFImageType
        {
            set
            {
                this.m_nImageType = value;
            }
        }

        internal string[] PDFEmbedFonts
        {
            set
            {
                this.m_strEmbedFonts = value;
            }
        }

        internal int PDFQuality
        {
            set
            {
                this.m_nQuality = value;
            }
        }

        internal bool PDFIsReplaceYenSign
        {
            set
            {
                this.m_bReplaceYenSign = value;
            }
        }

        internal bool PDFIsLegacyFontStyle
        {
            set
            {
                this.m_bLegacyFontStyle = value;
            }
        }

        /// <summary>
        /// Clears the layout; bAll clears the registered sheets too.
        /// </summary>
        internal void InitViewData(bool bAll)
        {
            this.m_alPage.Clear();
            if (bAll)
            {
                this.m_alSheet.Clear();
            }
        }

        internal void InitData()
        {
            this.InitViewData(true);
        }

        /// <summary>
        /// The last call's strFileName is used for every sheet. An nIndex from 0 to the current
        /// count inserts the name there and moves later names up by one. Any other index makes
        /// List.Insert throw ArgumentOutOfRangeException.
        /// </summary>
        internal void SetData(string strFileName, string strSheetName, int nIndex, string strPage)
        {
            this.m_strFileName = strFileName;
            this.m_alSheet.Insert(nIndex, strSheetName);
        }

        /// <summary>
        /// Lays out the registered sheets of the work file on A4 pages: each cell's text as its
        /// format shows it, at its column and row, and a new page at a row break or when the page
        /// is full. A work file that cannot be read gives no pages.
        /// </summary>
        internal void TermData(bool bEnd)
        {
            // The old layout is dropped first, so a read that fails leaves no stale pages behind.
            this.m_alPage.Clear();
            try
            {
                // The whole file is read into memory, so the work file is closed again before NPOI
                // parses it.
                IWorkbook book = WorkbookFactory.Create(new MemoryStream(File.ReadAllBytes(this.m_strFileName)));
                DataFormatter formatter = new DataFormatter();
                // With the evaluator, FormatCellValue shows a formula's computed result rather
                // than the formula text.
                IFormulaEvaluator evaluator = book.GetCreationHelper().CreateFormulaEvaluator();
                for (int i = 0; i < this.m_alSheet.Count; i++)
                {
                    // A name the book lacks gives null here. The exception that follows lands in
                    // the catch and leaves no pages.
                    ISheet sheet = book.GetSheet(this.m_alSheet[i]);
                    // Each sheet opens a fresh page before its rows are read, so every registered
                    // sheet that is read yields at least one page, even an empty one.
                    ViewPage page = this.NewPage(i);
                    double y = m_dMargin;
                    for (int r = 0; r <= sheet.LastRowNum; r++)
                    {
                        IRow row = sheet.GetRow(r);
                        // A row that does not exist still takes the sheet's default height, so
                        // blank rows keep the vertical spacing.
                        double dHeight = (row != null) ? row.HeightInPoints : sheet.DefaultRowHeightInPoints;
                        // A row that would cross the bottom margin at 842 - 36 = 806 starts a new
                        // page, unless nothing has been placed on the page yet, so a row taller
                        // than the printable area is still placed. Example: y = 800 and a 15-point
                        // row give 815 > 806, so the row moves to y = 36 on a new page.
                        if ((y + dHeight > m_dHeight - m_dMargin) && (y > m_dMargin))
                        {
                            page = this.NewPage(i);
                            y = m_dMargin;
                        }
                        double x = m_dMargin;
                        // LastCellNum is one past the last cell and -1 for a row without cells, so
                        // the loop covers each cell index and none for an empty row.
                        for (int c = 0; (row != null) && (c < row.LastCellNum); c++)
                        {
                            // Every column advances x, even one with an empty cell. The width in
                            // 1/256 characters becomes pixels and then points (0.75). Example: a
                            // width of 2048 gives 2048 / 256 × 7 × 0.75 = 42 points.
                            ICell cell = row.GetCell(c);
                            string strText = (cell != null) ? formatter.FormatCellValue(cell, evaluator) : "";
                            if (strText.Length > 0)
                            {
                                // The point is the text baseline, 3 points above the row's bottom
                                // edge. Example: a 15-point row at y = 36 draws at y = 48.
                                page.Add(new KeyValuePair<XPoint, string>(new XPoint(x, y + dHeight - 3), strText));
                            }
                            // A column width is in 1/256 of a character; a character is 7 pixels.
                            x += sheet.GetColumnWidth(c) / 256.0 * 7 * 0.75;
                        }
                        y += dHeight;
                        // A manual row break starts a new page after its row, but not after the
                        // last row, where it would only add an empty page.
                        if (sheet.IsRowBroken(r) && (r < sheet.LastRowNum))
                        {
                            page = this.NewPage(i);
                            y = m_dMargin;
                        }
                    }
                }
            }
            catch
            {
                // An exception at any point also drops the pages already laid out, so the layout
                // is either complete or empty.
                this.m_alPage.Clear();
            }
        }

        /// <summary>
        /// The page joins the layout at once, so pages keep their creation order and carry their
        /// sheet's index.
        /// </summary>
        private ViewPage NewPage(int nSheet)
        {
            ViewPage page = new ViewPage();
            page.nSheet = nSheet;
            this.m_alPage.Add(page);
            return page;
        }

        /// <summary>
        /// Scans the whole layout for pages of sheet nIndex. The result is 0 for an index without
        /// pages or before TermData has run.
        /// </summary>
        internal int GetPageCount(int nIndex)
        {
            return this.m_alPage.FindAll(page => page.nSheet == nIndex).Count;
        }

        /// <summary>
        /// Counts the pages of every sheet, including those that ViewSavePDF leaves out because of
        /// nSheetCount.
        /// </summary>
        internal int GetAllPage()
        {
            return this.m_alPage.Count;
        }

        /// <summary>
        /// Draws the pages of the first nSheetCount sheets with the information and security
        /// settings, and saves the PDF into the stream, which stays open. SetProgress is asked
        /// after each page whether to stop.
        /// </summary>
        internal xlErrorNo ViewSavePDF(Stream strm, int nSheetCount)
        {
            xlErrorNo nErrorNo = xlErrorNo.errNoError;
            // Sheets are indexed from 0, so an nSheetCount of 2 keeps the pages of sheets 0 and 1
            // in layout order. An nSheetCount of 0 or less keeps none, and PDFsharp refuses to
            // save a document without pages, which the catch turns into errSaveAbort.
            List<ViewPage> alPage = this.m_alPage.FindAll(page => page.nSheet < nSheetCount);
            if (this.m_XlsReport.ProgressDialog)
            {
                // The window is stored on the report, so CloseProgress finds it and closes it
                // whether the save ends or fails.
                this.m_XlsReport.m_Progress = new frmProgress();
                this.m_XlsReport.m_Progress.Show();
            }
            try
            {
                // The resolver is global to PDFsharp and is set only if none exists. A resolver
                // installed elsewhere beforehand is kept, and it must then know the IPAGothic
                // face.
                if (GlobalFontSettings.FontResolver == null)
                {
                    GlobalFontSettings.FontResolver = new GothicFontResolver();
                }
                PdfDocument document = new PdfDocument();
                document.Info.Title = this.m_strTitle;
                document.Info.Author = this.m_strAuthor;
                document.Info.Subject = this.m_strSubject;
                document.Info.Creator = this.m_strCreator;
                document.Info.Elements.SetString("/Producer", this.m_strProducer);
                // Without a password the document is written unencrypted, and the encryption type
                // and permissions are not applied.
                if ((this.m_strOwnerPassword.Length > 0) || (this.m_strUserPassword.Length > 0))
                {
                    PdfSecuritySettings security = document.SecuritySettings;
                    security.OwnerPassword = this.m_strOwnerPassword;
                    security.UserPassword = this.m_strUserPassword;
                    // The enum's value indexes this array: 0 gives 40-bit RC4, 1 gives 128-bit RC4
                    // and 2 gives AES. A value outside 0 to 2 throws here and ends as
                    // errSaveAbort.
                    document.SecurityHandler.SetEncryption(new PdfDefaultEncryption[] { PdfDefaultEncryption.V2With40Bits, PdfDefaultEncryption.V2With128Bits, PdfDefaultEncryption.V4UsingAES }[(int) this.m_nEncryptionType]);
                    // Each flag bit controls one PDF permission. Example: ppPrint | ppCopy (5)
                    // allows printing and copying but not modifying or annotating.
                    security.PermitPrint = (this.m_nPermit & xlPDFPermit.ppPrint) != 0;
                    security.PermitModifyDocument = (this.m_nPermit & xlPDFPermit.ppModify) != 0;
                    security.PermitExtractContent = (this.m_nPermit & xlPDFPermit.ppCopy) != 0;
                    security.PermitAnnotations = (this.m_nPermit & xlPDFPermit.ppAnnotate) != 0;
                }
                // One 9-point font serves every cell, and the resolver maps every family to the
                // same face.
                XFont font = new XFont(GothicFontResolver.strFace, 9);
                // The loop ends after the page on which a stop was asked. The pages drawn so far
                // are then discarded, not saved.
                for (int i = 0; (i < alPage.Count) && (nErrorNo == xlErrorNo.errNoError); i++)
                {
                    PdfPage pdfPage = document.AddPage();
                    pdfPage.Width = XUnit.FromPoint(m_dWidth);
                    pdfPage.Height = XUnit.FromPoint(m_dHeight);
                    // The graphics are disposed before the next page is added or the document is
                    // saved, so each page's drawing is finished first.
                    using (XGraphics graphics = XGraphics.FromPdfPage(pdfPage))
                    {
                        foreach (KeyValuePair<XPoint, string> text in alPage[i])
                        {
                            graphics.DrawString(text.Value, font, XBrushes.Black, text.Key);
                        }
                    }
                    // SetProgress receives the number of pages drawn so far, from 1 to the total.
                    // A true result ends the save with errSaveStop.
                    if (this.m_XlsReport.SetProgress(xlProgressType.ptSavePDF, i + 1, alPage.Count))
                    {
                        nErrorNo = xlErrorNo.errSaveStop;
                    }
                }
                // Only a save that ran to the end writes to the stream; a stopped save leaves the
                // stream untouched.
                if (nErrorNo == xlErrorNo.errNoError)
                {
                    document.Save(strm, false);
                }
            }
            catch
            {
                // Any exception, whether from the font file, the encryption or the writing,
                // becomes errSaveAbort.
                nErrorNo = xlErrorNo.errSaveAbort;
            }
            // Reached after both success and failure, so the window is closed either way.
            this.CloseProgress();
            return nErrorNo;
        }

        private void CloseProgress()
        {
            // The field is nulled after closing, so a second call, such as the one from AllClose,
            // does nothing.
            if (this.m_XlsReport.m_Progress != null)
            {
                this.m_XlsReport.m_Progress.Close();
                this.m_XlsReport.m_Progress = null;
            }
        }

        /// <summary>
        /// Closes the progress dialog and lets the layout go.
        /// </summary>
        internal void AllClose()
        {
            this.CloseProgress();
            this.InitViewData(true);
        }

        /// <summary>
        /// This renderer prints nothing, so no printer is selected.
        /// </summary>
        internal string GetSelectedPrinter()
        {
            return "";
        }

        /// <summary>
        /// One page: each cell's text at its baseline point.
        /// </summary>
        private class ViewPage : List<KeyValuePair<XPoint, string>>
        {
            /// <summary>
            /// Index into the registered sheet list of the sheet this page came from.
            /// </summary>
            internal int nSheet;
        }

        /// <summary>
        /// Gives PDFsharp the IPA Gothic TrueType file for every face; it draws Japanese and
        /// Latin text.
        /// </summary>
        private class GothicFontResolver : IFontResolver
        {
            internal const string strFace = "IPAGothic";

            /// <summary>
            /// Bold and italic are ignored: every request gets the one face, regular and upright.
            /// </summary>
            public FontResolverInfo ResolveTypeface(string familyName, bool bold, bool italic)
            {
                return new FontResolverInfo(strFace);
            }

            public byte[] GetFont(string faceName)
            {
                // The font comes from this fixed path. If the file is absent, the exception
                // reaches ViewSavePDF's catch and the save ends in errSaveAbort.
                return File.ReadAllBytes("/usr/share/fonts/opentype/ipafont-gothic/ipag.ttf");
            }
        }
    }
}
