/*
 * Forwards each page call unchanged to the owning XlsReport. As the example program shows, a
 * page's cells are set between Begin, which takes a sheet name and a page string such as "1", and
 * End.
 */
namespace VBReport
{
    public class XlsPage
    {
        private XlsReport m_XlsReport;

        internal XlsPage(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
        }

        public void Begin(string strSheetName, string strPage)
        {
            this.m_XlsReport.PageBegin(strSheetName, strPage);
        }

        /// <summary>
        /// Starts a block of nRowCount rows from row nRowNo (from 1); -1 rows is the used area.
        /// </summary>
        public void Start(int nRowNo, int nRowCount)
        {
            this.m_XlsReport.PageStart(nRowNo, nRowCount);
        }

        public void Next(bool bBreak)
        {
            this.m_XlsReport.PageNext(bBreak);
        }

        public void End()
        {
            this.m_XlsReport.PageEnd();
        }

        /// <summary>
        /// Read through XlsReport.GetTotalPage on every access; nothing is cached here.
        /// </summary>
        public int TotalPage
        {
            get
            {
                return this.m_XlsReport.GetTotalPage();
            }
        }

        public string Name
        {
            set
            {
                this.m_XlsReport.SetPageName(value);
            }
        }
    }
}
