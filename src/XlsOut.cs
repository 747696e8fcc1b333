/*
 * Gives the report's output calls, each forwarded unchanged to the owning XlsReport: write the
 * result as a book or as a PDF, either to a named file or into a caller's stream, or cancel the
 * report. The example program picks PDF when the output name ends in .pdf.
 */
namespace VBReport
{
    using System.IO;

    public class XlsOut
    {
        private XlsReport m_XlsReport;

        internal XlsOut(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
        }

        public void File(string strFileName)
        {
            this.m_XlsReport.OutFile(strFileName);
        }

        public void File(Stream strm)
        {
            this.m_XlsReport.OutFile(strm);
        }

        public void PDF(string strFileName)
        {
            this.m_XlsReport.OutPDF(strFileName);
        }

        public void PDF(Stream strm)
        {
            this.m_XlsReport.OutPDF(strm);
        }

        /// <summary>
        /// Discards the report and its work file.
        /// </summary>
        public void Cancel()
        {
            this.m_XlsReport.OutCancel();
        }
    }
}
