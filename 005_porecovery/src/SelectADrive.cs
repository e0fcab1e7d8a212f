using System;
using System.Windows.Forms;

namespace porecovery
{
	public class SelectADrive : System.Windows.Forms.Form
	{
		public string m_strActionType;
		public Startup m_frmStartup;
	}
}
