namespace VBReport
{
    using System.Windows.Forms;

    internal class frmProgress : Form
    {
        internal void SetPage(int nTotal, int nCount)
        {
        }

        internal bool GetState()
        {
            return false;
        }
    }
}
