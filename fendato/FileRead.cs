/*
 * Copies a raw disk, opened by device name through kernel32 CreateFile and ReadFile, into an image
 * file in fixed-size steps. A caller constructs it with the device name, may subscribe to
 * FileReadOneStepEvent for percent progress, and calls Read. Calling setInteruped(true) stops the
 * copy before the next step. The native handle is opened and closed within each Read call.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.ComponentModel;
using System.IO; 
using System.Windows.Forms;
using UserExceptions;


namespace fendato
{
	/// Read a disk or image file through the Win32 API.// 
	internal class FileRead
    {
		/// <summary>
		/// Receives the percentage of lDiskSize written so far.
		/// </summary>
		public delegate void FileReadOneStepEventHandler(int iReadPct);

        /// <summary>
        /// Win32 values passed to CreateFile: read access, opening only an existing device, and
        /// read and write sharing so others can keep using the disk during the copy.
        /// </summary>
        const uint GENERIC_READ = 0x80000000; 
        const uint OPEN_EXISTING = 0x00000003; 
        const uint FILE_SHARE_READ = 0x00000001;
        const uint FILE_SHARE_WRITE = 0x00000002;
		
		/// <summary>
		/// Native handle held as an int; CreateFile returns -1, the invalid-handle value, on
		/// failure.
		/// </summary>
		private int handle;

        /// <summary>
        /// Open only while Read runs; Read closes it in its finally block.
        /// </summary>
        public BinaryWriter m_Writer = null;
        private string m_FileName;
        /// <summary>
        /// Checked before each read step; once set, Read returns -1.
        /// </summary>
        private bool m_bInterupted;

        [Category("Action"),
            Description("Fires when one read step is finished.")]
        public event FileReadOneStepEventHandler FileReadOneStepEvent;

        protected virtual void OnFileReadOneStepEvent(int iReadPct)
        {
            if (FileReadOneStepEvent != null)
            {
                FileReadOneStepEvent(iReadPct);
            }
        }

		[DllImport("kernel32", SetLastError=true)]
		static extern int CreateFile(
			string filename, 
			uint desiredAccess,  
			uint shareMode,  
			uint attributes,  
			uint creationDisposition,  
			uint flagsAndAttributes,  
			uint templateFile );  

		/// <summary>
		/// Reads into an unmanaged pointer, so callers must run in an unsafe context with a pinned
		/// buffer.
		/// </summary>
		[DllImport("kernel32", SetLastError=true)]
		static extern unsafe bool ReadFile(int hFile, void * lpBuffer, 
			int nBytesToRead, int * nBytesRead, int overlapped);
        
		[DllImport("kernel32", SetLastError=true)]
		static extern unsafe bool DeviceIoControl(
			int hFile,
			uint iControlCode,
			void * lpRegIn,
			int nRegInSize,
			void * lpRegOut,
			int nRegOutSize,
			ref int nBytesRead,
			uint overlapped
		);  // see Platform SDK documentation

		[DllImport("kernel32", SetLastError=true)]
		static extern int GetLastError();

		[DllImport("kernel32", SetLastError=true)]
		static extern void CloseHandle(int handle);

		/// <summary>
		///       The Constructor//
		/// </summary>
		public FileRead(string filename)
		{
            m_FileName = filename;
            m_bInterupted = false;
		}

        public void setInteruped(bool bInterupted)
        {
            m_bInterupted = bInterupted;
        }

        public bool getInteruped()
        {
            return m_bInterupted;
        }

        /// <summary>
        /// Copies the disk into a new file strImgName, lStepSize bytes a read, until lDiskSize
        /// bytes or the end of the disk. Returns the bytes written, or -1 once interrupted.
        /// </summary>
        public unsafe long Read(string strImgName, long lDiskSize, long lStepSize)
        {
            long lWritten = 0;
            // One buffer of lStepSize bytes is reused for every step.
            byte[] buffer = new byte[lStepSize];
            try
            {
                // The "\\.\" prefix opens the name in the Win32 device namespace, so m_FileName
                // names a device rather than a file path.
                handle = CreateFile(@"\\.\" + m_FileName, GENERIC_READ, FILE_SHARE_READ | FILE_SHARE_WRITE, 0, OPEN_EXISTING, 0, 0);
                if (-1 == handle)
                {
                    throw new UserExceptions.UserExceptions("FileRead.Read", "Cannot open the disk " + m_FileName + " (error " + GetLastError() + ").", 9);
                }
                m_Writer = new BinaryWriter(new FileStream(strImgName, FileMode.Create, FileAccess.Write));
                while (lWritten < lDiskSize && !m_bInterupted)
                {
                    int iRead = 0;
                    // The last step may be shorter: 1,000,000 bytes in 65,536-byte steps leaves
                    // 16,960 bytes for the 16th read.
                    int iToRead = (int)Math.Min(lStepSize, lDiskSize - lWritten);
                    // Pinning keeps the garbage collector from moving the buffer while the native
                    // read fills it.
                    fixed (byte* pBuffer = buffer)
                    {
                        // A failed read or a zero-byte read ends the copy without an error; the
                        // bytes already written stay in the file.
                        if (!ReadFile(handle, pBuffer, iToRead, &iRead, 0) || 0 == iRead)
                        {
                            break;
                        }
                    }
                    m_Writer.Write(buffer, 0, iRead);
                    lWritten += iRead;
                    // Progress is a whole percentage: 250 of 1000 bytes gives 25.
                    OnFileReadOneStepEvent((int)(lWritten * 100 / lDiskSize));
                }
            }
            finally
            {
                // Runs even when CreateFile fails or a write throws, so the output file and the
                // handle are always released.
                if (m_Writer != null)
                {
                    m_Writer.Close();
                }
                closeReadFile();
            }
            // An interruption takes precedence over the byte count, even if the copy had finished.
            return m_bInterupted ? -1 : lWritten;
        }

        public void closeReadFile() 
		{
            if (-1 != handle)
            {
                CloseHandle(handle);
            }
		}
    }
}
