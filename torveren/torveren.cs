/*
 * A Windows Forms tile that shows one image as an aspect-fitted thumbnail, with an optional
 * caption, a two-state checkbox picture, an info icon and a painted border. Clicking the tile,
 * thumbnail or caption highlights the border and raises OnImageClicked. The checkbox toggles
 * m_bSelected and raises OnImageSelectChanged, while the info icon and a thumbnail double-click
 * highlight and raise their own events. Each Resize refreshes the border rectangle through
 * initParam and lays out children through resizeControl, and Paint draws the border in the color
 * and width chosen by m_BorderStyle. Double-clicking the tile background opens the enlarged view,
 * which prefers m_ImageEnlarged over m_Image.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace torveren
{
	public class torveren : System.Windows.Forms.UserControl
	{
		public enum BorderStyle
		{
			Normal = 0,
			Active = 1,
			Highlight = 2
		}

		/// <summary>
		/// Pen width of the Highlight border; the other styles draw with 1 pixel.
		/// </summary>
		private const int m_intMaxBorderWidth = 3;
		/// <summary>
		/// Gap in pixels that resizeControl and refreshLTImage keep around and between the child
		/// controls.
		/// </summary>
		private const int m_intMaxPaddingWidth = 3;
		public bool m_bSelected;
		public Image m_Image = null;
		public Image m_ImageEnlarged = null;
		public bool m_bShowImageName;
		private String m_strImageName;
		public bool m_bLicensedKey = false;
		public String m_strImageType = "jpg";

		/// <summary>
		/// Border rectangle. Width and height are the control size minus 1, so the right and bottom
		/// edges of a 1-pixel outline land inside the control.
		/// </summary>
		private int m_intTop;
		private int m_intLeft;
		private int m_intHeight;
		private int m_intWidth;
		private Color m_borderColor;
		private Color m_borderHighlightColor;
		private Color m_cellActiveColor;
		private torveren.BorderStyle m_BorderStyle;

		public delegate void imageClicked(object sender);
		public delegate void imageDoubleClicked(object sender);
		public delegate void imageSelectChanged(object sender);
		public delegate void imageInfoClicked(object sender);

		private System.Windows.Forms.Label lblImageName;
		private System.Windows.Forms.PictureBox pbxThumbnail;
		private System.Windows.Forms.ImageList imageList1;
		private System.Windows.Forms.PictureBox pbxCheckBox;
		private System.Windows.Forms.PictureBox pbxInfo;
		private System.Windows.Forms.Label lblSelect;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		public event imageClicked OnImageClicked;
		public event imageDoubleClicked OnImageDoubleClicked;
		public event imageSelectChanged OnImageSelectChanged;
		public event imageInfoClicked OnImageInfoClicked;

		public void draw()
		{
			Refresh();
		}

		/// <summary>
		/// Hiding sets the caption height to 0, and resizeControl and refreshLTImage then give that
		/// space to the thumbnail. Neither is called here, so the new layout only appears on the
		/// next loadImage or Resize.
		/// </summary>
		public void showImagename( bool bShowImagename, String strImagename)
		{
			m_bShowImageName = bShowImagename;
			m_strImageName = strImagename;
			if (m_bShowImageName == false)
			{
				lblImageName.Height=0;
			}
			else
			{
				// The caption gets back the height the designer gives it.
				lblImageName.Height = 16;
				lblImageName.Text = strImagename;
			}
		}

		/// <summary>
		/// Draws on a new Graphics from CreateGraphics, not the Paint event's Graphics, and
		/// disposes both the pen and the Graphics itself.
		/// </summary>
		protected void DrawRectangle()
		{
			// Create rectangle.
			int intLineWidth;
			Color lineColor;
			Graphics graph = CreateGraphics();
			if (m_BorderStyle == torveren.BorderStyle.Highlight)
			{
				lineColor = m_borderHighlightColor;
				intLineWidth = m_intMaxBorderWidth;
			}
			else if (m_BorderStyle == torveren.BorderStyle.Active)
			{
				lineColor = m_cellActiveColor;
				intLineWidth = 1;
			}
			else
			{
				lineColor = m_borderColor;
				intLineWidth = 1;
			}
			Pen orPen = new Pen(lineColor, intLineWidth);

			Rectangle orRect = new Rectangle(m_intLeft, m_intTop, m_intWidth, m_intHeight);
			graph.DrawRectangle(orPen, orRect);
			orPen.Dispose();
			graph.Dispose();
		}

		public torveren()
		{
			InitializeComponent();
			initParam();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(torveren));
			this.lblImageName = new System.Windows.Forms.Label();
			this.pbxThumbnail = new System.Windows.Forms.PictureBox();
			this.pbxCheckBox = new System.Windows.Forms.PictureBox();
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			this.pbxInfo = new System.Windows.Forms.PictureBox();
			this.lblSelect = new System.Windows.Forms.Label();
			this.SuspendLayout();
			//
			// lblImageName
			//
			this.lblImageName.BackColor = System.Drawing.Color.White;
			this.lblImageName.ForeColor = System.Drawing.Color.Black;
			this.lblImageName.Location = new System.Drawing.Point(32, 192);
			this.lblImageName.Name = "lblImageName";
			this.lblImageName.Size = new System.Drawing.Size(176, 16);
			this.lblImageName.TabIndex = 2;
			this.lblImageName.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblImageName.Click += new System.EventHandler(this.lblImageName_Click);
			//
			// pbxThumbnail
			//
			this.pbxThumbnail.BackColor = System.Drawing.Color.White;
			this.pbxThumbnail.Location = new System.Drawing.Point(24, 48);
			this.pbxThumbnail.Name = "pbxThumbnail";
			this.pbxThumbnail.Size = new System.Drawing.Size(192, 120);
			this.pbxThumbnail.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbxThumbnail.TabIndex = 3;
			this.pbxThumbnail.TabStop = false;
			this.pbxThumbnail.Click += new System.EventHandler(this.pbxThumbnail_Click);
			this.pbxThumbnail.DoubleClick += new System.EventHandler(this.pbxThumbnail_DoubleClick);
			//
			// pbxCheckBox
			//
			this.pbxCheckBox.BackColor = System.Drawing.Color.White;
			this.pbxCheckBox.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxCheckBox.Location = new System.Drawing.Point(8, 8);
			this.pbxCheckBox.Name = "pbxCheckBox";
			this.pbxCheckBox.Size = new System.Drawing.Size(15, 15);
			this.pbxCheckBox.TabIndex = 5;
			this.pbxCheckBox.TabStop = false;
			this.pbxCheckBox.Click += new System.EventHandler(this.pbxCheckBox_Click);
			//
			// imageList1
			//
			this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			//
			// pbxInfo
			//
			this.pbxInfo.BackColor = System.Drawing.Color.Transparent;
			this.pbxInfo.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxInfo.Image = ((System.Drawing.Image)(resources.GetObject("pbxInfo.Image")));
			this.pbxInfo.Location = new System.Drawing.Point(256, 8);
			this.pbxInfo.Name = "pbxInfo";
			this.pbxInfo.Size = new System.Drawing.Size(16, 16);
			this.pbxInfo.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pbxInfo.TabIndex = 6;
			this.pbxInfo.TabStop = false;
			this.pbxInfo.Click += new System.EventHandler(this.pbxInfo_Click);
			//
			// lblSelect
			//
			this.lblSelect.BackColor = System.Drawing.Color.White;
			this.lblSelect.ForeColor = System.Drawing.Color.Black;
			this.lblSelect.Location = new System.Drawing.Point(32, 8);
			this.lblSelect.Name = "lblSelect";
			this.lblSelect.Size = new System.Drawing.Size(40, 16);
			this.lblSelect.TabIndex = 7;
			this.lblSelect.Text = "Select";
			this.lblSelect.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblSelect.Visible = false;
			//
			// torveren
			//
			this.Controls.Add(this.lblSelect);
			this.Controls.Add(this.pbxInfo);
			this.Controls.Add(this.pbxCheckBox);
			this.Controls.Add(this.pbxThumbnail);
			this.Controls.Add(this.lblImageName);
			this.Name = "torveren";
			this.Size = new System.Drawing.Size(280, 248);
			this.Click += new System.EventHandler(this.torveren_Click);
			this.Resize += new System.EventHandler(this.torveren_Resize);
			this.Load += new System.EventHandler(this.torveren_Load);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.torveren_Paint);
			this.DoubleClick += new System.EventHandler(this.torveren_DoubleClick);
			this.ResumeLayout(false);

		}
		#endregion

		private void torveren_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			DrawRectangle();
		}
		
		/// <summary>
		/// Runs from the constructor and from every Resize so the border follows the size. Example:
		/// 280x248 gives a 279x247 rectangle at 0,0.
		/// </summary>
		private void initParam()
		{
			m_intTop=0;
			m_intLeft=0;
			m_intWidth=base.Size.Width-1;
			m_intHeight=base.Size.Height-1;

			m_borderColor = Color.FromArgb(124, 124, 124);
			m_borderHighlightColor = Color.FromArgb(99, 117, 214);
			m_cellActiveColor = Color.FromArgb(214, 223, 247);
		}

		/// <summary>
		/// The caption takes the highlight color as its background. Nothing here clears the
		/// highlight on other tiles; only deselectThisControl resets it.
		/// </summary>
		public void highlighCellBorder()
		{
			m_BorderStyle = torveren.BorderStyle.Highlight;
			lblImageName.BackColor = m_borderHighlightColor;
			lblImageName.ForeColor = Color.FromArgb(255, 255, 255);
			Refresh();
		}

		private void activeCellBorder()
		{
			m_BorderStyle = torveren.BorderStyle.Active;
			Refresh();
		}

		public void deselectThisControl()
		{
			m_BorderStyle = torveren.BorderStyle.Normal;
			lblImageName.BackColor = Color.FromArgb(255, 255, 255);
			lblImageName.ForeColor = Color.FromArgb(0, 0, 0);
			Refresh();
		}

		private void torveren_Resize(object sender, System.EventArgs e)
		{
			initParam();
			resizeControl();
		}

		/// <summary>
		/// Example at the designer size 280x248 with a 16-pixel caption: caption at top 229, left
		/// 3, width 274; thumbnail at 3,3, size 274x223; info icon left 280-15-3=262; Select label
		/// left 18, width 244.
		/// </summary>
		private void resizeControl()
		{
			lblImageName.Top = Height - lblImageName.Height - m_intMaxPaddingWidth;
			lblImageName.Left = m_intMaxPaddingWidth;
			lblImageName.Width = Width - 2 * m_intMaxPaddingWidth;

			pbxThumbnail.Top = m_intMaxPaddingWidth;
			pbxThumbnail.Left = m_intMaxPaddingWidth;
			pbxThumbnail.Width = Width - 2 * m_intMaxPaddingWidth;
			pbxThumbnail.Height = Height - pbxThumbnail.Top - m_intMaxPaddingWidth - m_intMaxPaddingWidth - lblImageName.Height;

			pbxInfo.Left = Width - pbxCheckBox.Width - m_intMaxPaddingWidth;
			pbxInfo.Top = m_intMaxPaddingWidth;

			pbxCheckBox.Left = m_intMaxPaddingWidth;
			pbxCheckBox.Top = m_intMaxPaddingWidth;

			lblSelect.Top = pbxCheckBox.Top;
			lblSelect.Left = pbxCheckBox.Left + pbxCheckBox.Width;
			lblSelect.Width = pbxInfo.Left - lblSelect.Left;
		}

		private void potnvw_Load(object sender, System.EventArgs e)
		{
			m_bSelected = false;
		}

		/// <summary>
		/// The border is highlighted before OnImageClicked fires, so handlers already see the
		/// highlighted state.
		/// </summary>
		private void selectThisControl()
		{
			highlighCellBorder();
			if (OnImageClicked != null)
			{
				OnImageClicked(this);
			}
		}

		private void torveren_Click(object sender, System.EventArgs e)
		{
			selectThisControl();
		}

		private void pbxThumbnail_Click(object sender, System.EventArgs e)
		{
			selectThisControl();
		}

		private void lblImageName_Click(object sender, System.EventArgs e)
		{
			selectThisControl();
		}

		public void loadImage(Image newImage)
		{
			m_Image = newImage;
			refreshLTImage();
		}

		/// <summary>
		/// Null disposes and clears the current enlarged image. A non-null image replaces it
		/// without disposing the old one. Any exception is swallowed.
		/// </summary>
		public void setImageEnlarged(Image newImage)
		{
			try
			{
				if (newImage == null)
				{
					if (m_ImageEnlarged != null)
					{
						m_ImageEnlarged.Dispose();
						m_ImageEnlarged = null;
					}
				} 
				else
				{
					m_ImageEnlarged = newImage;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Needs a non-null m_Image with nonzero width. The fit box is the thumbnail area from
		/// resizeControl. Example: an 800x600 image has ratio 0.75, and the 274x223 box has ratio
		/// about 0.814. Since 0.75 is not greater, the width is 274 and the height is
		/// (int)(274*0.75)=205.
		/// </summary>
		private void refreshLTImage()
		{
			int intGridHeight;
			int intGridWidth;
			int intImgeHeight;
			int intImgeWidth;
			double dblImgeRatio;
			double dblGridRatio;
			resizeControl();
			intGridWidth = lblImageName.Width;
			if (lblImageName.Height == 0)
			{
				intGridHeight = Height - 2 * m_intMaxPaddingWidth;
			}
			else
			{
				intGridHeight = Height - 3 * m_intMaxPaddingWidth - lblImageName.Height;
			}
			Image.GetThumbnailImageAbort myCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
            dblImgeRatio = (double)m_Image.Height / m_Image.Width;
			dblGridRatio = (double)intGridHeight / intGridWidth;
			if (dblImgeRatio > dblGridRatio)
			{
				intImgeHeight = intGridHeight;
				intImgeWidth = (int) (intGridHeight / dblImgeRatio);
			}
			else
			{
				intImgeWidth = intGridWidth;
				intImgeHeight = (int) (intGridWidth * dblImgeRatio);
			}
			// Centers the box within the full area set by resizeControl. In the example, top =
			// 3+(223-205)/2 = 12 and left stays 3.
			pbxThumbnail.Top = pbxThumbnail.Top + (pbxThumbnail.Height - intImgeHeight) / 2;
			pbxThumbnail.Left = pbxThumbnail.Left + (pbxThumbnail.Width - intImgeWidth) / 2;
			pbxThumbnail.Height = intImgeHeight;
			pbxThumbnail.Width = intImgeWidth;
			pbxThumbnail.SizeMode = PictureBoxSizeMode.CenterImage;
			Image oldThumbnail = pbxThumbnail.Image;
			pbxThumbnail.Image = m_Image.GetThumbnailImage(intImgeWidth, intImgeHeight, myCallBack, IntPtr.Zero);
			// The tile's previous thumbnail is its own copy, so it is disposed once replaced.
			if (oldThumbnail != null)
			{
				oldThumbnail.Dispose();
			}
		}

		/// <summary>
		/// Returning false tells GetThumbnailImage never to abort.
		/// </summary>
		private bool ThumbnailCallback() 
		{
			return false;
		}

		/// <summary>
		/// The image list must hold at least two images: index 0 is shown while m_bSelected is
		/// false, and index 1 while it is true.
		/// </summary>
		private void torveren_Load(object sender, System.EventArgs e)
		{
			m_bSelected = false;
			pbxCheckBox.Image = imageList1.Images[0];
		}

		/// <summary>
		/// The checkbox picture is swapped and repainted before OnImageSelectChanged fires, so
		/// handlers see the new m_bSelected value.
		/// </summary>
		private void pbxCheckBox_Click(object sender, System.EventArgs e)
		{
			m_bSelected = !m_bSelected;
            if (m_bSelected)
			{
				pbxCheckBox.Image = imageList1.Images[1];
			}
			else
			{
				pbxCheckBox.Image = imageList1.Images[0];
			}
			pbxCheckBox.Refresh();
			if (OnImageSelectChanged != null)
			{
				OnImageSelectChanged(this);
			}
		}

		private void pbxInfo_Click(object sender, System.EventArgs e)
		{
			highlighCellBorder();
			if (OnImageInfoClicked != null)
			{
				OnImageInfoClicked(this);
			}
		}

		private void pbxThumbnail_DoubleClick(object sender, System.EventArgs e)
		{
			highlighCellBorder();
			if (OnImageDoubleClicked != null)
			{
				OnImageDoubleClicked(this);
			}
		}

		/// <summary>
		/// The dialog is modal, so it is disposed only after the user closes it. It receives this
		/// tile's Tag and m_bLicensedKey.
		/// </summary>
		public void viewImageEnlarged()
		{
			ImageEnlarge imageenlarge = new ImageEnlarge();
			imageenlarge.m_bLicensedKey = m_bLicensedKey;
			imageenlarge.Tag = this.Tag;
			if (m_ImageEnlarged == null)
			{
				imageenlarge.loadImage(m_Image);
			} 
			else 
			{
				imageenlarge.loadImage(m_ImageEnlarged);
			}

			imageenlarge.ShowDialog();
			imageenlarge.Dispose();
		}
		
		/// <summary>
		/// Like viewImageEnlarged, it shows m_ImageEnlarged when set and falls back to m_Image.
		/// </summary>
		public void viewImageProperty()
		{
			ImageProperty imageproperty = new ImageProperty();
			if (m_ImageEnlarged == null)
			{
				imageproperty.loadImage(m_Image);
			} 
			else 
			{
				imageproperty.loadImage(m_ImageEnlarged);
			}
			imageproperty.ShowDialog();
			imageproperty.Dispose();
		}
		/// <summary>
		/// A double-click on the tile background opens the dialog directly, whereas a thumbnail
		/// double-click only raises OnImageDoubleClicked.
		/// </summary>
		private void torveren_DoubleClick(object sender, System.EventArgs e)
		{
			viewImageEnlarged();
		}
	}
}
