namespace VBReport
{
    using System.IO;

    internal class XlsView
    {
        private XlsReport m_XlsReport;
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
        private bool m_bRegacyFontStyle;

        internal XlsView(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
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

        internal bool PDFIsRegacyFontStyle
        {
            set
            {
                this.m_bRegacyFontStyle = value;
            }
        }

        internal void InitViewData(bool bAll)
        {
        }

        internal void InitData()
        {
        }

        internal void SetData(string strFileName, string strSheetName, int nIndex, string strPage)
        {
        }

        internal void TermData(bool bEnd)
        {
        }

        internal int GetPageCount(int nIndex)
        {
            return 0;
        }

        internal int GetAllPage()
        {
            return 0;
        }

        internal xlErrorNo ViewSavePDF(Stream strm, int nSheetCount)
        {
            return xlErrorNo.errSaveAbort;
        }

        internal void AllClose()
        {
        }

        internal string GetSelectedPrinter()
        {
            return "";
        }
    }
}
