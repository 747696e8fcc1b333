/*
 * Exercises XlsReport end to end: each test picks a design source (a design file, embedded bytes
 * or a blank book), begins a page on a named sheet, fills cells by variable name or by position,
 * then writes the result and reads it back through NPOI. Design builds the input books and reads
 * cells from the output. The required call order is Start, then Page.Begin, then cell values, then
 * Out.File. Each output sheet is named after the design sheet with the page id in parentheses.
 * ErrorNo is checked after calls to show which step failed.
 */
namespace VBReport.Tests
{
    using System.IO;
    using NPOI.SS.UserModel;
    using Xunit;

    public class ReportTests
    {
        /// <summary>
        /// Runs once per value of the flag passed to Design.File, so the same assertions cover both
        /// kinds of design book.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void DesignFileFillsOnePageSheet(bool bXlsx)
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                // A1 and B2 both hold **Name, so one Cell call must fill both places.
                report.FileName = Design.File(bXlsx, "A1=**Name", "B2=**Name", "C3=**Price");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                report.Cell("**Name").Value = "山田";
                report.Cell("**Price").Value = 120;
                report.Page.End();
                report.Out.File(strOut);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
            }
            IWorkbook book = Design.Read(strOut);
            Assert.Equal(1, book.NumberOfSheets);
            ISheet sheet = book.GetSheet("Sheet1 (1)");
            Assert.Equal("山田", Design.Text(sheet, "A1"));
            Assert.Equal("山田", Design.Text(sheet, "B2"));
            // Row and cell indexes are zero-based, so (2, 2) is C3, and the value stays numeric
            // rather than text.
            Assert.Equal(120.0, sheet.GetRow(2).GetCell(2).NumericCellValue);
        }

        [Fact]
        public void EmbeddedDesignWritesToStream()
        {
            MemoryStream stream = new MemoryStream();
            using (XlsReport report = new XlsReport())
            {
                // A null design sets errEmbedFile, but the same report still accepts a valid byte
                // array afterwards.
                report.Start.Embed(null);
                Assert.Equal(xlErrorNo.errEmbedFile, report.ErrorNo);
                report.Start.Embed(Design.Bytes(true, "B1=**Title"));
                report.Page.Begin("Sheet1", "1");
                report.Cell("**Title").Value = "Embedded";
                report.Out.File(stream);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
            }
            // ToArray copies the whole buffer whatever the stream's position, so the new stream is
            // read from its start.
            IWorkbook book = WorkbookFactory.Create(new MemoryStream(stream.ToArray()));
            Assert.Equal("Embedded", Design.Text(book.GetSheet("Sheet1 (1)"), "B1"));
        }

        [Fact]
        public void BlankBookTakesValuesByPosition()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                report.Start.Create(xlVersion.ver2003);
                report.Page.Begin("Sheet1", "1");
                // Landing in B3 shows the first argument is the column and the second the row,
                // both zero-based.
                report.Pos(1, 2).Value = "x";
                // The four-argument form covers the range A1 to B1, so both cells receive the
                // value.
                report.Pos(0, 0, 1, 0).Value = 5;
                report.Out.File(strOut);
            }
            IWorkbook book = Design.Read(strOut);
            Assert.Equal(1, book.NumberOfSheets);
            ISheet sheet = book.GetSheet("Sheet1 (1)");
            Assert.Equal("x", Design.Text(sheet, "B3"));
            Assert.Equal("5", Design.Text(sheet, "A1"));
            Assert.Equal("5", Design.Text(sheet, "B1"));
        }

        [Fact]
        public void CancelDiscardsAndANewReportBegins()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                // Held from before the report, Out cancels the open page as it stands.
                XlsOut output = report.Out;
                report.FileName = Design.File(false, "A1=**Name");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                report.Cell("**Name").Value = "discarded";
                // After Cancel, File writes nothing and reports errSaveAbort.
                output.Cancel();
                output.File(strOut);
                Assert.Equal(xlErrorNo.errSaveAbort, report.ErrorNo);

                // The aborted report does not block a new Start.File on the same design.
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                report.Cell("**Name").Value = "kept";
                report.Out.File(strOut);
            }
            // Only the second report's value reaches the file.
            Assert.Equal("kept", Design.Text(Design.Read(strOut).GetSheet("Sheet1 (1)"), "A1"));
        }

        [Fact]
        public void ErrorsReachErrorNoMessageAndEvent()
        {
            using (XlsReport report = new XlsReport())
            {
                xlErrorNo nRaised = xlErrorNo.errNoError;
                // The handler keeps the number of the last error raised, so it can be checked
                // apart from ErrorNo.
                report.Error += (sender, e) => nRaised = e.ErrorNo;
                // Without any Start call, Page.Begin reports errStartOut.
                report.Page.Begin("Sheet1", "1");
                Assert.Equal(xlErrorNo.errStartOut, report.ErrorNo);

                report.FileName = Path.Combine(Path.GetTempPath(), "missing-design.xls");
                report.Start.File();
                Assert.Equal(xlErrorNo.errDontOpen, nRaised);
                Assert.Equal("デザインファイルを開けません。", report.ErrorMessage);

                string strNotBook = Path.GetTempFileName();
                File.WriteAllText(strNotBook, "not a book");
                report.FileName = strNotBook;
                // The file exists but is not a workbook, which gives errNotExcel rather than
                // errDontOpen.
                report.Start.File();
                Assert.Equal(xlErrorNo.errNotExcel, report.ErrorNo);

                report.FileName = Design.File(false, "A1=**Name");
                report.Start.File();
                report.Page.Begin("Other", "1");
                Assert.Equal(xlErrorNo.errNotSheet, report.ErrorNo);
                Assert.Equal("指定したシートがありません。", report.ErrorMessage);
                // After a failed Begin, a valid sheet still reports errStartOut, so the report
                // needs a new Start.
                report.Page.Begin("Sheet1", "1");
                Assert.Equal(xlErrorNo.errStartOut, report.ErrorNo);

                report.Start.File();
                // Assigning FileName after Start, even with the same value, makes the next
                // Page.Begin report errStart.
                report.FileName = report.FileName;
                report.Page.Begin("Sheet1", "1");
                Assert.Equal(xlErrorNo.errStart, report.ErrorNo);
            }
        }

        [Fact]
        public void KeyWordChangesTheVariablePrefix()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                // Set before Start.File, the new prefix makes A2's "**Name" plain text that is
                // left unchanged.
                report.Option.KeyWord = "##";
                report.FileName = Design.File(false, "A1=##Name", "A2=**Name");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                report.Cell("##Name").Value = "x";
                report.Out.File(strOut);
            }
            ISheet sheet = Design.Read(strOut).GetSheet("Sheet1 (1)");
            Assert.Equal("x", Design.Text(sheet, "A1"));
            Assert.Equal("**Name", Design.Text(sheet, "A2"));
        }
    }
}
