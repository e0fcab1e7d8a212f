/*
 * Recovers images from a removable disk. It first copies the disk into an image file in a temp
 * directory, unless an existing image file is given. It then searches that file in two passes: a
 * FAT-based pass, used only when the boot values look valid, and a raw JPG scan that is given the
 * FAT pass's begin list. Searching, image creation and copying each run on their own thread, and
 * results come back only through the events raised by the On... methods. Fields such as m_Disk,
 * m_SrcDiskSize, m_DiskImageFile and m_DiskImageDestName are set by the public methods before each
 * thread starts, and the thread reads them.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Resources;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Threading;
using System.Windows.Forms;
namespace fendato
{
  public class fendato : System.ComponentModel.Component
  {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.Container components = null;

    private po_Disk_Info m_Disk_Info = null;
    private JPGFileFinder m_objJPGFF = new JPGFileFinder();
    private FileRead m_objFR;
    private FileAnalyzer m_objFA = new FileAnalyzer();
    /// <summary>
    /// Source drive; null when an existing image file is searched instead, which also makes
    /// cleanupImage leave files alone.
    /// </summary>
    private String m_Disk = null;
    /// <summary>
    /// When non-null, searchImages searches this file and does not create a new image.
    /// </summary>
    private String m_DiskImageFile = null;
    /// <summary>
    /// Byte count passed to FileRead.Read, set by recoverDisk or CreateDiskImage before any thread
    /// starts.
    /// </summary>
    private long m_SrcDiskSize = 0;
    private ThreadStart ImageSearch;
    private System.Threading.Thread m_thisThread = System.Threading.Thread.CurrentThread;
    private System.Threading.Thread m_SearchThread;
    private Thread m_CreateThread;
    private Thread m_CopyThread;
    /// <summary>
    /// Written by saveDiskImage before the copy thread starts; moveDiskImage reads it there.
    /// </summary>
    private String m_DiskImageDestName = null;
    /// <summary>
    /// Assigned to m_Img_Dir before every getImgFileName call; setDefaultTempDir replaces it.
    /// </summary>
    protected String m_strDefaultTempDir = @"c:\temp\po";

    public delegate void NewImageEventHandler(RecoveredImage objRI);
    public delegate void SearchDoneEventHandler(int iImgNum);
    public delegate void CreateDoneEventHandler(bool bSuccess);
    public delegate void StatusUpdateEventHandler(string strStatus);
    public delegate void FileReadEventHandler(int iReadPct);
    public delegate void CopyDoneEventHandler(bool bSuccess);

    [Category("Action"), Description("Fires when the new image is found.")]
    public event NewImageEventHandler NewImageEvent;

    [Category("Action"), Description("Fires when search is done.")]
    public event SearchDoneEventHandler SearchDoneEvent;

    [Category("Action"), Description("Fires when create is done.")]
    public event CreateDoneEventHandler CreateDoneEvent;

    [Category("Action"), Description("Fires when status is updated.")]
    public event StatusUpdateEventHandler StatusUpdateEvent;

    [Category("Action"), Description("Fires when one read step is finished.")]
    public event FileReadEventHandler FileReadEvent;

    [Category("Action"), Description("Fires when copy is done.")]
    public event CopyDoneEventHandler CopyDoneEvent;


    /// <summary>
    /// Does not create m_Disk_Info or subscribe to the finder events; only the parameterless
    /// constructor does that.
    /// </summary>
    public fendato(System.ComponentModel.IContainer container)
    {
      ///
      /// Required for Windows.Forms Class Composition Designer support
      ///
      container.Add(this);
      InitializeComponent();
    }

    public fendato()
    {
      InitializeComponent();
      m_Disk_Info = new po_Disk_Info();

      // Images found by both passes are forwarded into the single NewImageEvent stream.
      m_objJPGFF.ImageFoundEvent += new JPGFileFinder.ImageFoundEventHandler(ImageFoundEvent);
      m_objFA.ImageFoundEvent += new FileAnalyzer.ImageFoundEventHandler(ImageFATFoundEvent);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
    }
    #endregion

    #region event definition

    protected virtual void OnNewImageEvent(RecoveredImage objRI)
    {
      // Each On... method raises its event only when a handler is attached; calls made from
      // searchImages, createNewDiskImage and moveDiskImage run handlers on a worker thread, not
      // the UI thread.
      if (NewImageEvent != null)
        NewImageEvent(objRI);

    }

    protected virtual void OnSearchDoneEvent(int iImgNum)
    {
      if (SearchDoneEvent != null)
        SearchDoneEvent(iImgNum);
    }

    protected virtual void OnCreateDoneEvent(bool bSuccess)
    {
      if (CreateDoneEvent != null)
        CreateDoneEvent(bSuccess);
    }

    protected virtual void OnStatusUpdateEvent(string strStatus)
    {
      if (StatusUpdateEvent != null)
        StatusUpdateEvent(strStatus);
    }

    protected virtual void OnFileReadEvent(int iReadPct)
    {
      if (FileReadEvent != null)
        FileReadEvent(iReadPct);
    }

    protected virtual void OnCopyDoneEvent(bool bSuccess)
    {
      if (CopyDoneEvent != null)
        CopyDoneEvent(bSuccess);
    }
    #endregion

    public String[] getRemovableDisks()
    {
      return m_Disk_Info.getRemovableDisks();

    }

    /// <summary>
    /// Runs on m_SearchThread. If image creation fails, only CreateDoneEvent(false) is raised and
    /// SearchDoneEvent is not.
    /// </summary>
    protected void searchImages()
    {
      String strImgName;
      int iRet;

      if (m_DiskImageFile == null)
      {
        try
        {
          m_Disk_Info.m_Img_Dir = m_strDefaultTempDir;
          strImgName = m_Disk_Info.getImgFileName();
          bool retbool = createNewDiskImage();
          OnCreateDoneEvent(retbool);
          if (retbool == false)
            return;
        }
        catch (UserExceptions.UserExceptions ex)
        {
          MessageBox.Show(ex.exSource + ": " + ex.exErrorMessage);
          OnSearchDoneEvent(0);
          // Abort on the current thread throws ThreadAbortException, so the return below is not
          // reached.
          m_SearchThread.Abort();
          return;
        }
      }
      else
        strImgName = m_DiskImageFile;

      OnStatusUpdateEvent("Searching for images...");

      m_objFA.initiateAnalyzer(strImgName);
      BootInfo objBootInfo = m_objFA.readBootInfo();
      iRet = 0;

      // The FAT pass runs only when a sector count and the sector size are both nonzero; an image
      // whose boot values read as zero goes straight to the raw scan with the analyzer closed.
      if ((objBootInfo.no_sects != 0 || objBootInfo.sec_per_part != 0) && objBootInfo.bytes_per_sec != 0)
      {
        iRet = m_objFA.searchImageByFAT();
      }
      else
      {
        m_objFA.m_bSelected = false;
        m_objFA.closeImageFile();
      }


      // The raw scan is skipped when stopSearchImage set the analyzer's status to -1; its count is
      // added so SearchDoneEvent reports both passes together.
      if (-1 != m_objFA.m_SearchStatus)
      {
        m_objJPGFF.m_alImageBeginList = m_objFA.getImageBeginList();
        m_objFA.m_bSelected = false;

        iRet += m_objJPGFF.extractImage(strImgName, 30);

      }

      OnSearchDoneEvent(iRet);
      m_SearchThread.Abort();
    }

    /// <summary>
    /// Returns 0 when the search thread started, -1 for an unreadable or empty source, -2 when the
    /// source is not smaller than the backup space, and -3 on UserExceptions. A null strDisk skips
    /// all size checks and searches strDiskImageFile directly.
    /// </summary>
    public int recoverDisk(String strDisk, String strDiskImageFile)
    {
      if (strDisk == null)
      {
        m_Disk = strDisk;
        m_SrcDiskSize = 0;
        m_DiskImageFile = strDiskImageFile;

        ImageSearch = new ThreadStart(searchImages);
        m_SearchThread = new Thread(ImageSearch);
        m_SearchThread.Start();

        return 0;
      }

      try
      {
        m_SrcDiskSize = m_Disk_Info.getDiskSize(strDisk);

        m_Disk = strDisk;
        m_DiskImageFile = strDiskImageFile;

        // The check is strict: a 1,474,560-byte disk with 1,474,560 bytes of backup space returns
        // -2.
        if (m_SrcDiskSize < m_Disk_Info.getBackupDiskSpace() && m_SrcDiskSize > 0)
        {
          ImageSearch = new ThreadStart(searchImages);
          m_SearchThread = new Thread(ImageSearch);
          m_SearchThread.Start();

          return 0;
        }
        else
        {
          if (m_SrcDiskSize <= 0)
            return -1;
          else
            return -2;

        }
      }
      catch (UserExceptions.UserExceptions ex)
      {
        MessageBox.Show(ex.exSource + ":" + ex.exErrorMessage);
        return -3;
      }

    }

    public void ImageFoundEvent(RecoveredImage objRI)
    {
      OnNewImageEvent(objRI);
    }

    public void ImageFATFoundEvent(RecoveredImage objRI)
    {
      OnNewImageEvent(objRI);
    }

    public void FileReadOneStepEvent(int iReadPct)
    {
      OnFileReadEvent(iReadPct);
    }

    public DiskInfo getDiskInfo(String sDisk)
    {
      DiskInfo objDiskInfo = new DiskInfo();
      objDiskInfo.diskName = sDisk;

      objDiskInfo.diskSize = m_Disk_Info.getDiskSize(sDisk);
      // A size of -1 or 0 marks the drive "Not Ready"; type and free space are still queried.
      if (objDiskInfo.diskSize == -1 || objDiskInfo.diskSize == 0)
        objDiskInfo.diskStatus = "Not Ready";
      else
        objDiskInfo.diskStatus = "Ready";

      objDiskInfo.diskType = m_Disk_Info.getDiskType(sDisk);
      objDiskInfo.diskFreeSpace = m_Disk_Info.getDiskFreeSpace(sDisk);

      return objDiskInfo;
    }

    /// <summary>
    /// Deletes the temp image only when it came from a disk, then resets both workers' flags and
    /// statuses so that a later stop or search starts fresh.
    /// </summary>
    public void cleanupImage()
    {
      if (m_Disk != null)
        try
        {
          m_Disk_Info.removeImgFile(m_Disk_Info.getImgFileName());
        }
        catch (System.IO.IOException e)
        {
          MessageBox.Show(e.Source + ":" + e.Message);
        }

      m_objFA.m_bSelected = false;
      m_objJPGFF.m_bSelected = false;

      m_objFA.m_SearchStatus = 0;
      m_objJPGFF.m_SearchStatus = 0;

    }

    /// <summary>
    /// Returns true at once; the real result arrives through CopyDoneEvent.
    /// </summary>
    public bool saveDiskImage(String strTgtFileName)
    {

      ThreadStart CopyDelegate = new ThreadStart(moveDiskImage);
      m_CopyThread = new Thread(CopyDelegate);
      m_DiskImageDestName = strTgtFileName;
      m_CopyThread.Start();

      return true;

    }

    /// <summary>
    /// Copies m_SrcDiskSize bytes from m_Disk into the temp image in CalculateReadStepSize chunks
    /// and forwards progress as FileReadEvent. A -1 from Read means the copy was interrupted, so
    /// the partial file is removed.
    /// </summary>
    protected bool createNewDiskImage()
    {
      bool Retcode = true;
      OnStatusUpdateEvent("Analyzing disk. Do not remove disk from drive.");

      //      backup disk

      try
      {
        m_Disk_Info.getBackupDisk();
        m_Disk_Info.m_Img_Dir = m_strDefaultTempDir;
        m_objFR = new FileRead(m_Disk);
        // A new reader is made on each run; StopCreateDiskImage acts on the latest one.
        m_objFR.FileReadOneStepEvent += new FileRead.FileReadOneStepEventHandler(FileReadOneStepEvent);

        String strImgName = m_Disk_Info.getImgFileName();

        long lStepSize = CalculateReadStepSize();
        long lFileSize = m_objFR.Read(strImgName, m_SrcDiskSize, lStepSize);
        if (-1 == lFileSize)
        {
          m_Disk_Info.removeImgFile(strImgName);
          OnStatusUpdateEvent("Disk Image Creation Interupted.");
          Retcode = false;

        }
        else
          OnStatusUpdateEvent("Disk Image Created Succesfully.");

      }

      catch (UserExceptions.UserExceptions exUE)
      {
        MessageBox.Show(exUE.exSource + ": " + exUE.exErrorMessage);
        OnStatusUpdateEvent("Disk Image Creation failed.");

        return false;
      }

      return Retcode;
    }

    /// <summary>
    /// Checks the size synchronously and returns the image path at once, or null when the drive is
    /// not ready; completion is reported by CreateDoneEvent from m_CreateThread.
    /// </summary>
    public String CreateDiskImage(String strDisk)
    {

      m_SrcDiskSize = m_Disk_Info.getDiskSize(strDisk);
      if (-1 == m_SrcDiskSize || 0 == m_SrcDiskSize)
      {
        MessageBox.Show("The drive is not ready or the disk is not readable, please make sure the disk is inserted properly.");
        return null;
      }

      m_Disk = strDisk;
      m_Disk_Info.m_Img_Dir = m_strDefaultTempDir;
      String strImgName = m_Disk_Info.getImgFileName();

      ThreadStart CreateDelegate = new ThreadStart(CreateThreadFunc);
      m_CreateThread = new Thread(CreateDelegate);
      m_CreateThread.Start();
      return strImgName;
    }

    /// <summary>
    /// If UserExceptions escapes, no CreateDoneEvent is raised.
    /// </summary>
    public void CreateThreadFunc()
    {
      bool bRet;

      try
      {
        bRet = createNewDiskImage();
      }
      catch (UserExceptions.UserExceptions exUe)
      {
        MessageBox.Show(exUe.exSource + ": " + exUe.exErrorMessage);
        return;
      }

      OnCreateDoneEvent(bRet);
    }

    /// <summary>
    /// The step is the cluster size, or 512 when clusters are at most 512 bytes. It is doubled for
    /// each bit of the cluster count above 6 and capped at 4 MiB. Example: 512 bytes × 8 sectors =
    /// 4096 and 2,000 clusters give log2 ≈ 10.97, truncated to 10, so 4096 × 2^4 = 65,536.
    /// </summary>
    public long CalculateReadStepSize()
    {
      DiskSectorInfo objDSI = m_Disk_Info.getDiskSectorInfo(m_Disk);
      long lStepSize = 0;

      long lClstSize = objDSI.BytePerSec * objDSI.SecPerClst;
      if (lClstSize <= 512)
        lStepSize = 512;
      else
      {
        int iNumDigit = (int)(Math.Log10(objDSI.TotalNumClst) / Math.Log10(2));
        if (iNumDigit <= 6)
          lStepSize = lClstSize;
        else
        {
          int iMulTimes = (int)System.Math.Pow(2.0, (iNumDigit - 6));
          lStepSize = lClstSize * iMulTimes;
          if (lStepSize > 4096 * 1024)
            lStepSize = 4096 * 1024;
        }
      }

      return lStepSize;
    }

    /// <summary>
    /// Before any createNewDiskImage run, m_objFR is still unassigned.
    /// </summary>
    public void StopCreateDiskImage()
    {
      m_objFR.setInteruped(true);
    }

    /// <summary>
    /// Indexes run through the FAT pass's images first, then the raw scan's. With 3 FAT and 5 raw
    /// images, index 4 maps to raw index 1 and index 8 returns null.
    /// </summary>
    public Image readFullImage(int iIdx)
    {
      int iFATImgCnt = m_objFA.getImageCount();
      int iRawImgCnt = m_objJPGFF.getImageCount();

      if (iFATImgCnt > iIdx)
        return m_objFA.readImageFromDIFile(iIdx);
      else
        if (iIdx < (iFATImgCnt + iRawImgCnt))
        return m_objJPGFF.readImageFromDIFile(iIdx - iFATImgCnt);
      else
        return null;
    }

    /// <summary>
    /// Marks only a worker that is currently selected; searchImages reads the analyzer's -1 to skip
    /// the raw scan.
    /// </summary>
    public void stopSearchImage()
    {
      if (m_objFA.m_bSelected == true)
        m_objFA.m_SearchStatus = -1;

      if (m_objJPGFF.m_bSelected == true)
        m_objJPGFF.m_SearchStatus = -1;

    }


    public void setDefaultTempDir(String strDefaultTempDir)
    {
      m_strDefaultTempDir = strDefaultTempDir;
    }

    /// <summary>
    /// Runs on m_CopyThread. Any existing target is deleted, which FileInfo.Delete ignores when the
    /// file is absent, and the temp image is then moved there. On IOException it reports false and
    /// aborts its own thread.
    /// </summary>
    protected void moveDiskImage()
    {
      String strTgtFileName = m_DiskImageDestName;

      FileInfo objSrcFile = new FileInfo(m_Disk_Info.getImgFileName());

      try
      {
        if (objSrcFile != null)
        {
          FileInfo objTgtFile = new FileInfo(strTgtFileName);

          if (objTgtFile != null)
            objTgtFile.Delete();
          objSrcFile.MoveTo(strTgtFileName);
          OnCopyDoneEvent(true);
        }
        else
          OnCopyDoneEvent(false);

      }
      catch (IOException e)
      {
        OnCopyDoneEvent(false);
        MessageBox.Show(e.Source + ":" + e.Message);
        m_CopyThread.Abort();
      }

    }

  }
}
