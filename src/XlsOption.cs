/*
 * Exposes report options as properties, each of which forwards its value to the owning XlsReport.
 * Only KeyWord and ProgressDialog can be read back. The PDF information, passwords, encryption
 * type and permissions are write-only.
 */
namespace VBReport
{
    public class XlsOption
    {
        private XlsReport m_XlsReport;

        internal XlsOption(XlsReport xlsReport)
        {
            this.m_XlsReport = xlsReport;
        }

        /// <summary>
        /// The prefix of a variable; it takes effect at the next Start.
        /// </summary>
        public string KeyWord
        {
            get
            {
                return this.m_XlsReport.KeyWord;
            }
            set
            {
                this.m_XlsReport.KeyWord = value;
            }
        }

        /// <summary>
        /// When true, XlsView.ViewSavePDF shows a frmProgress window for the length of a PDF save,
        /// and its cancel button can end that save.
        /// </summary>
        public bool ProgressDialog
        {
            get
            {
                return this.m_XlsReport.ProgressDialog;
            }
            set
            {
                this.m_XlsReport.ProgressDialog = value;
            }
        }

        public string PDFTitle
        {
            set
            {
                this.m_XlsReport.PDFTitle = value;
            }
        }

        public string PDFAuthor
        {
            set
            {
                this.m_XlsReport.PDFAuthor = value;
            }
        }

        public string PDFSubject
        {
            set
            {
                this.m_XlsReport.PDFSubject = value;
            }
        }

        public string PDFCreator
        {
            set
            {
                this.m_XlsReport.PDFCreator = value;
            }
        }

        public string PDFProducer
        {
            set
            {
                this.m_XlsReport.PDFProducer = value;
            }
        }

        /// <summary>
        /// XlsView encrypts a PDF only when its owner or user password is non-empty. With both
        /// empty, the encryption type and permissions have no effect.
        /// </summary>
        public string OwnerPassword
        {
            set
            {
                this.m_XlsReport.OwnerPassword = value;
            }
        }

        public string UserPassword
        {
            set
            {
                this.m_XlsReport.UserPassword = value;
            }
        }

        /// <summary>
        /// XlsView picks 40-bit RC4, 128-bit RC4 or AES by the numeric value of this setting.
        /// </summary>
        public xlPDFEncryptionType PDFEncryptionType
        {
            set
            {
                this.m_XlsReport.PDFEncryptionType = value;
            }
        }

        /// <summary>
        /// XlsView's default grants all four permissions. A value with fewer bits set denies the
        /// permissions whose bits are clear.
        /// </summary>
        public xlPDFPermit PDFPermit
        {
            set
            {
                this.m_XlsReport.PDFPermit = value;
            }
        }
    }
}
