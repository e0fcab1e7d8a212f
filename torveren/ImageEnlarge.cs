/*
 * Shows an image at its natural size in a maximized tool window, scrolling when the image is
 * larger than the view, and closes when the picture is double-clicked. Callers set Tag and
 * optionally m_bLicensedKey, then call loadImage. loadImage may stamp text onto the image through
 * addWaterMark before showing it. addWaterMark draws straight into the Image it receives, so the
 * caller's own object is altered.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.ComponentModel;
using System.Windows.Forms;

namespace torveren
{
	/// <summary>
	/// Summary description for ImageEnlarge.
	/// </summary>
	public class ImageEnlarge : System.Windows.Forms.Form
	{
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Splitter splitter2;
        private System.Windows.Forms.Panel pnlMain;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.PictureBox pbxMain;
        /// <summary>
        /// When true, loadImage shows images untouched. It must be set before loadImage is called.
        /// </summary>
        public bool m_bLicensedKey = false;
        private System.ComponentModel.Container components = null;

        public ImageEnlarge()
		{
			InitializeComponent();

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImageEnlarge));
            this.panel1 = new System.Windows.Forms.Panel();
            this.label1 = new System.Windows.Forms.Label();
            this.splitter2 = new System.Windows.Forms.Splitter();
            this.pnlMain = new System.Windows.Forms.Panel();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.pbxMain = new System.Windows.Forms.PictureBox();
            this.panel1.SuspendLayout();
            this.pnlMain.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.label1});
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(554, 32);
            this.panel1.TabIndex = 1;
            // 
            // label1
            // 
            this.label1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.label1.Location = new System.Drawing.Point(0, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(554, 24);
            this.label1.TabIndex = 0;
            this.label1.Text = "Double click image to close window.";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // splitter2
            // 
            this.splitter2.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter2.Enabled = false;
            this.splitter2.Location = new System.Drawing.Point(0, 32);
            this.splitter2.Name = "splitter2";
            this.splitter2.Size = new System.Drawing.Size(554, 1);
            this.splitter2.TabIndex = 2;
            this.splitter2.TabStop = false;
            // 
            // pnlMain
            // 
            this.pnlMain.AutoScroll = true;
            this.pnlMain.BackColor = System.Drawing.Color.White;
            this.pnlMain.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.splitter1,
            this.pbxMain});
            this.pnlMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMain.Location = new System.Drawing.Point(0, 33);
            this.pnlMain.Name = "pnlMain";
            this.pnlMain.Size = new System.Drawing.Size(554, 325);
            this.pnlMain.TabIndex = 3;
            // 
            // splitter1
            // 
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 325);
            this.splitter1.TabIndex = 1;
            this.splitter1.TabStop = false;
            // 
            // pbxMain
            // 
            this.pbxMain.Location = new System.Drawing.Point(104, 32);
            this.pbxMain.Name = "pbxMain";
            this.pbxMain.Size = new System.Drawing.Size(320, 272);
            this.pbxMain.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbxMain.TabIndex = 0;
            this.pbxMain.TabStop = false;
            this.pbxMain.DoubleClick += new System.EventHandler(this.pbxMain_DoubleClick);
            // 
            // ImageEnlarge
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(6, 15);
            this.ClientSize = new System.Drawing.Size(554, 358);
            this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.pnlMain,
            this.splitter2,
            this.panel1});
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "ImageEnlarge";
            this.Text = "Image Enlarge View";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.Load += new System.EventHandler(this.ImageEnlarge_Load);
            this.panel1.ResumeLayout(false);
            this.pnlMain.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

        private void ImageEnlarge_Load(object sender, System.EventArgs e)
        {
            // The designer places the picture box at (104, 32). Moving it to the origin keeps the
            // auto-sized image flush with the top-left corner of the scrolling panel.
            pbxMain.Left = 0;
            pbxMain.Top = 0;
        }

        public void loadImage(Image img)
        {
            if (false == m_bLicensedKey)
            {
                // Tag must be set before this call, because ToString is called on it. A Tag whose
                // text is "0" also skips the text overlay.
                if (this.Tag.ToString() != "0")
                    addWaterMark(img);
            }
            pbxMain.Image = img;
        }

        internal static void addWaterMark(Image img)
        {
            string strMsg1ImageIsForDemo = "DranoRen Recovery Demo";
            string strMsg2VisitUs = "This image was recovered by DranoRen Recovery.";
            string strMsg3VisitUs = "Visit us at http://www.DranoRen.example";
            string strMsg4VisitUs = "This is an unlicensed copy for evaluation only.";
            string strMsg5VisitUs = "Purchase a valid license key today to have your recovered images saved without this message.";

            int emSizeWater;
            int emAdjustValue = 4;
            // Drawing goes directly onto img's pixels. Graphics.FromImage throws for images with
            // an indexed pixel format.
            Graphics graph = Graphics.FromImage(img);

            SolidBrush sb = new SolidBrush(Color.White);

            //Set the suitable font for Message 1
            int width = img.Width;
            int height = img.Height;
            Font drawFont;
            drawFont = new Font("Verdana", 10, FontStyle.Bold);
            // The width of one bold "A" at 10 points serves as an average character width for
            // estimating font sizes below.
            float sizeA = graph.MeasureString("A", drawFont).Width;

            // Chooses a point size so the line roughly spans the image width, then adds 4. For an
            // 800-pixel image, a 20-character line and a sizeA of 12: 8000 / 240 ≈ 33.3, which
            // rounds to 33, giving 37 points.
            emSizeWater = Convert.ToInt32((10 * width) / (strMsg1ImageIsForDemo.Length * sizeA)) + emAdjustValue;
            drawFont = new Font("Verdana", emSizeWater, FontStyle.Bold);
            float w1 =  graph.MeasureString(strMsg1ImageIsForDemo, drawFont).Width;
            float h1 =  graph.MeasureString(strMsg1ImageIsForDemo, drawFont).Height;
            // Every line is centred horizontally. This first line is centred vertically, and each
            // later line is pushed down by the heights of the lines drawn above it.
            graph.DrawString(strMsg1ImageIsForDemo, drawFont, sb, width / 2 - w1/2, height / 2 - h1/2);

            //Set the suitable font for Message 2 up
            emSizeWater = Convert.ToInt32((10 * width) / (strMsg2VisitUs.Length * sizeA)) + emAdjustValue;
            drawFont = new Font("Verdana", emSizeWater, FontStyle.Bold);
            float w2 = graph.MeasureString(strMsg2VisitUs, drawFont).Width;
            float h2 = graph.MeasureString(strMsg2VisitUs, drawFont).Height;
            graph.DrawString(strMsg2VisitUs, drawFont, sb, width / 2 - w2 / 2, height / 2 - h2 / 2 + h1);
            //Set the suitable font for Message 2 dowm
            float w3 = graph.MeasureString(strMsg3VisitUs, drawFont).Width;
            float h3 = graph.MeasureString(strMsg3VisitUs, drawFont).Height;
            graph.DrawString(strMsg3VisitUs, drawFont, sb, width / 2 - w3 / 2, height / 2 - h3 / 2 + h1 + h2);
            
            //Set the suitable font for Message 3 up
            emSizeWater = Convert.ToInt32((10 * width) / (strMsg5VisitUs.Length * sizeA)) + emAdjustValue;
            drawFont = new Font("Verdana", emSizeWater, FontStyle.Bold);
            float w4 = graph.MeasureString(strMsg4VisitUs, drawFont).Width;
            float h4 = graph.MeasureString(strMsg4VisitUs, drawFont).Height;
            // h3 is added twice, which leaves one blank line between the first three lines and the
            // last two.
            graph.DrawString(strMsg4VisitUs, drawFont, sb, width / 2 - w4 / 2, height / 2 - h4 / 2 + h1 + h2 + h3 * 2);
            //Set the suitable font for Message 4 dowm
            float w5 = graph.MeasureString(strMsg5VisitUs, drawFont).Width;
            float h5 = graph.MeasureString(strMsg5VisitUs, drawFont).Height;
            graph.DrawString(strMsg5VisitUs, drawFont, sb, width / 2 - w5 / 2, height / 2 - h5 / 2 + h1 + h2 + h3 * 2 + h4);

        }
        private void pbxMain_DoubleClick(object sender, System.EventArgs e)
        {
            this.Close();
        }

    }// class
}// namespace
