/*
 * Checks the report's PDF output by saving pages to a file or stream and inspecting the result
 * with poppler's pdftotext and pdfinfo, both started by name, so they must be on the path.
 * ThreePages supplies a report with three filled pages to the tests that only need some output.
 * The other tests cover document information and page text, encryption and permissions, the
 * Progress event with its Stop flag, and the progress dialog that takes the event's place.
 */
namespace VBReport.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Xunit;

    public class PdfTests
    {
        /// <summary>
        /// What a poppler tool (pdftotext, pdfinfo) prints for a PDF file.
        /// </summary>
        private static string Poppler(string strTool, string strArgs)
        {
            // Without the shell, the tool's output can be redirected and read here.
            ProcessStartInfo info = new ProcessStartInfo(strTool, strArgs);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            // The output is decoded as UTF-8, which the asserts rely on to match the Japanese
            // names.
            info.StandardOutputEncoding = Encoding.UTF8;
            using (Process process = Process.Start(info))
            {
                // Reading to the end before WaitForExit keeps a tool with a full output pipe from
                // blocking while no one reads it.
                string strOut = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return strOut;
            }
        }

        /// <summary>
        /// Each Begin and End pair adds one page, three in all, as the later "Pages: 3" and "/3"
        /// checks confirm. The caller disposes the returned report.
        /// </summary>
        private static XlsReport ThreePages()
        {
            XlsReport report = new XlsReport();
            report.Start.Embed(Design.Bytes(false, "A1=**Name"));
            for (int i = 0; i < 3; i++)
            {
                report.Page.Begin("Sheet1", "1");
                report.Cell("**Name").Value = "page" + i;
                report.Page.End();
            }
            return report;
        }

        [Fact]
        public void PdfShowsTheTextAndTheInformation()
        {
            string strPdf = Path.GetTempFileName();
            using (XlsReport report = new XlsReport())
            {
                // No design has been started yet, so the output is refused with errStartOut.
                report.Out.PDF(strPdf);
                Assert.Equal(xlErrorNo.errStartOut, report.ErrorNo);
                report.Option.PDFTitle = "Title1";
                report.Option.PDFAuthor = "Author1";
                report.Option.PDFSubject = "Subject1";
                report.Option.PDFCreator = "Creator1";
                report.Option.PDFProducer = "Producer1";
                report.FileName = Design.File(false, "A1=**Name", "B3=fixed");
                report.Start.File();
                report.Page.Begin("Sheet1", "1-3");
                foreach (string strName in new[] { "山田", "佐藤" })
                {
                    report.Page.Start(1, 1);
                    report.Cell("**Name").Value = strName;
                    report.Page.Next(true);
                }
                report.Page.End();
                report.Page.Begin("Sheet1", "1");
                report.Cell("**Name").Value = "Tanaka";
                Assert.Equal(7, report.Page.TotalPage);
                // An empty path is expected to abort with errSaveAbort while the report stays
                // usable, since the next call with a real path succeeds.
                report.Out.PDF("");
                Assert.Equal(xlErrorNo.errSaveAbort, report.ErrorNo);
                report.Out.PDF(strPdf);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
                // The count drops from 7 to 4 once the PDF is written, matching the four pages
                // pdftotext finds below.
                Assert.Equal(4, report.Page.TotalPage);
            }
            // pdftotext separates pages with form feeds, so element i is page i + 1: the two
            // names, then the page with B3's fixed text, then the last page.
            string[] strPages = Poppler("pdftotext", strPdf + " -").Split('\f');
            Assert.Contains("山田", strPages[0]);
            Assert.Contains("佐藤", strPages[1]);
            Assert.Contains("fixed", strPages[2]);
            Assert.Contains("Tanaka", strPages[3]);
            string strInfo = Poppler("pdfinfo", strPdf);
            // pdfinfo lists the document information entries, so each option value set above
            // should appear in its output.
            foreach (string strValue in new[] { "Title1", "Author1", "Subject1", "Creator1", "Producer1" })
            {
                Assert.Contains(strValue, strInfo);
            }
        }

        [Fact]
        public void PasswordsEncryptThePdf()
        {
            MemoryStream stream = new MemoryStream();
            using (XlsReport report = ThreePages())
            {
                report.Option.OwnerPassword = "owner";
                report.Option.UserPassword = "user";
                report.Option.PDFEncryptionType = xlPDFEncryptionType.pe128BitAES;
                // Only printing is permitted, which pdfinfo reports as print:yes and copy:no.
                report.Option.PDFPermit = xlPDFPermit.ppPrint;
                report.Out.PDF(stream);
                Assert.Equal(xlErrorNo.errNoError, report.ErrorNo);
            }
            string strPdf = Path.GetTempFileName();
            File.WriteAllBytes(strPdf, stream.ToArray());
            // With a user password set, pdfinfo cannot open the file without it, so no Pages line
            // is printed.
            Assert.DoesNotContain("Pages:", Poppler("pdfinfo", strPdf));
            string strInfo = Poppler("pdfinfo", "-upw user " + strPdf);
            // pdfinfo pads its labels with spaces, so the exact spacing is part of the match.
            Assert.Contains("Pages:           3", strInfo);
            Assert.Contains("print:yes copy:no", strInfo);
            Assert.Contains("algorithm:AES", strInfo);
        }

        [Fact]
        public void ProgressFiresEachPageAndStopEndsTheSave()
        {
            List<string> alSeen = new List<string>();
            using (XlsReport report = ThreePages())
            {
                report.Progress += (sender, e) =>
                {
                    // Count starts at 1, so the first call records "1/3".
                    alSeen.Add(e.Count + "/" + e.Total);
                    // Setting Stop on the second page ends the save, so the third page raises no
                    // event and ErrorNo becomes errSaveStop.
                    e.Stop = (e.Count == 2);
                };
                report.Out.PDF(new MemoryStream());
                Assert.Equal(xlErrorNo.errSaveStop, report.ErrorNo);
            }
            Assert.Equal(new[] { "1/3", "2/3" }, alSeen);
        }

        [Fact]
        public void ProgressDialogShowsAndItsCancelStops()
        {
            bool bShown = false;
            using (XlsReport report = ThreePages())
            using (Control control = new Control())
            {
                report.Option.ProgressDialog = true;
                // With ProgressDialog on, the handler must not run; if it did, Assert.Fail would
                // throw out of the save and fail the test.
                report.Progress += (sender, e) => Assert.Fail("the dialog replaces the event");
                // CreateControl gives the control a window handle, which BeginInvoke needs to post
                // to this thread's message queue.
                control.CreateControl();
                // This runs at the save's first DoEvents, while the dialog is up.
                control.BeginInvoke(new Action(() =>
                {
                    // Single both finds the dialog and asserts that it is the only open form.
                    Form form = Application.OpenForms.Cast<Form>().Single();
                    bShown = form.Visible;
                    // Clicking the dialog's only button is expected to stop the save just as Stop
                    // does in the event.
                    form.Controls.OfType<Button>().Single().PerformClick();
                }));
                report.Out.PDF(new MemoryStream());
                Assert.Equal(xlErrorNo.errSaveStop, report.ErrorNo);
            }
            Assert.True(bShown);
            // The dialog must be closed again by the time the save returns.
            Assert.Empty(Application.OpenForms);
        }
    }
}
