using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace porecovery
{
	/// <summary>
	/// Lets the user choose a disk image file, then opens RecoveryResult to search it.
	/// </summary>
	public class BrowseFile : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblFile;
		private System.Windows.Forms.TextBox txtFile;
		private poButton.poButton btnBrowse;
		private poButton.poButton btnNext;
		private poButton.poButton btnBack;

		public Startup m_frmStartup;
		/// <summary>
		/// Set when Next hands on to RecoveryResult, so closing does not show Startup again.
		/// </summary>
		private bool m_bNext = false;

		public BrowseFile()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblFile = new System.Windows.Forms.Label();
			this.txtFile = new System.Windows.Forms.TextBox();
			this.btnBrowse = new poButton.poButton();
			this.btnNext = new poButton.poButton();
			this.btnBack = new poButton.poButton();
			this.SuspendLayout();
			this.lblFile.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblFile.Location = new System.Drawing.Point(16, 24);
			this.lblFile.Name = "lblFile";
			this.lblFile.Size = new System.Drawing.Size(440, 20);
			this.lblFile.Text = "Select the disk image file to recover images from:";
			this.txtFile.Location = new System.Drawing.Point(16, 56);
			this.txtFile.Name = "txtFile";
			this.txtFile.Size = new System.Drawing.Size(352, 20);
			this.txtFile.TabIndex = 0;
			this.btnBrowse.ButtonText = "Browse...";
			this.btnBrowse.Location = new System.Drawing.Point(381, 54);
			this.btnBrowse.Name = "btnBrowse";
			this.btnBrowse.ButtonClicked += new poButton.poButton.buttonClicked(this.btnBrowse_ButtonClicked);
			this.btnBack.ButtonText = "Back";
			this.btnBack.Location = new System.Drawing.Point(293, 120);
			this.btnBack.Name = "btnBack";
			this.btnBack.ButtonClicked += new poButton.poButton.buttonClicked(this.btnBack_ButtonClicked);
			this.btnNext.ButtonText = "Next";
			this.btnNext.Location = new System.Drawing.Point(381, 120);
			this.btnNext.Name = "btnNext";
			this.btnNext.ButtonClicked += new poButton.poButton.buttonClicked(this.btnNext_ButtonClicked);
			this.ClientSize = new System.Drawing.Size(472, 160);
			this.Controls.Add(this.lblFile);
			this.Controls.Add(this.txtFile);
			this.Controls.Add(this.btnBrowse);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "BrowseFile";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DranoRen Recovery - Recovery from a Disk Image File";
			this.Closed += new System.EventHandler(this.BrowseFile_Closed);
			this.ResumeLayout(false);
		}

		private void btnBrowse_ButtonClicked(object sender, System.EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();
			dlg.Filter = "Disk image files (*.img)|*.img|All files (*.*)|*.*";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				txtFile.Text = dlg.FileName;
			}
			dlg.Dispose();
		}

		private void btnNext_ButtonClicked(object sender, System.EventArgs e)
		{
			if (txtFile.Text == "" || !File.Exists(txtFile.Text))
			{
				MessageBox.Show("Please select an existing disk image file.");
				return;
			}
			RecoveryResult rr = new RecoveryResult(m_frmStartup, null, txtFile.Text);
			rr.Show();
			m_bNext = true;
			this.Close();
		}

		private void btnBack_ButtonClicked(object sender, System.EventArgs e)
		{
			this.Close();
		}

		private void BrowseFile_Closed(object sender, System.EventArgs e)
		{
			if (!m_bNext)
			{
				m_frmStartup.Show();
			}
		}
	}
}
