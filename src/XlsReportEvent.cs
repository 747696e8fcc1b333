/*
 * Defines the error and progress events of a report and their argument classes. XlsReportEventArgs
 * carries an error code to an Error handler, which the example program pairs with the report's
 * ErrorMessage. XlsReportProgressArgs carries the kind, count and total of a running step. Its
 * Stop flag is the one value a handler can change.
 */
namespace VBReport
{
    using System;

    public delegate void XlsReportEventHandler(object sender, XlsReportEventArgs e);

    public delegate void XlsReportProgressHandler(object sender, XlsReportProgressArgs e);

    public class XlsReportEventArgs : EventArgs
    {
        private xlErrorNo m_nErrorNo;

        public XlsReportEventArgs(xlErrorNo nErrorNo)
        {
            this.m_nErrorNo = nErrorNo;
        }

        public xlErrorNo ErrorNo
        {
            get
            {
                return this.m_nErrorNo;
            }
        }
    }

    /// <summary>
    /// A handler sets Stop to end the work; SetProgress reads it back.
    /// </summary>
    public class XlsReportProgressArgs : EventArgs
    {
        private xlProgressType m_nType;
        private int m_nCount;
        private int m_nTotal;
        private bool m_bStop;

        /// <summary>
        /// bStop seeds Stop, so a handler that leaves it alone passes that same value back.
        /// </summary>
        public XlsReportProgressArgs(xlProgressType nType, int nCount, int nTotal, bool bStop)
        {
            this.m_nType = nType;
            this.m_nCount = nCount;
            this.m_nTotal = nTotal;
            this.m_bStop = bStop;
        }

        public xlProgressType Type
        {
            get
            {
                return this.m_nType;
            }
        }

        public int Count
        {
            get
            {
                return this.m_nCount;
            }
        }

        public int Total
        {
            get
            {
                return this.m_nTotal;
            }
        }

        public bool Stop
        {
            get
            {
                return this.m_bStop;
            }
            set
            {
                this.m_bStop = value;
            }
        }
    }
}
