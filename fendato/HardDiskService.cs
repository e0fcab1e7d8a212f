/*
 * Reports drive type, size, free space and cluster geometry through kernel32 disk queries, and
 * picks a backup disk and an image file name for callers. The constructor calls sortDisk, which
 * walks the logical drives. It lists removable drives in the instance's own list and stores the
 * fixed drive with the most free space in static fields shared by all instances, so each new
 * instance rescans and overwrites them. Each size query sets the Windows error mode, reads
 * GetLastError after GetDiskFreeSpace and restores the old mode, turning error 21 into -1.
 * getImgFileName joins the image directory, the name root and the instance number.
 */
using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Runtime.InteropServices; 
using UserExceptions;

namespace fendato
{
	#region "struct definition"

	/// <summary>
	/// Cluster geometry of one drive as returned by getDiskSectorInfo; all four fields are -1 when
	/// the query reports error 21.
	/// </summary>
	public struct DiskSectorInfo
	{
		public long BytePerSec;
		public long NumOfFreeClst;
		public long SecPerClst;
		public long TotalNumClst;
	}
	#endregion

	public class po_Disk_Info
	{
		#region "Dll import"
		[DllImport("kernel32", SetLastError=true)]
			public static extern int GetDriveType(string Path);
						
		[DllImport("kernel32", SetLastError=true)]
			public static extern bool GetDiskFreeSpaceEx(string Path,ref long bytesAvail,ref long bytesOnDisk,ref long freeBytesOnDisk);

		[DllImport("kernel32", SetLastError=true)]
			public static extern bool GetDiskFreeSpace(string Path,ref long SecPerClst,ref long BytPerSec,ref long NumOfFreeClst,ref long TotalNumOfClst);
		
		[DllImport("kernel32", SetLastError=true)]
			private static extern int GetLastError();

		[DllImport("kernel32", SetLastError=true)]
			private static extern void SetLastError(int iErrorCode);

		[DllImport("kernel32", SetLastError=true)]
			private static extern int SetErrorMode(int iErrorMode);	
		#endregion

		//enum for logical disk type
		private enum DriveType : int{
										DRIVE_UNKNOWN = 0,
										DRIVE_NO_ROOT_DIR = 1,
										DRIVE_REMOVABLE = 2,
										DRIVE_FIXED = 3,
										DRIVE_REMOTE = 4,
										DRIVE_CDROM = 5,
										DRIVE_RAMDISK=6
									}


		/// <summary>
		/// Passes sDisk unchanged to GetDriveType and maps the result to display text, so a fixed
		/// drive returning 3 gives "Fixed Disk"; any value outside 0 to 6 falls to "Unknown".
		/// </summary>
		public string getDiskType(String sDisk)
		{
			string sRet=null;
			DriveType enDriveType;
			enDriveType = (DriveType)GetDriveType(sDisk);
			switch(enDriveType)
			{
				case DriveType.DRIVE_UNKNOWN:
					sRet="The drive type cannot be determined.";
					break;
				case DriveType.DRIVE_NO_ROOT_DIR:
					sRet="The root path is invalid. For example, no volume is mounted at the path.";
					break;
				case DriveType.DRIVE_REMOVABLE:
					sRet="Removable Disk";
					break;
				case DriveType.DRIVE_FIXED:
					sRet="Fixed Disk";
					break;
				case DriveType.DRIVE_REMOTE:
					sRet = "Remote Drive";
					break;
				case DriveType.DRIVE_CDROM:
					sRet = "CD-ROM Drive";
					break;
				case DriveType.DRIVE_RAMDISK:
					sRet = "RAM Disk";
					break;
				default:
					sRet = "Unknown";
					break;
			}
			return sRet;
		}
	
		private ArrayList m_RemovableDisks = new ArrayList();	
		public po_Disk_Info()
		{
			sortDisk();
			// Only the first instance creates the image folder, \temp\po on the backup disk until a
			// caller sets m_Img_Dir. The check runs before m_iInstanceNum is set, while it is still
			// the default 0.
			if(m_iInstanceNum == 0)
			{
				DirectoryInfo objFolder = new DirectoryInfo(m_BackupDisk + m_Img_Dir);
				if(!objFolder.Exists)
				{
					objFolder.Create();
				}

			}
			m_iInstanceNum = m_iNumOfInstances++;
		}
	
		/// <summary>
		/// Passes sDrive as given, without the backslash that getDiskFreeSpace and getDiskSize
		/// append.
		/// </summary>
		public DiskSectorInfo getDiskSectorInfo(string sDrive)
		{
			long SecPerClst = 0;
			long BytPerSec = 0;
			long TotalNumClst = 0;
			long NumOfFreeClst = 0;
			DiskSectorInfo SectorInfo;	//keep disk info

			int iOldErrorMode =SetErrorMode(0x8007);
		
			GetDiskFreeSpace(sDrive, ref SecPerClst, ref BytPerSec, ref NumOfFreeClst, ref TotalNumClst);
			int iError;
			iError = GetLastError();
			SetLastError(0);
			if(21 == iError)
			{
				SectorInfo.BytePerSec = -1;
				SectorInfo.NumOfFreeClst = -1;
				SectorInfo.SecPerClst = -1;
				SectorInfo.TotalNumClst = -1;
			}
			else
			{
				SectorInfo.BytePerSec = BytPerSec;
				SectorInfo.NumOfFreeClst = NumOfFreeClst;
				SectorInfo.SecPerClst = SecPerClst;
				SectorInfo.TotalNumClst = TotalNumClst;

			}

			SetErrorMode(iOldErrorMode);
			return SectorInfo ;
		}


		/// <summary>
		/// Takes a drive name without a trailing backslash, as sortDisk supplies it, so "D:"
		/// becomes "D:\". Free bytes are free clusters × sectors per cluster × bytes per sector,
		/// for example 1,000 × 8 × 512 = 4,096,000.
		/// </summary>
		public long getDiskFreeSpace(string sDrive)
		{
			long SecPerClst = 0;
			long BytPerSec = 0;
			long TotalNumClst = 0;
			long NumOfFreeClst = 0;
			int iOldErrorMode =SetErrorMode(0x8007);
			SetLastError(0);

			sDrive = sDrive + @"\";

			GetDiskFreeSpace(sDrive, ref SecPerClst, ref BytPerSec, ref NumOfFreeClst, ref TotalNumClst);
			long lFreeBytesOnDisk;
			lFreeBytesOnDisk = NumOfFreeClst * SecPerClst * BytPerSec;
			int iError;
			// As in getDiskSize, the last error is cleared before the query, so only this query's
			// error 21 gives -1.
			iError = GetLastError();
			if(21 == iError)
			{
				lFreeBytesOnDisk = -1;
			}
			SetErrorMode(iOldErrorMode);
			return lFreeBytesOnDisk;
		}

		public string[] getRemovableDisks()
		{
			int iDisk = m_RemovableDisks.Count;
			string[] s = new String[iDisk];

			for(int i =0; i < iDisk; i ++)
			{
				s[i] = (String)m_RemovableDisks[i];
			}
			return s;

		}


		/// <summary>
		/// Free bytes of the backup disk as measured by the last sortDisk run; this is -1 if the
		/// fallback query on "C:" gave error 21.
		/// </summary>
		public long getBackupDiskSpace()
		{
			return m_BackupDiskFreeSpace;
		}

		public string getBackupDisk()
		{
			return m_BackupDisk;
		}
				
		/// <summary>
		/// With the default m_Img_Dir of "\temp\po", the directory becomes "c:\temp\po", and
		/// instance 0 gets "c:\temp\po\temp0.img". The prefixed directory is kept in m_Img_Dir, so
		/// later calls skip the prefix. A trailing backslash is dropped so the name root's own
		/// backslash is not doubled. m_Img_Dir must not be empty, because the check reads index
		/// len-1.
		/// </summary>
		public	string getImgFileName()
		{
			if(m_Img_Dir.CompareTo(m_Img_NameRoot + @"\po")==0)
			{
				m_Img_Dir = "c:" + m_Img_Dir;
			}
			
			int len = m_Img_Dir.Length;
			if( m_Img_Dir.Substring(len-1, 1).CompareTo("\\") == 0)
			{
				m_Img_Dir = m_Img_Dir.Substring(0,len-1);
			}

			return m_Img_Dir + m_Img_NameRoot + m_iInstanceNum.ToString() +".img";

		}
		
		/// <summary>
		/// Same steps as getDiskFreeSpace but with the total cluster count, for example 100,000 × 8
		/// × 512 = 409,600,000 bytes.
		/// </summary>
		public long getDiskSize(string sDrive)
		{
			long lTotalSize;
			long SecPerClst = 0;
			long BytPerSec = 0;
			long TotalNumClst = 0;
			long NumOfFreeClst = 0;

			int iOldErrorMode =SetErrorMode(0x8007);
			SetLastError(0);
			sDrive = sDrive + @"\";

			GetDiskFreeSpace(sDrive, ref SecPerClst, ref BytPerSec, ref NumOfFreeClst, ref TotalNumClst);
			lTotalSize = TotalNumClst * SecPerClst * BytPerSec;
			int iError;
			iError = GetLastError();
			if(21 == iError)
			{
				lTotalSize = -1;
			}
			SetErrorMode(iOldErrorMode);
			return lTotalSize;
		}
		static long m_BackupDiskFreeSpace = 0;
		static String m_BackupDisk = "c:";
		public static int m_iNumOfInstances = 0;
		/// <summary>
		/// Picks as backup disk the fixed drive with the most free space, so C: with 10 GB free and
		/// D: with 50 GB free gives D:. A later drive replaces the choice only when it has strictly
		/// more space. While the stored space is still 0, the next fixed drive is taken without
		/// comparison. With no fixed drive, the choice falls back to "C:".
		/// </summary>
		public void sortDisk()
		{
			string[] drives;
			drives = Directory.GetLogicalDrives();
			m_BackupDiskFreeSpace = 0;
			m_BackupDisk = null;
			m_RemovableDisks.Clear();
			for(int i =0; i < drives.Length;i ++)
			{
								
				// GetLogicalDrives returns roots such as "C:\"; trimming gives "C:", which
				// getDiskFreeSpace extends with its own backslash.
				string sDrive = drives[i].TrimEnd('\\');
				int iDriveType = GetDriveType(sDrive);

				int iErrCode = GetLastError();
				switch((DriveType)iDriveType)
				{
					case DriveType.DRIVE_REMOVABLE:
						
						// The list is cleared at the start of each call, so a drive is listed once.
						m_RemovableDisks.Add(sDrive);
						
							break;
					case DriveType.DRIVE_FIXED:
						if(m_BackupDiskFreeSpace == 0)
						{
							m_BackupDisk = sDrive;
							m_BackupDiskFreeSpace = getDiskFreeSpace(sDrive);
						}
						else if(getDiskFreeSpace(sDrive) > m_BackupDiskFreeSpace)
						{
								m_BackupDisk = sDrive;							
								m_BackupDiskFreeSpace = getDiskFreeSpace(sDrive);
						}
							break;
				}

			}
									
			if(m_BackupDisk == null)
			{
				m_BackupDisk = "C:";
				m_BackupDiskFreeSpace = getDiskFreeSpace(m_BackupDisk);
			}
		}
				
		public void removeImgFile(String strImgName)
		{
			System.IO.FileInfo imgFile = new FileInfo(strImgName);
			if( null != imgFile)
			{
				imgFile.Delete();
			}
		}
				
		public const String m_Img_NameRoot = @"\temp";
		public String m_Img_Dir = m_Img_NameRoot + @"\po";
		
		
		/// <summary>
		/// Set once from the shared counter, so successive instances get 0, 1, 2 and so on;
		/// getImgFileName uses it to number the image file.
		/// </summary>
		public int m_iInstanceNum;
		
	}

}
