/*
 * Reads and writes the value of the cells the engine last selected. After every get or set it
 * hands the engine's error number to the report's SetError, converted by a numeric cast.
 */
namespace VBReport
{
    /// <summary>
    /// The cells that XlsReport.Cell or Pos selected last.
    /// </summary>
    public class XlsCell
    {
        private XlsReport m_XlsReport;

        internal XlsCell(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
        }

        public object Value
        {
            get
            {
                object value = this.m_XlsReport.XlsCrtR.Selection.Value;
                // The code is read after the value, so it is the one this access left.
                this.m_XlsReport.SetError((xlErrorNo) this.m_XlsReport.XlsCrtR.ErrorNo);
                return value;
            }
            set
            {
                this.m_XlsReport.XlsCrtR.Selection.Value = value;
                this.m_XlsReport.SetError((xlErrorNo) this.m_XlsReport.XlsCrtR.ErrorNo);
            }
        }
    }
}
