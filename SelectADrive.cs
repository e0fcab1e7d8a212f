using System;
using System.Drawing;
using System.Windows.Forms;

namespace porecovery
{
	/// <summary>
	/// Lists the removable drives. For "Recovery" Next opens RecoveryResult on the chosen drive;
	/// for "CreateImage" it copies the drive into a disk image file and saves it where the user says.
	/// </summary>
	public class SelectADrive : System.Windows.Forms.Form
	{
		#region VariableDefinition
		private System.Windows.Forms.Label lblSelect;
		private System.Windows.Forms.ListView lvwDrives;
		private System.Windows.Forms.Label lblStatus;
		private poProgressBar.poProgressBar pgbCreate;
		private poButton.poButton btnStop;
		private poButton.poButton btnBack;
		private poButton.poButton btnNext;

		/// <summary>
		/// "Recovery" or "CreateImage".
		/// </summary>
		public string m_strActionType;
		public Startup m_frmStartup;
		private fendato.fendato m_objFendato;
		private bool m_bNext = false;
		private bool m_bCreating = false;
		/// <summary>
		/// True while a disk image made here waits to be saved or removed.
		/// </summary>
		private bool m_bImageMade = false;
		#endregion

		public SelectADrive()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblSelect = new System.Windows.Forms.Label();
			this.lvwDrives = new System.Windows.Forms.ListView();
			this.lblStatus = new System.Windows.Forms.Label();
			this.pgbCreate = new poProgressBar.poProgressBar();
			this.btnStop = new poButton.poButton();
			this.btnBack = new poButton.poButton();
			this.btnNext = new poButton.poButton();
			this.SuspendLayout();
			this.lblSelect.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblSelect.Location = new System.Drawing.Point(16, 16);
			this.lblSelect.Name = "lblSelect";
			this.lblSelect.Size = new System.Drawing.Size(520, 20);
			this.lblSelect.Text = "Select a removable drive:";
			this.lvwDrives.FullRowSelect = true;
			this.lvwDrives.HideSelection = false;
			this.lvwDrives.Location = new System.Drawing.Point(16, 44);
			this.lvwDrives.MultiSelect = false;
			this.lvwDrives.Name = "lvwDrives";
			this.lvwDrives.Size = new System.Drawing.Size(520, 160);
			this.lvwDrives.TabIndex = 0;
			this.lvwDrives.View = System.Windows.Forms.View.Details;
			this.lvwDrives.Columns.Add("Drive", 200, HorizontalAlignment.Left);
			this.lvwDrives.Columns.Add("Type", 120, HorizontalAlignment.Left);
			this.lvwDrives.Columns.Add("Size", 100, HorizontalAlignment.Right);
			this.lvwDrives.Columns.Add("Status", 90, HorizontalAlignment.Left);
			this.lblStatus.Location = new System.Drawing.Point(16, 216);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(300, 30);
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pgbCreate.Location = new System.Drawing.Point(328, 216);
			this.pgbCreate.Name = "pgbCreate";
			this.pgbCreate.Size = new System.Drawing.Size(208, 30);
			this.pgbCreate.Visible = false;
			this.btnStop.ButtonText = "Stop";
			this.btnStop.Location = new System.Drawing.Point(16, 264);
			this.btnStop.Name = "btnStop";
			this.btnStop.Visible = false;
			this.btnStop.ButtonClicked += new poButton.poButton.buttonClicked(this.btnStop_ButtonClicked);
			this.btnBack.ButtonText = "Back";
			this.btnBack.Location = new System.Drawing.Point(373, 264);
			this.btnBack.Name = "btnBack";
			this.btnBack.ButtonClicked += new poButton.poButton.buttonClicked(this.btnBack_ButtonClicked);
			this.btnNext.ButtonText = "Next";
			this.btnNext.Location = new System.Drawing.Point(461, 264);
			this.btnNext.Name = "btnNext";
			this.btnNext.ButtonClicked += new poButton.poButton.buttonClicked(this.btnNext_ButtonClicked);
			this.ClientSize = new System.Drawing.Size(552, 304);
			this.Controls.Add(this.lblSelect);
			this.Controls.Add(this.lvwDrives);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.pgbCreate);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.btnNext);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "SelectADrive";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Load += new System.EventHandler(this.SelectADrive_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.SelectADrive_Closing);
			this.Closed += new System.EventHandler(this.SelectADrive_Closed);
			this.ResumeLayout(false);
		}

		private void SelectADrive_Load(object sender, System.EventArgs e)
		{
			if (m_strActionType == "CreateImage")
			{
				this.Text = "DranoRen Recovery - Create a Disk Image";
			}
			else
			{
				this.Text = "DranoRen Recovery - Recovery from a Removable Drive";
			}

			m_objFendato = new fendato.fendato();
			m_objFendato.CreateDoneEvent += new fendato.fendato.CreateDoneEventHandler(fendato_CreateDoneEvent);
			m_objFendato.StatusUpdateEvent += new fendato.fendato.StatusUpdateEventHandler(fendato_StatusUpdateEvent);
			m_objFendato.FileReadEvent += new fendato.fendato.FileReadEventHandler(fendato_FileReadEvent);
			m_objFendato.CopyDoneEvent += new fendato.fendato.CopyDoneEventHandler(fendato_CopyDoneEvent);

			foreach (string strDisk in m_objFendato.getRemovableDisks())
			{
				DiskInfo objDiskInfo = m_objFendato.getDiskInfo(strDisk);
				ListViewItem item = new ListViewItem(objDiskInfo.diskName);
				item.SubItems.Add(objDiskInfo.diskType);
				item.SubItems.Add((objDiskInfo.diskSize / 1024 / 1024) + " MB");
				item.SubItems.Add(objDiskInfo.diskStatus);
				lvwDrives.Items.Add(item);
			}
		}

		private void btnNext_ButtonClicked(object sender, System.EventArgs e)
		{
			if (m_bCreating)
			{
				return;
			}
			if (lvwDrives.SelectedItems.Count == 0)
			{
				MessageBox.Show("Please select a drive.");
				return;
			}
			string strDrive = lvwDrives.SelectedItems[0].Text;

			if (m_strActionType == "CreateImage")
			{
				// null means fendato has already told the user that the drive is not ready.
				if (m_objFendato.CreateDiskImage(strDrive) == null)
				{
					return;
				}
				m_bCreating = true;
				m_bImageMade = true;
				showCreating(true);
			}
			else
			{
				RecoveryResult rr = new RecoveryResult(m_frmStartup, strDrive, null);
				rr.Show();
				m_bNext = true;
				this.Close();
			}
		}

		private void showCreating(bool bCreating)
		{
			pgbCreate.Visible = bCreating;
			btnStop.Visible = bCreating;
			if (bCreating)
			{
				pgbCreate.startProgress();
			}
			else
			{
				pgbCreate.stopProgress();
			}
		}

		#region fendato events
		// fendato raises its events on its worker threads; each handler hands on to the window's
		// thread.

		private void fendato_CreateDoneEvent(bool bSuccess)
		{
			postToWindow(new fendato.fendato.CreateDoneEventHandler(createDone), bSuccess);
		}

		private void fendato_StatusUpdateEvent(string strStatus)
		{
			postToWindow(new fendato.fendato.StatusUpdateEventHandler(showStatus), strStatus);
		}

		private void fendato_FileReadEvent(int iReadPct)
		{
			postToWindow(new fendato.fendato.StatusUpdateEventHandler(showStatus), "Reading disk: " + iReadPct + "%");
		}

		private void fendato_CopyDoneEvent(bool bSuccess)
		{
			postToWindow(new fendato.fendato.CopyDoneEventHandler(copyDone), bSuccess);
		}

		private void postToWindow(Delegate method, object arg)
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				this.BeginInvoke(method, new object[] { arg });
			}
		}
		#endregion

		private void showStatus(string strStatus)
		{
			lblStatus.Text = strStatus;
		}

		private void createDone(bool bSuccess)
		{
			m_bCreating = false;
			showCreating(false);
			if (bSuccess)
			{
				SaveFileDialog dlg = new SaveFileDialog();
				dlg.Filter = "Disk image files (*.img)|*.img";
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					lblStatus.Text = "Saving the disk image...";
					m_objFendato.saveDiskImage(dlg.FileName);
					dlg.Dispose();
					return;
				}
				dlg.Dispose();
			}
			m_objFendato.cleanupImage();
			m_bImageMade = false;
		}

		private void copyDone(bool bSuccess)
		{
			if (bSuccess)
			{
				m_bImageMade = false;
				lblStatus.Text = "The disk image was saved.";
				MessageBox.Show("The disk image was saved.");
			}
			else
			{
				lblStatus.Text = "The disk image could not be saved.";
				MessageBox.Show("The disk image could not be saved.");
			}
		}

		private void btnStop_ButtonClicked(object sender, System.EventArgs e)
		{
			if (m_bCreating)
			{
				m_objFendato.StopCreateDiskImage();
			}
		}

		private void btnBack_ButtonClicked(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// A copy still running is stopped and the window stays until fendato reports the end.
		/// </summary>
		private void SelectADrive_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_bCreating)
			{
				e.Cancel = true;
				m_objFendato.StopCreateDiskImage();
			}
		}

		private void SelectADrive_Closed(object sender, System.EventArgs e)
		{
			if (m_bImageMade)
			{
				m_objFendato.cleanupImage();
			}
			if (!m_bNext)
			{
				m_frmStartup.Show();
			}
		}
	}
}
