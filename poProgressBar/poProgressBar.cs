using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace poProgressBar
{
    public partial class poProgressBar : UserControl
    {
        /// <summary>
        /// Vertical inset of the mover inside the bar, applied at the top and again at the bottom.
        /// </summary>
        private const int m_iOffsetHeight = 4;
        private const int m_iOffsetWidth = 15; 

        private PictureBox pbxProgressBar;
        private PictureBox pbxMover;
        private Timer timer1;
        private IContainer components;

        public poProgressBar()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // The mover wraps back to the left inset once it passes the right inset. For example,
            // with a bar width of 200 and a mover width of 30, any Left above 155 resets to 15;
            // otherwise it steps 10 pixels.
            if (pbxMover.Left > pbxProgressBar.Width - m_iOffsetWidth - pbxMover.Width)
                pbxMover.Left = m_iOffsetWidth;
            else
                pbxMover.Left = pbxMover.Left + 10;

            pbxMover.Refresh();
        }
        private void poProgressBar_Load(object sender, EventArgs e)
        {
            pbxMover.Left = m_iOffsetWidth;
            pbxMover.Top = m_iOffsetHeight;
            // Subtracting the inset twice keeps the mover clear of both the top and bottom edges.
            pbxMover.Height = pbxProgressBar.Height - m_iOffsetHeight * 2;

        }
        public void startProgress()
        {
            // Moving only happens while the timer runs.
            timer1.Enabled = true;
        }
        public void stopProgress()
        {
            timer1.Enabled = false;
        }      
    }
}
