/*
 * A small fixed dialog with a progress bar, a count label and a cancel button. ViewSavePDF shows
 * it during a PDF save when the report's ProgressDialog is set and closes it through
 * CloseProgress. Pressing cancel only raises a flag that GetState returns.
 */
namespace VBReport
{
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// Shows how far a save has come; its cancel button asks the save to stop.
    /// </summary>
    internal class frmProgress : Form
    {
        private ProgressBar m_Bar;
        private Label m_Label;
        private bool m_bCancel;

        internal frmProgress()
        {
            this.m_Bar = new ProgressBar();
            this.m_Label = new Label();
            Button button = new Button();
            this.m_Bar.SetBounds(12, 12, 260, 20);
            this.m_Label.SetBounds(12, 44, 160, 20);
            button.SetBounds(192, 40, 80, 26);
            button.Text = "キャンセル";
            button.Click += (sender, e) => this.m_bCancel = true;
            this.Text = "保存中";
            this.ClientSize = new Size(284, 78);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.Controls.AddRange(new Control[] { this.m_Bar, this.m_Label, button });
        }

        /// <summary>
        /// Maximum is set before Value, so a count up to the new total is accepted. A count above
        /// nTotal or below the bar's minimum makes ProgressBar throw ArgumentOutOfRangeException.
        /// </summary>
        internal void SetPage(int nTotal, int nCount)
        {
            this.m_Bar.Maximum = nTotal;
            this.m_Bar.Value = nCount;
            this.m_Label.Text = string.Format("{0} / {1}", nCount, nTotal);
        }

        /// <summary>
        /// True once cancel was pressed.
        /// </summary>
        internal bool GetState()
        {
            // The flag is never reset, so once cancel is pressed the result stays true for this
            // window.
            return this.m_bCancel;
        }
    }
}
