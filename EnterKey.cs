using System;
using System.Drawing;
using System.Windows.Forms;

namespace porecovery
{
	/// <summary>
	/// Dialog where the user types a licence key; OK stores it for ValidateKey to check.
	/// </summary>
	public class EnterKey : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblKey;
		private System.Windows.Forms.TextBox txtKey;
		private poButton.poToolButton btnOK;
		private poButton.poToolButton btnCancel;

		public EnterKey()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblKey = new System.Windows.Forms.Label();
			this.txtKey = new System.Windows.Forms.TextBox();
			this.btnOK = new poButton.poToolButton();
			this.btnCancel = new poButton.poToolButton();
			this.SuspendLayout();
			this.lblKey.Location = new System.Drawing.Point(16, 16);
			this.lblKey.Name = "lblKey";
			this.lblKey.Size = new System.Drawing.Size(264, 16);
			this.lblKey.Text = "Enter your licence key:";
			this.txtKey.Location = new System.Drawing.Point(16, 40);
			this.txtKey.Name = "txtKey";
			this.txtKey.Size = new System.Drawing.Size(264, 20);
			this.txtKey.TabIndex = 0;
			this.btnOK.Location = new System.Drawing.Point(120, 72);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 24);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			this.btnCancel.Location = new System.Drawing.Point(205, 72);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 24);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(296, 112);
			this.Controls.Add(this.lblKey);
			this.Controls.Add(this.txtKey);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EnterKey";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Enter Key";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Called before ShowDialog, so the text box becomes the active control once the dialog shows.
		/// </summary>
		public void setKeyFocus()
		{
			this.ActiveControl = txtKey;
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{
			ValidateKey vk = new ValidateKey();
			vk.writeKey(txtKey.Text);
			this.DialogResult = btnOK.DialogResult;
			this.Close();
		}

		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.DialogResult = btnCancel.DialogResult;
			this.Close();
		}
	}
}
