using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;

namespace porecovery
{
	/// <summary>
	/// Searches a drive or a disk image file with fendato and shows each picture found as a
	/// torveren tile, to enlarge, inspect and save.
	/// </summary>
	public class RecoveryResult : System.Windows.Forms.Form
	{
		#region VariableDefinition
		private System.Windows.Forms.Label lblStatus;
		private poProgressBar.poProgressBar pgbSearch;
		private System.Windows.Forms.FlowLayoutPanel pnlImages;
		private poButton.poButton btnStop;
		private poButton.poButton btnSave;
		private poButton.poButton btnClose;

		private Startup m_frmStartup;
		private string m_strDrive;
		private string m_strImageFile;
		private fendato.fendato m_objFendato;
		private int m_iImageCount = 0;
		/// <summary>
		/// True from recoverDisk until SearchDoneEvent or a failed CreateDoneEvent.
		/// </summary>
		private bool m_bBusy = false;
		/// <summary>
		/// True while a drive is still being copied to the temporary disk image.
		/// </summary>
		private bool m_bCreating = false;
		private bool m_bClosePending = false;
		#endregion

		public RecoveryResult(Startup frmStartup, string strDrive, string strImageFile)
		{
			m_frmStartup = frmStartup;
			m_strDrive = strDrive;
			m_strImageFile = strImageFile;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.pgbSearch = new poProgressBar.poProgressBar();
			this.pnlImages = new System.Windows.Forms.FlowLayoutPanel();
			this.btnStop = new poButton.poButton();
			this.btnSave = new poButton.poButton();
			this.btnClose = new poButton.poButton();
			this.SuspendLayout();
			this.lblStatus.Font = new System.Drawing.Font("Arial", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.lblStatus.Location = new System.Drawing.Point(16, 16);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(456, 24);
			this.lblStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.pgbSearch.Location = new System.Drawing.Point(488, 12);
			this.pgbSearch.Name = "pgbSearch";
			this.pgbSearch.Size = new System.Drawing.Size(208, 30);
			this.pnlImages.AutoScroll = true;
			this.pnlImages.BackColor = System.Drawing.Color.White;
			this.pnlImages.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pnlImages.Location = new System.Drawing.Point(16, 56);
			this.pnlImages.Name = "pnlImages";
			this.pnlImages.Size = new System.Drawing.Size(680, 424);
			this.btnStop.ButtonText = "Stop";
			this.btnStop.Location = new System.Drawing.Point(445, 504);
			this.btnStop.Name = "btnStop";
			this.btnStop.ButtonClicked += new poButton.poButton.buttonClicked(this.btnStop_ButtonClicked);
			this.btnSave.ButtonText = "Save";
			this.btnSave.Location = new System.Drawing.Point(533, 504);
			this.btnSave.Name = "btnSave";
			this.btnSave.ButtonClicked += new poButton.poButton.buttonClicked(this.btnSave_ButtonClicked);
			this.btnClose.ButtonText = "Close";
			this.btnClose.Location = new System.Drawing.Point(621, 504);
			this.btnClose.Name = "btnClose";
			this.btnClose.ButtonClicked += new poButton.poButton.buttonClicked(this.btnClose_ButtonClicked);
			this.ClientSize = new System.Drawing.Size(712, 544);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.pgbSearch);
			this.Controls.Add(this.pnlImages);
			this.Controls.Add(this.btnStop);
			this.Controls.Add(this.btnSave);
			this.Controls.Add(this.btnClose);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.Name = "RecoveryResult";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "DranoRen Recovery - Recovered Images";
			this.Load += new System.EventHandler(this.RecoveryResult_Load);
			this.Closing += new System.ComponentModel.CancelEventHandler(this.RecoveryResult_Closing);
			this.Closed += new System.EventHandler(this.RecoveryResult_Closed);
			this.ResumeLayout(false);
		}

		private void RecoveryResult_Load(object sender, System.EventArgs e)
		{
			m_objFendato = new fendato.fendato();
			m_objFendato.NewImageEvent += new fendato.fendato.NewImageEventHandler(fendato_NewImageEvent);
			m_objFendato.SearchDoneEvent += new fendato.fendato.SearchDoneEventHandler(fendato_SearchDoneEvent);
			m_objFendato.CreateDoneEvent += new fendato.fendato.CreateDoneEventHandler(fendato_CreateDoneEvent);
			m_objFendato.StatusUpdateEvent += new fendato.fendato.StatusUpdateEventHandler(fendato_StatusUpdateEvent);
			m_objFendato.FileReadEvent += new fendato.fendato.FileReadEventHandler(fendato_FileReadEvent);

			m_bBusy = true;
			m_bCreating = (m_strDrive != null);
			pgbSearch.startProgress();
			int iRet = m_objFendato.recoverDisk(m_strDrive, m_strImageFile);
			if (0 != iRet)
			{
				searchEnded();
				lblStatus.Text = "The search could not be started.";
				if (-1 == iRet)
				{
					MessageBox.Show("The drive is not ready or the disk is not readable, please make sure the disk is inserted properly.");
				}
				else if (-2 == iRet)
				{
					MessageBox.Show("There is not enough free disk space for the disk image of this drive.");
				}
			}
		}

		#region fendato events
		// fendato raises its events on its worker threads; each handler hands on to the window's
		// thread.

		private void fendato_NewImageEvent(fendato.RecoveredImage objRI)
		{
			postToWindow(new fendato.fendato.NewImageEventHandler(addImage), objRI);
		}

		private void fendato_SearchDoneEvent(int iImgNum)
		{
			postToWindow(new fendato.fendato.SearchDoneEventHandler(searchDone), iImgNum);
		}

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

		private void postToWindow(Delegate method, object arg)
		{
			if (this.IsHandleCreated && !this.IsDisposed)
			{
				this.BeginInvoke(method, new object[] { arg });
			}
		}
		#endregion

		private void addImage(fendato.RecoveredImage objRI)
		{
			m_iImageCount++;
			torveren.torveren tile = new torveren.torveren();
			tile.Size = new System.Drawing.Size(150, 150);
			// The tile number counts from 1 in arrival order, which is readFullImage's index + 1.
			tile.Tag = m_iImageCount;
			tile.m_strImageType = objRI.m_strExt;
			tile.m_bLicensedKey = m_frmStartup.m_bLicensedKey;
			tile.loadImage(objRI.m_objImage);
			tile.showImagename(true, "Image " + m_iImageCount + "." + objRI.m_strExt);
			tile.OnImageClicked += new torveren.torveren.imageClicked(tile_OnImageClicked);
			tile.OnImageDoubleClicked += new torveren.torveren.imageDoubleClicked(tile_OnImageDoubleClicked);
			tile.OnImageInfoClicked += new torveren.torveren.imageInfoClicked(tile_OnImageInfoClicked);
			pnlImages.Controls.Add(tile);
		}

		private void searchDone(int iImgNum)
		{
			searchEnded();
			lblStatus.Text = iImgNum + " pictures found.";
		}

		private void createDone(bool bSuccess)
		{
			m_bCreating = false;
			if (!bSuccess)
			{
				searchEnded();
			}
		}

		private void showStatus(string strStatus)
		{
			lblStatus.Text = strStatus;
		}

		private void searchEnded()
		{
			m_bBusy = false;
			m_bCreating = false;
			pgbSearch.stopProgress();
			btnStop.Disabled = true;
			if (m_bClosePending)
			{
				this.Close();
			}
		}

		#region tiles
		private void tile_OnImageClicked(object sender)
		{
			foreach (torveren.torveren tile in pnlImages.Controls)
			{
				if (tile != sender)
				{
					tile.deselectThisControl();
				}
			}
		}

		private void tile_OnImageDoubleClicked(object sender)
		{
			torveren.torveren tile = (torveren.torveren)sender;
			Image img = readFullImage(tile);
			if (img != null)
			{
				// Mono's libgdiplus draws no 24-bit picture on an X display with RENDER, so the
				// window gets a 32-bit copy; it shows the same picture everywhere.
				tile.setImageEnlarged(new Bitmap(img));
				img.Dispose();
			}
			tile.viewImageEnlarged();
			tile.setImageEnlarged(null);
		}

		private void tile_OnImageInfoClicked(object sender)
		{
			torveren.torveren tile = (torveren.torveren)sender;
			tile.setImageEnlarged(readFullImage(tile));
			tile.viewImageProperty();
			tile.setImageEnlarged(null);
		}

		private Image readFullImage(torveren.torveren tile)
		{
			return m_objFendato.readFullImage((int)tile.Tag - 1);
		}
		#endregion

		private void btnStop_ButtonClicked(object sender, System.EventArgs e)
		{
			if (m_bCreating)
			{
				m_objFendato.StopCreateDiskImage();
			}
			else if (m_bBusy)
			{
				m_objFendato.stopSearchImage();
			}
		}

		private void btnSave_ButtonClicked(object sender, System.EventArgs e)
		{
			bool bSelected = false;
			foreach (torveren.torveren tile in pnlImages.Controls)
			{
				bSelected = bSelected || tile.m_bSelected;
			}
			if (!bSelected)
			{
				MessageBox.Show("Please tick the pictures to save first.");
				return;
			}
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.Description = "Choose the folder for the recovered pictures.";
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				int iSaved = saveSelectedImages(dlg.SelectedPath);
				MessageBox.Show(iSaved + " pictures saved to " + dlg.SelectedPath + ".");
			}
			dlg.Dispose();
		}

		/// <summary>
		/// Writes each ticked tile's full picture as "Image N.jpg" or "Image N.tif" in its own
		/// format; unlicensed, the picture carries the demo notice. A 32-bit copy is stamped and
		/// saved: GDI+ draws on no indexed (grayscale) picture, and Mono's libgdiplus corrupts its
		/// heap when it encodes a read TIFF that carries another program's tags. Returns the
		/// number written.
		/// </summary>
		internal int saveSelectedImages(string strFolder)
		{
			int iSaved = 0;
			foreach (torveren.torveren tile in pnlImages.Controls)
			{
				if (!tile.m_bSelected)
				{
					continue;
				}
				Image imgRead = readFullImage(tile);
				if (imgRead == null)
				{
					continue;
				}
				Image img = new Bitmap(imgRead);
				imgRead.Dispose();
				if (!m_frmStartup.m_bLicensedKey)
				{
					torveren.ImageEnlarge.addWaterMark(img);
				}
				bool bTiff = (tile.m_strImageType == "tif");
				string strName = "Image " + tile.Tag + (bTiff ? ".tif" : ".jpg");
				img.Save(Path.Combine(strFolder, strName), bTiff ? ImageFormat.Tiff : ImageFormat.Jpeg);
				img.Dispose();
				iSaved++;
			}
			return iSaved;
		}

		private void btnClose_ButtonClicked(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// A running search or copy is stopped first; the window closes when fendato reports the
		/// end.
		/// </summary>
		private void RecoveryResult_Closing(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (m_bBusy)
			{
				m_bClosePending = true;
				e.Cancel = true;
				btnStop_ButtonClicked(this, EventArgs.Empty);
			}
		}

		private void RecoveryResult_Closed(object sender, System.EventArgs e)
		{
			if (m_objFendato != null)
			{
				m_objFendato.cleanupImage();
			}
			m_frmStartup.Show();
		}
	}
}
