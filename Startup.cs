/*
 * Runs the application's start screen, a fixed-size window that offers three tasks as
 * hover-sensitive pictures, along with help, exit, website, buy and key-entry controls. Hovering a
 * task picture sets the description label and stores the picture's bounds in m_activerect, and
 * Startup_Paint then draws a frame around that rectangle. Leaving the picture restores the default
 * text and clears the rectangle. Clicking a task opens another form, hands it a reference to this
 * one and hides this window. On load, control positions are reset, the licence check decides
 * whether the buy and key buttons show, and tooltips are attached.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Diagnostics;
using Microsoft.Win32;

namespace porecovery
{
	public partial class Startup : System.Windows.Forms.Form
	{
		#region VariableDefinition
		private System.Windows.Forms.Label lblDesc;
		private System.Windows.Forms.PictureBox pbxRecoveryDrive;
		private System.Windows.Forms.PictureBox pbxRecoveryFile;
		private System.Windows.Forms.PictureBox pbxDiskImage;

		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Within this form, only checkLicenseKey sets this; it stays false until the load-time
		/// check finds a licence.
		/// </summary>
		public bool m_bLicensedKey = false;
		/// <summary>
		/// Default text that lblDesc returns to whenever no task picture is hovered.
		/// </summary>
		private string m_strDesc;
		/// <summary>
		/// Bounds of the hovered task picture in form coordinates, or Rectangle.Empty when none is
		/// hovered; Startup_Paint reads it to place the frame.
		/// </summary>
		private System.Drawing.Rectangle m_activerect;
		private System.Windows.Forms.Label lblDranoRen;
		private System.Windows.Forms.PictureBox pbxHelp;
		private System.Windows.Forms.ImageList imglstHelp;
		private System.Windows.Forms.PictureBox pbxExit;
		private System.Windows.Forms.ImageList imglstExit;
		private System.Windows.Forms.Label lblVersion;
		private poButton.poButton btnBuyNow;
		private poButton.poButton btnEnterKey;
		/// <summary>
		/// Created with the form and used only by the Buy Now button.
		/// </summary>
		private BuyNowLink m_BuyNowURL = new BuyNowLink();
		#endregion

		#region ConstructorAndDestructor

		public Startup()
		{
			InitializeComponent();
			// Set after InitializeComponent so the label already exists.
			lblDesc.ForeColor = Color.FromArgb(102, 102, 102);
			m_strDesc = "Select a task from the right pane.";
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

		#endregion

		/// <summary>
		/// Builds every control, loads images and image lists from the form's resources, and wires
		/// the mouse, click, load, close and paint handlers. setControlPos later replaces many of
		/// the positions set here.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(Startup));
			this.lblDesc = new System.Windows.Forms.Label();
			this.pbxRecoveryDrive = new System.Windows.Forms.PictureBox();
			this.pbxRecoveryFile = new System.Windows.Forms.PictureBox();
			this.pbxDiskImage = new System.Windows.Forms.PictureBox();
			this.lblDranoRen = new System.Windows.Forms.Label();
			this.pbxHelp = new System.Windows.Forms.PictureBox();
			this.imglstHelp = new System.Windows.Forms.ImageList(this.components);
			this.pbxExit = new System.Windows.Forms.PictureBox();
			this.imglstExit = new System.Windows.Forms.ImageList(this.components);
			this.lblVersion = new System.Windows.Forms.Label();
			this.btnBuyNow = new poButton.poButton();
			this.btnEnterKey = new poButton.poButton();
			this.SuspendLayout();
			// 
			// lblDesc
			// 
			this.lblDesc.BackColor = System.Drawing.Color.Transparent;
			this.lblDesc.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDesc.Location = new System.Drawing.Point(128, 192);
			this.lblDesc.Name = "lblDesc";
			this.lblDesc.Size = new System.Drawing.Size(104, 200);
			this.lblDesc.TabIndex = 0;
			this.lblDesc.Text = "Select a task from the right pane.";
			this.pbxRecoveryDrive.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxRecoveryDrive.Image = ((System.Drawing.Image)(resources.GetObject("pbxRecoveryDrive.Image")));
			this.pbxRecoveryDrive.Location = new System.Drawing.Point(280, 200);
			this.pbxRecoveryDrive.Name = "pbxRecoveryDrive";
			this.pbxRecoveryDrive.Size = new System.Drawing.Size(310, 51);
			this.pbxRecoveryDrive.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxRecoveryDrive.TabIndex = 1;
			this.pbxRecoveryDrive.TabStop = false;
			this.pbxRecoveryDrive.Click += new System.EventHandler(this.pbxRecoveryDrive_Click);
			this.pbxRecoveryDrive.MouseEnter += new System.EventHandler(this.pbxRecoveryDrive_MouseEnter);
			this.pbxRecoveryDrive.MouseLeave += new System.EventHandler(this.pbxRecoveryDrive_MouseLeave);
			this.pbxRecoveryFile.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxRecoveryFile.Image = ((System.Drawing.Image)(resources.GetObject("pbxRecoveryFile.Image")));
			this.pbxRecoveryFile.Location = new System.Drawing.Point(280, 272);
			this.pbxRecoveryFile.Name = "pbxRecoveryFile";
			this.pbxRecoveryFile.Size = new System.Drawing.Size(310, 51);
			this.pbxRecoveryFile.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxRecoveryFile.TabIndex = 2;
			this.pbxRecoveryFile.TabStop = false;
			this.pbxRecoveryFile.Click += new System.EventHandler(this.pbxRecoveryFile_Click);
			this.pbxRecoveryFile.MouseEnter += new System.EventHandler(this.pbxRecoveryFile_MouseEnter);
			this.pbxRecoveryFile.MouseLeave += new System.EventHandler(this.pbxRecoveryFile_MouseLeave);
			this.pbxDiskImage.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxDiskImage.Image = ((System.Drawing.Image)(resources.GetObject("pbxDiskImage.Image")));
			this.pbxDiskImage.Location = new System.Drawing.Point(280, 344);
			this.pbxDiskImage.Name = "pbxDiskImage";
			this.pbxDiskImage.Size = new System.Drawing.Size(310, 51);
			this.pbxDiskImage.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxDiskImage.TabIndex = 3;
			this.pbxDiskImage.TabStop = false;
			this.pbxDiskImage.Click += new System.EventHandler(this.pbxDiskImage_Click);
			this.pbxDiskImage.MouseEnter += new System.EventHandler(this.pbxDiskImage_MouseEnter);
			this.pbxDiskImage.MouseLeave += new System.EventHandler(this.pbxDiskImage_MouseLeave);
			this.lblDranoRen.BackColor = System.Drawing.Color.Transparent;
			this.lblDranoRen.Cursor = System.Windows.Forms.Cursors.Hand;
			this.lblDranoRen.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblDranoRen.ForeColor = System.Drawing.Color.White;
			this.lblDranoRen.Location = new System.Drawing.Point(280, 504);
			this.lblDranoRen.Name = "lblDranoRen";
			this.lblDranoRen.Size = new System.Drawing.Size(140, 21);
			this.lblDranoRen.TabIndex = 33;
			this.lblDranoRen.Text = "www.DranoRen.example";
			this.lblDranoRen.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.lblDranoRen.Click += new System.EventHandler(this.lblDranoRen_Click);
			this.lblDranoRen.MouseEnter += new System.EventHandler(this.lblDranoRen_MouseEnter);
			this.lblDranoRen.MouseLeave += new System.EventHandler(this.lblDranoRen_MouseLeave);
			this.pbxHelp.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxHelp.Image = ((System.Drawing.Image)(resources.GetObject("pbxHelp.Image")));
			this.pbxHelp.Location = new System.Drawing.Point(672, 8);
			this.pbxHelp.Name = "pbxHelp";
			this.pbxHelp.Size = new System.Drawing.Size(28, 29);
			this.pbxHelp.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxHelp.TabIndex = 34;
			this.pbxHelp.TabStop = false;
			this.pbxHelp.Click += new System.EventHandler(this.pbxHelp_Click);
			this.pbxHelp.MouseEnter += new System.EventHandler(this.pbxHelp_MouseEnter);
			this.pbxHelp.MouseLeave += new System.EventHandler(this.pbxHelp_MouseLeave);
			// 
			// imglstHelp
			// 
			this.imglstHelp.ImageSize = new System.Drawing.Size(28, 29);
			this.imglstHelp.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstHelp.ImageStream")));
			this.imglstHelp.TransparentColor = System.Drawing.Color.Transparent;
			this.pbxExit.Cursor = System.Windows.Forms.Cursors.Hand;
			this.pbxExit.Image = ((System.Drawing.Image)(resources.GetObject("pbxExit.Image")));
			this.pbxExit.Location = new System.Drawing.Point(632, 392);
			this.pbxExit.Name = "pbxExit";
			this.pbxExit.Size = new System.Drawing.Size(33, 32);
			this.pbxExit.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
			this.pbxExit.TabIndex = 35;
			this.pbxExit.TabStop = false;
			this.pbxExit.Click += new System.EventHandler(this.pbxExit_Click);
			this.pbxExit.MouseEnter += new System.EventHandler(this.pbxExit_MouseEnter);
			this.pbxExit.MouseLeave += new System.EventHandler(this.pbxExit_MouseLeave);
			// 
			// imglstExit
			// 
			this.imglstExit.ImageSize = new System.Drawing.Size(33, 32);
			this.imglstExit.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imglstExit.ImageStream")));
			this.imglstExit.TransparentColor = System.Drawing.Color.Transparent;
			this.lblVersion.BackColor = System.Drawing.Color.Transparent;
			this.lblVersion.Cursor = System.Windows.Forms.Cursors.Arrow;
			this.lblVersion.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblVersion.ForeColor = System.Drawing.Color.White;
			this.lblVersion.Location = new System.Drawing.Point(600, 504);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(104, 16);
			this.lblVersion.TabIndex = 36;
			this.lblVersion.Text = "Version: 2.0";
			this.lblVersion.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.btnBuyNow.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnBuyNow.BackgroundImage")));
			this.btnBuyNow.ButtonText = "Buy Now";
			this.btnBuyNow.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnBuyNow.DefaultHighlight = false;
			this.btnBuyNow.Disabled = false;
			this.btnBuyNow.Location = new System.Drawing.Point(104, 504);
			this.btnBuyNow.Name = "btnBuyNow";
			this.btnBuyNow.Size = new System.Drawing.Size(75, 24);
			this.btnBuyNow.TabIndex = 38;
			this.btnBuyNow.Click += new System.EventHandler(this.btnBuyNow_ButtonClicked);
			this.btnEnterKey.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("btnEnterKey.BackgroundImage")));
			this.btnEnterKey.ButtonText = "Enter Key";
			this.btnEnterKey.Cursor = System.Windows.Forms.Cursors.Hand;
			this.btnEnterKey.DefaultHighlight = false;
			this.btnEnterKey.Disabled = false;
			this.btnEnterKey.Location = new System.Drawing.Point(480, 504);
			this.btnEnterKey.Name = "btnEnterKey";
			this.btnEnterKey.Size = new System.Drawing.Size(75, 24);
			this.btnEnterKey.TabIndex = 39;
			this.btnEnterKey.Click += new System.EventHandler(this.btnEnterKey_ButtonClicked);
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = new System.Drawing.Size(712, 556);
			this.Controls.Add(this.btnEnterKey);
			this.Controls.Add(this.btnBuyNow);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.pbxExit);
			this.Controls.Add(this.pbxDiskImage);
			this.Controls.Add(this.pbxRecoveryDrive);
			this.Controls.Add(this.pbxHelp);
			this.Controls.Add(this.pbxRecoveryFile);
			this.Controls.Add(this.lblDesc);
			this.Controls.Add(this.lblDranoRen);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "Startup";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DranoRen Recovery";
			this.Load += new System.EventHandler(this.Startup_Load);
			this.Closed += new System.EventHandler(this.Startup_Closed);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.Startup_Paint);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main() 
		{
			// Application.Run keeps the message loop going until this form closes.
			Application.Run(new Startup());
		}


		#region ButtonAccess

		private void pbxRecoveryDrive_MouseEnter(object sender, System.EventArgs e)
		{
			lblDesc.Text = "Recovery images from a removable media like SmartMedia or CompactFlash.";
			// The picture's own Location can be used directly because the task pictures are direct
			// children of the form, so the frame lands in the same coordinates.
			m_activerect.Location = pbxRecoveryDrive.Location;
			m_activerect.Size = pbxRecoveryDrive.Size;
			// Refresh forces an immediate repaint so Startup_Paint moves the frame to the hovered
			// picture.
			this.Refresh();
		}

		private void pbxRecoveryFile_MouseEnter(object sender, System.EventArgs e)
		{
			lblDesc.Text = "Recovery images from a disk image file created by DranoRen Recovery or other programes.";
			m_activerect.Location = pbxRecoveryFile.Location;
			m_activerect.Size = pbxRecoveryFile.Size;
			this.Refresh();
		}

		private void pbxDiskImage_MouseEnter(object sender, System.EventArgs e)
		{
			lblDesc.Text = "Create a disk image file from the removable media like SmartMedia or CompactFlash.";
			m_activerect.Location = pbxDiskImage.Location;
			m_activerect.Size = pbxDiskImage.Size;
			this.Refresh();
		}

		/// <summary>
		/// All three task pictures share one reset path through clearActiveTask.
		/// </summary>
		private void pbxRecoveryDrive_MouseLeave(object sender, System.EventArgs e)
		{
			clearActiveTask();
		}

		private void pbxRecoveryFile_MouseLeave(object sender, System.EventArgs e)
		{
			clearActiveTask();
		}

		private void pbxDiskImage_MouseLeave(object sender, System.EventArgs e)
		{
			clearActiveTask();
		}

		/// <summary>
		/// Undoes a task's MouseEnter: the default description and no frame.
		/// </summary>
		private void clearActiveTask()
		{
			lblDesc.Text = m_strDesc;
			m_activerect = System.Drawing.Rectangle.Empty;
			// A task's Click hides the form before the pointer leaves; Mono would show a hidden
			// form again on Refresh.
			if (this.Visible)
			{
				this.Refresh();
			}
		}

		private void Startup_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			try
			{
				// m_activerect stays empty, with zero width, until a task picture is hovered, so
				// no frame is drawn at startup. The frame is grown by iThick on every side: a
				// 310x51 picture at (270,200) gets a frame at (268,198) sized 314x55.
				if (m_activerect.Width > 0)
				{
					int iThick = 2;
					Pen p = new Pen(Color.FromArgb(0, 51, 153), iThick);
					Rectangle rt = new System.Drawing.Rectangle(m_activerect.Left - iThick,
																m_activerect.Top - iThick,
																m_activerect.Width + 2 * iThick,
																m_activerect.Height + 2 * iThick);
					e.Graphics.DrawRectangle(p, rt);
					p.Dispose();
				}
			}
			catch{}
		}

		private void pbxRecoveryDrive_Click(object sender, System.EventArgs e)
		{
			SelectADrive sp = new SelectADrive();
			// The same SelectADrive form serves both recovery and image creation; this string
			// chooses the mode.
			sp.m_strActionType = "Recovery";
			sp.m_frmStartup = this;
			sp.Show();
			// Startup is hidden, not closed, because closing it runs Startup_Closed and exits the
			// application. The child form gets m_frmStartup to reach it again.
			this.Hide();
		}

		private void pbxRecoveryFile_Click(object sender, System.EventArgs e)
		{
			// File-based recovery uses its own form and sets no action type.
			BrowseFile fr = new BrowseFile();
			fr.m_frmStartup = this;
			fr.Show();
			this.Hide();
		}

		private void pbxDiskImage_Click(object sender, System.EventArgs e)
		{
			SelectADrive sp = new SelectADrive();
			// CreateImage selects the imaging mode of the shared drive-selection form.
			sp.m_strActionType = "CreateImage";
			sp.m_frmStartup = this;
			sp.Show();
			this.Hide();
		}

		private void lblDranoRen_MouseEnter(object sender, System.EventArgs e)
		{
			lblDranoRen.ForeColor = Color.Orange;
		}

		private void lblDranoRen_MouseLeave(object sender, System.EventArgs e)
		{
			lblDranoRen.ForeColor = Color.White;
		}

		private void lblDranoRen_Click(object sender, System.EventArgs e)
		{
			// Opens the website through the shell, normally in the default browser.
			System.Diagnostics.Process.Start("http://www.dranoren.example");
		}

		private void btnBuyNow_ButtonClicked(object sender, System.EventArgs e)
		{
			// Buying is handed entirely to BuyNowLink.
			m_BuyNowURL.goBuyNow();
		}

		private void btnEnterKey_ButtonClicked(object sender, System.EventArgs e)
		{
			EnterKey eky = new EnterKey();
			try
			{
				eky.setKeyFocus();
				// The licence is rechecked whatever the dialog returns, and the dialog is disposed
				// on every path, including exceptions.
				if (eky.ShowDialog() == DialogResult.OK)
				{
					checkLicenseKey();
					eky.Dispose();
				} else
				{
					checkLicenseKey();
					eky.Dispose();
				}
			} catch
			{
				// An exception from the dialog is swallowed here, and the licence state then stays
				// as it was.
				eky.Dispose();
			}
		}

		/// <summary>
		/// Both buttons and m_bLicensedKey are always set together. If the check throws, the
		/// previous state stays.
		/// </summary>
		private void checkLicenseKey()
		{
			try
			{
				ValidateKey vk = new ValidateKey();
				// A new ValidateKey is made on each call; this runs at load and again after every
				// key dialog.
				if (vk.isLicensed())
				{
					btnBuyNow.Visible = false;
					btnEnterKey.Visible = false;
					m_bLicensedKey = true;
				}
				else
				{
					btnBuyNow.Visible = true;
					btnEnterKey.Visible = true;
					m_bLicensedKey = false;
				}
			} catch {}

		}
		#endregion

		private void pbxHelp_MouseEnter(object sender, System.EventArgs e)
		{
			try
			{
				// Image 1 is the hover image and image 0 is the normal one. The catch covers an
				// image list with fewer images.
				pbxHelp.Image = imglstHelp.Images[1];
			}
			catch {}
		}

		private void pbxHelp_MouseLeave(object sender, System.EventArgs e)
		{
			try
			{
				pbxHelp.Image = imglstHelp.Images[0];
			}
			catch {}
		}

		private void pbxHelp_Click(object sender, System.EventArgs e)
		{
			// The help file is looked up in the executable's folder.
			System.Diagnostics.Process.Start(Application.StartupPath + @"\porecovery.chm");
		}

		private void Startup_Load(object sender, System.EventArgs e)
		{
			// These positions override the designer values, so set layout changes here. For
			// example, lblDesc.Top becomes 208 instead of 192.
			setControlPos();
			// The licence check runs during Load, so the buy and key buttons are already shown or
			// hidden before the form first appears.
			checkLicenseKey();
			CreateMyToolTip();
		}

		private void setControlPos()
		{
			try
			{
				// Width and Height are the outer window size including the border, unlike the
				// designer's ClientSize of 712x556.
				this.Width = 714;
				this.Height = 585;
				pbxHelp.Left = 672;
				pbxHelp.Top = 8;
				lblDesc.Left = 128;
				lblDesc.Top = 208;
				// The task pictures move 10 pixels left of their designer position of 280, so the
				// hover frame follows them through m_activerect.
				pbxRecoveryDrive.Left = 270;
				pbxRecoveryDrive.Top = 200;
				pbxRecoveryFile.Left = 270;
				pbxRecoveryFile.Top = 272;
				pbxDiskImage.Left = 270;
				pbxDiskImage.Top = 344;
				lblDranoRen.Left = 280;
				lblDranoRen.Top = 504;
				lblVersion.Top = 504;
				// This right-aligns the version label: 714 - 104 = 610.
				lblVersion.Left = this.Width - lblVersion.Width;

				// The buy and key buttons share row 504 with the website and version labels.
				btnBuyNow.Left = 168;
				btnBuyNow.Top = 504;
				btnEnterKey.Left = 488;
				btnEnterKey.Top = 504;

				pbxExit.Left = 640;
				pbxExit.Top = 424;
			}
			catch {}
		}


		/// <summary>
		/// Attaches hover text to the help and exit pictures; ShowAlways lets the tips appear even
		/// when the form is not the active window.
		/// </summary>
		private void CreateMyToolTip()
		{
			// The tooltip is added to components so it is disposed with the form.
			System.Windows.Forms.ToolTip ToolTip1 = new System.Windows.Forms.ToolTip(components);
			ToolTip1.ShowAlways = true;
			ToolTip1.SetToolTip(this.pbxHelp, "Help");
			ToolTip1.SetToolTip(this.pbxExit, "Exit");
		}

		private void pbxExit_Click(object sender, System.EventArgs e)
		{
			// Closing raises Closed, which runs Startup_Closed and ends the application.
			this.Close();
		}

		private void pbxExit_MouseEnter(object sender, System.EventArgs e)
		{
			try
			{
				// Uses the same two-image swap as the help picture, with the same catch for a
				// short image list.
				pbxExit.Image = imglstExit.Images[1];
			}
			catch {}
		}

		private void pbxExit_MouseLeave(object sender, System.EventArgs e)
		{
			try
			{
				pbxExit.Image = imglstExit.Images[0];
			}
			catch {}
		}

		private void Startup_Closed(object sender, System.EventArgs e)
		{
			try
			{
				// Releases the form along with its components container, which holds the image
				// lists and the tooltip.
				Dispose();
				// Application.Exit still runs if Dispose throws.
				Application.Exit();
			} 
			catch (Exception)
			{
				Application.Exit();
			}
		}
	}
}
