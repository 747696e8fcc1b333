/*
 * Drives an XlsReport through page layout, sheet naming, row and column editing and position
 * queries, then checks the saved workbook or the report's error number. Each test keeps the same
 * order: load a design, either as a temp file through FileName and Start.File or as bytes through
 * Start.Embed. It then opens a page with Page.Begin, works on it, and closes it with Page.End or
 * saves with Out.File. Design reads the result back. ErrorNo is checked right after the call whose
 * outcome it reflects.
 */
namespace VBReport.Tests
{
    using System.Drawing;
    using System.Linq;
    using System.IO;
    using NPOI.SS.UserModel;
    using Xunit;

    public class PageTests
    {
        [Fact]
        public void BlocksStackWithBreaksAndPagesMakeSheets()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                // Row 1 holds both variables and row 2 a separator, and the asserts expect each
                // item to come out as this two-row pair.
                report.FileName = Design.File(true, "A1=**Item", "B1=**Price", "A2=---");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                for (int i = 0; i < 3; i++)
                {
                    report.Page.Start(1, 2);
                    report.Cell("**Item").Value = "item" + i;
                    report.Cell("**Price").Value = i * 10;
                    report.Page.Next(true);
                }
                report.Page.End();
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                // This is called after Page.End and before the next Page.Begin, and the asserts
                // expect the first page's blocks to start one row down, at A2.
                report.RowInsert(0);
                report.Page.Begin("Sheet1", "1");
                report.Page.End();
                // Four pages: each of the first sheet's three blocks ends in a break, and the
                // second sheet adds one more.
                Assert.Equal(4, report.Page.TotalPage);
                report.Out.File(strOut);
            }
            IWorkbook book = Design.Read(strOut);
            Assert.Equal(2, book.NumberOfSheets);
            ISheet sheet = book.GetSheet("Sheet1 (1)");
            Assert.Equal(new[] { "item0", "---", "item1", "---", "item2", "---" }, new[] { "A2", "A3", "A4", "A5", "A6", "A7" }.Select(s => Design.Text(sheet, s)));
            // B6 holds the third item's price, 2 * 10, read back as text.
            Assert.Equal("20", Design.Text(sheet, "B6"));
            // RowBreaks are zero-based, so 2, 4 and 6 fall after A3, A5 and A7, which puts one
            // break after each separator.
            Assert.Equal(new[] { 2, 4, 6 }, sheet.RowBreaks);
            // The second page was only begun and ended, so its variable text stays as designed.
            Assert.Equal("**Item", Design.Text(book.GetSheet("Sheet1 (2)"), "A1"));
        }

        [Fact]
        public void PageNameRenamesAndRefusesBadNames()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                report.FileName = Design.File(false, "A1=x");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                // Each name is expected to be refused: 32 characters is one over Excel's limit,
                // '/' and '?' are not allowed in sheet names, and "Sheet1" is the design sheet's
                // own name.
                foreach (string strName in new[] { new string('n', 32), "a/b", "a?", "Sheet1" })
                {
                    report.Page.Name = strName;
                    Assert.Equal(xlErrorNo.errParam, report.ErrorNo);
                }
                // 31 characters is the longest name allowed, and it becomes the first saved
                // sheet's name.
                report.Page.Name = new string('n', 31);
                report.Out.File(strOut);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
            }
            Assert.Equal(new string('n', 31), Design.Read(strOut).GetSheetName(0));
        }

        [Fact]
        public void RowsAndColumnsAreEdited()
        {
            string strOut = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                report.FileName = Design.File(true, "A1=r0", "A2=r1", "A3=r2", "A4=r3", "A5=r4", "A8=c0", "B8=c1", "C8=c2", "D8=c3");
                report.Start.File();
                report.Page.Begin("Sheet1", "1");
                // Nothing has been copied yet, so the paste is expected to fail with errPaste.
                report.RowPaste(0);
                Assert.Equal(xlErrorNo.errPaste, report.ErrorNo);
                // Traced on column A, with r0 to r4 in rows 0 to 4 and the c row at 7: the delete
                // gives r0, r2, r3, r4, and inserting two rows at 1 gives r0, "", "", r2, r3, r4
                // with the c row moved to 8.
                report.RowDelete(1);
                report.RowInsert(1, 2);
                // The second copy replaces the first, so row 3 (r2) is what gets pasted, and the
                // paste overwrites row 2 to give r0, "", r2, r2, r3, r4.
                report.RowCopy(0, 1);
                report.RowCopy(3);
                report.RowPaste(2);
                // Clearing rows 4 and 5 empties them in place. Deleting rows 0 and 1 then leaves
                // r2, r2, "", "" and moves the c row from 8 to 6, read back as A7.
                report.RowClear(4, 2);
                report.RowDelete(0, 2);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                // A negative row index is expected to set errDelete.
                report.RowDelete(-1);
                Assert.Equal(xlErrorNo.errDelete, report.ErrorNo);
                report.Page.End();

                // A second page takes the same edits on columns, and row 8 traces like column A
                // above: c0, c1, c2, c3 ends as c2, c2, "", "".
                report.Page.Begin("Sheet1", "1");
                report.ColumnDelete(1);
                report.ColumnInsert(1, 2);
                report.ColumnCopy(0, 1);
                report.ColumnCopy(3);
                report.ColumnPaste(2);
                report.ColumnClear(4);
                report.ColumnDelete(0, 2);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                report.Out.File(strOut);
            }
            IWorkbook book = Design.Read(strOut);
            // The sheets follow page order: index 0 holds the row edits and index 1 the column
            // edits.
            ISheet rows = book.GetSheetAt(0);
            Assert.Equal(new[] { "r2", "r2", "", "", "c0" }, new[] { "A1", "A2", "A3", "A4", "A7" }.Select(s => Design.Text(rows, s)));
            ISheet columns = book.GetSheetAt(1);
            Assert.Equal(new[] { "c2", "c2", "", "" }, new[] { "A8", "B8", "C8", "D8" }.Select(s => Design.Text(columns, s)));
        }

        [Fact]
        public void QueriesFindDataVariablesAndNames()
        {
            using (XlsReport report = new XlsReport())
            {
                report.Start.Embed(Design.Bytes(false, "A1=**Name", "C4=**Name", "B2=data", "E6=", "#Total=$B$2:$C$3"));
                report.Page.Begin("Sheet1", "1");
                // Sizes are (column, row) counted from zero. C4 is (2, 3), the farthest non-empty
                // cell. E6 holds an empty string, so only the area (4, 5) reaches it.
                Assert.Equal(new Size(2, 3), report.GetMaxData());
                Assert.Equal(new Size(4, 5), report.GetMaxArea());
                Assert.True(report.VarCheck("**Name"));
                Assert.False(report.VarCheck("**None"));
                // Index 1 is the second occurrence, C4, which follows A1. There is no index 2, so
                // that call sets errNotVariable.
                Assert.Equal(new Size(2, 3), report.GetVarNamePos("**Name", 1));
                report.GetVarNamePos("**Name", 2);
                Assert.Equal(xlErrorNo.errNotVariable, report.ErrorNo);
                // A defined name resolves to its top-left cell, here B2 of $B$2:$C$3.
                Assert.Equal(new Size(1, 1), report.GetNamePos("Total"));
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                // A plain cell address is accepted in place of a name: D5 is (3, 4).
                Assert.Equal(new Size(3, 4), report.GetNamePos("D5"));
                // Text that is neither a defined name nor an address sets errParam.
                report.GetNamePos("no name");
                Assert.Equal(xlErrorNo.errParam, report.ErrorNo);
            }
        }
    }
}
