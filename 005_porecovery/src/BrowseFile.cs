using System;
using System.Windows.Forms;

namespace porecovery
{
	public class BrowseFile : System.Windows.Forms.Form
	{
		public string m_strActionType;
		public Startup m_frmStartup;
	}
}
