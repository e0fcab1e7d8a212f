/*
 * Reads and writes a LicenseKey value under a fixed HKLM subkey; isLicensed accepts it only if it
 * has at least 16 characters and its first 14, uppercased, equal a fixed code.
 */
using System;
using Microsoft.Win32;
namespace porecovery
{
	/// <summary>
	/// Validates the license key stored in the registry.
	/// </summary>
	public class ValidateKey
	{
		private string strKeyPath = @"Software\GarvaRo\DranoRenRecovery";

		public ValidateKey()
		{
		}
		public bool isLicensed()
		{
			string dKey = readKey();

			// The 16-character minimum also keeps Substring(0,14) from throwing on short keys,
			// including the empty result of readKey.
			if (dKey.Length < 16)
			{
				return false;
			}
			else
			{
				string strCode = dKey.Substring(0,14).ToUpper();
				if (strCode == "XXXX-XXXX-XXXX") return true;
				return false;
			}
		}
		public string readKey()
		{
			RegistryKey rkey = Registry.LocalMachine.OpenSubKey(strKeyPath);
			// A missing subkey yields an empty string instead of null.
			if (rkey == null) return "";
			string theKey = rkey.GetValue("LicenseKey", "").ToString();
			rkey.Close();
			return theKey;
		}
		public bool writeKey(string newKey)
		{
			// CreateSubKey opens the subkey, creating it if absent.
			RegistryKey rkey = Registry.LocalMachine.CreateSubKey(strKeyPath);
			rkey.SetValue("LicenseKey", newKey);
			rkey.Close();
			return true;
		}

	}
}
