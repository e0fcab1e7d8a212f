using System;

namespace porecovery
{
	/// <summary>
	/// Opens the page where a licence key is bought.
	/// </summary>
	public class BuyNowLink
	{
		public void goBuyNow()
		{
			System.Diagnostics.Process.Start("http://www.dranoren.example");
		}
	}
}
