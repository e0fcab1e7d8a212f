/*
 * A fixed-size clickable control that shows one picture from an image list as its background and
 * draws its text centred on top. The mouse handlers swap pictures by reading and writing one
 * shared current index, so moving the pointer never replaces the pressed picture. The Disabled
 * flag, checked first in each mouse handler and in the click handler, freezes the picture and
 * suppresses ButtonClicked, while DefaultHighlight picks which picture counts as the normal one.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace poButton
{
	public class poButton : System.Windows.Forms.UserControl
	{
		public delegate void buttonClicked(object sender,EventArgs e);
		public event buttonClicked ButtonClicked;

		private System.Windows.Forms.ImageList imageList1;
		private int m_iButtonWidth = 75;
		private int m_iButtonHeight = 24;
		/// <summary>
		/// Index of the picture now showing: 2 while pressed, and 1 after release or when the
		/// pointer moves in from the normal picture.
		/// </summary>
		private int m_iCurrentImageIndex = 0;
		/// <summary>
		/// Either 0 or 3, set by DefaultHighlight; MouseLeave and re-enabling both return to it.
		/// </summary>
		private int m_iNormalImageIndex = 0;
		private int m_iDisabledImageIndex = 4;
		private bool m_bDisabled = false;
	
		private System.ComponentModel.IContainer components;
		public poButton()
		{
			InitializeComponent();
			// The control is forced to 75 by 24, the size of each picture in the image list, which
			// replaces the size the designer set.
			this.Width = m_iButtonWidth;
			this.Height = m_iButtonHeight;
			if(m_bDisabled)
			{
				this.BackgroundImage = imageList1.Images[m_iDisabledImageIndex];
			}
			else
			{
				this.BackgroundImage = imageList1.Images[m_iNormalImageIndex];
			}
		}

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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(poButton));
			this.imageList1 = new System.Windows.Forms.ImageList(this.components);
			// 
			// imageList1
			// 
			this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth32Bit;
			this.imageList1.ImageSize = new System.Drawing.Size(75, 24);
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
			// 
			// poButton
			// 
			this.Cursor = System.Windows.Forms.Cursors.Hand;
			this.Name = "poButton";
			this.Size = new System.Drawing.Size(152, 40);
			this.Click += new System.EventHandler(this.poButton_Click);
			this.Resize += new System.EventHandler(this.poButton_Resize);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.poButton_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.poButton_Paint);
			this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.poButton_MouseMove);
			this.MouseLeave += new System.EventHandler(this.poButton_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.poButton_MouseDown);

		}
		#endregion

		private void poButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if(m_bDisabled){return;}
				m_iCurrentImageIndex = 2;
				this.BackgroundImage = imageList1.Images[m_iCurrentImageIndex];
			}
			catch{}
		}

		private void poButton_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if(m_bDisabled){return;}
				m_iCurrentImageIndex = 1;
				this.BackgroundImage = imageList1.Images[m_iCurrentImageIndex];
			}
			catch{}
		}

		/// <summary>
		/// Any resize is undone at once, so setting Width or Height from outside has no lasting
		/// effect.
		/// </summary>
		private void poButton_Resize(object sender, System.EventArgs e)
		{
			this.Width = m_iButtonWidth;
			this.Height = m_iButtonHeight;
		}

		private void poButton_MouseLeave(object sender, System.EventArgs e)
		{
			try
			{
				if(m_bDisabled){return;}
				m_iCurrentImageIndex = m_iNormalImageIndex;
				this.BackgroundImage = imageList1.Images[m_iCurrentImageIndex];
			}
			catch{}
		}

		private void poButton_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			try
			{
				if(m_bDisabled){return;}
				// Only the normal picture gives way, so moving while pressed keeps picture 2 until
				// MouseUp or MouseLeave.
				if(m_iCurrentImageIndex == m_iNormalImageIndex)
				{
					m_iCurrentImageIndex = 1;
					this.BackgroundImage = imageList1.Images[m_iCurrentImageIndex];
				}
			}
			catch{}
		}

		private void poButton_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				if(this.Text == ""){return;}

				StringFormat stringFormat = new StringFormat();
				stringFormat.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			
				int iButtonWidth = this.Width;
				int iButtonHeight = this.Height;
				Point drawTextFrom;
				// Ampersands are removed before measuring because the hotkey prefix is drawn as an
				// underline, not as a character; for a 75 by 24 button, 41-pixel text and a
				// 13-pixel font give a start point of (17, 5).
				Size textSize = e.Graphics.MeasureString(this.Text.Replace("&",""),this.Font).ToSize();
				int iTextWidth = textSize.Width;
			
				drawTextFrom = new Point((iButtonWidth - iTextWidth)/2,(iButtonHeight - this.Font.Height)/2);
			
				if(m_bDisabled)
				{
					e.Graphics.DrawString(this.Text,this.Font,System.Drawing.SystemBrushes.ControlDark,drawTextFrom,stringFormat);
				}
				else
				{
					e.Graphics.DrawString(this.Text,this.Font,System.Drawing.SystemBrushes.ControlText,drawTextFrom,stringFormat);
				}
				stringFormat.Dispose();
			}
			catch{}
		}

		private void poButton_Click(object sender, System.EventArgs e)
		{
			try
			{
				// A disabled button swallows the click, so subscribers never see it.
				if(m_bDisabled){return;}
				if(ButtonClicked != null)
				{
					ButtonClicked(this,e);
				}
			}
			catch{}
		}

		
	
		#region get/set
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public bool DefaultHighlight
		{
			get
			{
				// True only while the highlighted normal picture, index 3, is selected.
				return m_iNormalImageIndex == 3;
			}
			set
			{
				if(value == true)
				{
					m_iNormalImageIndex = 3;
				}
				else
				{
					m_iNormalImageIndex = 0;
				}
			
				// Resetting the current index keeps MouseMove's comparison with the normal index
				// valid after the switch; a disabled button keeps its disabled picture.
				m_iCurrentImageIndex = m_iNormalImageIndex;
				this.BackgroundImage = imageList1.Images[m_bDisabled ? m_iDisabledImageIndex : m_iNormalImageIndex];
			}
		}

		[System.ComponentModel.CategoryAttribute("Appearance")]
		public string ButtonText
		{
			get
			{
				return this.Text;
			}
			set
			{
				this.Text = value;
			}
		}
		[System.ComponentModel.CategoryAttribute("Appearance")]
		public bool Disabled
		{
			get
			{
				return m_bDisabled;
			}
			set
			{
				// Enabling shows the normal picture, not the last current one.
				m_bDisabled = value;
				if(m_bDisabled)
				{
					this.Cursor = System.Windows.Forms.Cursors.Default;
					this.BackgroundImage = imageList1.Images[m_iDisabledImageIndex];
				}
				else
				{
					this.Cursor = System.Windows.Forms.Cursors.Hand;
					this.BackgroundImage = imageList1.Images[m_iNormalImageIndex];
				}
			}
		}
		
		#endregion

	}
}
