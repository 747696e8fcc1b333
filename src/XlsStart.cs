/*
 * Starts a report in one of three ways, each forwarded to the owning XlsReport: from the design
 * file that FileName names, from a book of the given version, or from a design held in a byte
 * array.
 */
namespace VBReport
{
    public class XlsStart
    {
        private XlsReport m_XlsReport;

        internal XlsStart(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
        }

        /// <summary>
        /// Opens the design file that FileName names.
        /// </summary>
        public void File()
        {
            this.m_XlsReport.StartFile();
        }

        public void Create(xlVersion nVersion)
        {
            this.m_XlsReport.StartCreate(nVersion);
        }

        public void Embed(byte[] bytes)
        {
            this.m_XlsReport.StartEmbed(bytes);
        }
    }
}
