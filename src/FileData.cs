namespace VBReport
{
    using System.Collections;

    /// <summary>
    /// The work file and its page sheets (SheetData).
    /// </summary>
    internal struct FileData
    {
        internal string strFileName;
        internal ArrayList alSheetData;
        internal int nPageCount;
    }

    internal struct SheetData
    {
        internal string strSheetName;
        internal string strPage;
        internal int nPageCount;
        internal int nRealPageCount;
    }

    /// <summary>
    /// A page string "N" or "N-M"; Total is the number of pages it names.
    /// </summary>
    internal class FromTo
    {
        private int m_nFrom;
        private int m_nTo;

        internal FromTo(string strPage)
        {
            string[] strParts = strPage.Split('-');
            this.m_nFrom = int.Parse(strParts[0]);
            this.m_nTo = int.Parse(strParts[strParts.Length - 1]);
        }

        internal int Total
        {
            get
            {
                return this.m_nTo - this.m_nFrom + 1;
            }
        }
    }
}
