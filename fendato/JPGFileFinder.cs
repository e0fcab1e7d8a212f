/*
 * Carves JPEG and TIFF images out of a raw file, such as a disk image, by scanning for their
 * header byte patterns. extractImage opens the file and shares its stream and BinaryReader with
 * locateImageFile, which it calls repeatedly. Each candidate is read into memory and decoded, and
 * only decodable ones get their begin and end offsets stored and a 120-pixel-wide thumbnail sent
 * through ImageFoundEvent. The search ends at end of file or when m_SearchStatus becomes
 * STOP_SEARCH, and then SearchDoneEvent fires. readImageFromDIFile later reopens the file by name
 * to read a stored image in full.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Collections;
using UserExceptions;

namespace fendato
{
	public class JPGFileFinder	//this class is to find the JPEG image from one file
	{
		private const short STOP_SEARCH = -1;
		private const short NO_SEARCH = 0;
		private const short SEARCHING = 1;
		private const short FINISH = 2;
		private const int JPEG_FILE = 1;
		private const int TIF_FILE = 2;

		//Begin of member variables
		private String m_DiskImageFileName;
		private FileStream m_objFS = null;
		public  bool m_bSelected;
		public  short m_SearchStatus;
		
		public  ArrayList	 m_alImagePosList; //This is the array list for the image position in the file
		public  ArrayList	 m_alImageBeginList;
		
		protected long		m_lImageBegin;
		protected long 		m_lImageEnd;
		protected long 		m_lMaxImageSize = 4*1024*1024;
		protected BinaryReader	m_objBR;
					
		public long 		m_lDIFileSize;
		/// <summary>
		/// Offset reached after each round of extractImage's loop; together with m_lDIFileSize it
		/// gives progress through the file.
		/// </summary>
		public long			m_lDISearchPos;
		
		
		//End of member variables
	
	
		//Begin of construction and destruction
		public JPGFileFinder()
		{
			//Code for constructor
			m_lImageBegin = 0;
			m_lImageEnd = 0;
			m_lDIFileSize = 0;
			m_lDISearchPos = 0;
			m_SearchStatus = NO_SEARCH;
			m_bSelected = false;
			m_alImagePosList = new ArrayList();
			
		}
		//End of construction and destruction
	
		//Begin if member functions
		public int locateImageFile(long lImageSize, FileStream fs)
		{
			// Reads through m_objBR, which must wrap fs as set by extractImage. Each round reads
			// 256 bytes, tests 4-byte windows starting at 0 to 252, and steps back 16 bytes when
			// nothing matched, so a pattern split across two reads is seen whole in the next. The
			// net advance is 240 bytes, from 0 to 256 and back to 240. The header scan gives up 40
			// MiB past its start.
			int len = 16, buff_size = 256;
			int found = 0;
			byte[] readBytes;
			long maxImageSize =  40960 * 1024;
	
			m_lImageBegin = fs.Position + 1;
			
				while(found == 0 &&  STOP_SEARCH != m_SearchStatus &&  fs.Length > fs.Position && ( fs.Position - m_lImageBegin) < maxImageSize)
				{
					readBytes =  m_objBR.ReadBytes(buff_size);
					int rl = readBytes.Length; 
					for(int i = 0; i < buff_size-3 && i < rl-3; i++)
					{
						
						// FF D8 FF followed by any byte from E0 to EF is a JPEG start marker; the
						// TIFF branch matches the "II" and "MM" byte-order headers with 42.
						if(0xff== readBytes[i] && 0xD8 == readBytes[i+1] && 0xff == readBytes[i+2] && 0xE0 == (readBytes[i+3] & 0xF0)) 
							// is a jpeg picture
						{
							// The stream has already moved past the whole buffer, so the offset of
							// byte i is Position - rl + i, rl being 256 except for a short read
							// near end of file.
							m_lImageBegin = fs.Position - rl + i;
							found = JPEG_FILE;
							break;
						}
						else if(('I' == readBytes[i] && 'I' == readBytes[i+1] && 42 == readBytes[i+2] && 0x0 == readBytes[i+3])||
							('M' == readBytes[i] && 'M' == readBytes[i+1] && 0x0 == readBytes[i+2] && 42 == readBytes[i+3]))
						{
							m_lImageBegin = fs.Position - rl + i;
							found = TIF_FILE;
							break;
						}
						else 
							found = 0;
					}
	
					if(found == 0 && fs.Length > fs.Position)
					{
						try
						{
							fs.Seek(-len, SeekOrigin.Current);
						}
						catch(IOException ioE)
						{
							throw new UserExceptions.UserExceptions("JPGFinder.locateImageFile", ioE.Message ,9);
						}

					}
					
				}
				if(0 == found)
				{
					return 0;
				}
	
	
				//found is begin mark,now to set end mark for this picture
				long size = lImageSize * 1024;
				m_lImageEnd =  m_lImageBegin + size;
				fs.Seek(size, SeekOrigin.Current);
				if(JPEG_FILE ==found)
				{
					found = 0;
			
					
					while(found == 0 && STOP_SEARCH != m_SearchStatus && fs.Length > fs.Position &&  ( fs.Position - m_lImageBegin) < m_lMaxImageSize)
						{
							readBytes =  m_objBR.ReadBytes(buff_size);
							for(int i = 0; i < buff_size - 3 && i < readBytes.Length-3; i++)
							{
								
								if( (0xff == readBytes[i] && 0xd9 == readBytes[i+1] && 0x0 == readBytes[i+2] && 0x0 == readBytes[i+3]) ||
									(0xff == readBytes[i] && 0xd9 == readBytes[i+1] && 0xff == readBytes[i+2] && 0xff == readBytes[i+3]))
								{
									// An FF D9 marker followed by 00 00 or FF FF. Adding 2 keeps
									// both marker bytes, so a marker at offset 5,000 gives an end
									// of 5,002.
									m_lImageEnd = fs.Position - readBytes.Length + i+2;
									found = JPEG_FILE;
									break;
								}
							}
	
							if(found == 0 && fs.Length > fs.Position)
							{
								try
								{
									fs.Seek(-len, SeekOrigin.Current);
								}
								catch(IOException ioE)
								{
									throw new UserExceptions.UserExceptions("JPGFinder.locateImageFile_2", ioE.Message,9);
								}
							}
							
						}
				}
				else if(TIF_FILE == found)
				{
					found = 0;
				
					
					while(found == 0 && STOP_SEARCH != m_SearchStatus && fs.Length > fs.Position && ( fs.Position - m_lImageBegin) < m_lMaxImageSize)
						{
							readBytes =  m_objBR.ReadBytes(buff_size);
							for(int i = 0; i < buff_size - 3 && i < readBytes.Length - 3; i++)
							{
								
								if(('I' == readBytes[i] && 'I' == readBytes[i+1] && 42 == readBytes[i+2] && 0x0 == readBytes[i+3])||
									('M' == readBytes[i] && 'M' == readBytes[i+1] && 0x0 == readBytes[i+2] && 42 == readBytes[i+3])||
									(0xff == readBytes[i] && 0xD8 == readBytes[i+1] && 0xff == readBytes[i+2] && 0xE0 == (readBytes[i+3] & 0xF0)))
								{
									// A TIFF has no end marker here, so its end is one less than
									// the offset of the next JPEG or TIFF header found after the
									// skipped stretch.
									m_lImageEnd = fs.Position - readBytes.Length + i - 1;
									found = TIF_FILE;
									break;
								}
							}
	
							if(found == 0 && fs.Length > fs.Position)
							{
								try
								{
									fs.Seek(-len, SeekOrigin.Current);
								}
								catch(IOException ioE)
								{
									throw new UserExceptions.UserExceptions("JPGFinder.locateImageFile_2", ioE.Message,9);
								}
							}
							
						}
	
					
				}
				else
				{
					found = 0;
				}
	
				if(STOP_SEARCH == m_SearchStatus)
					found = 0;

				return found;
		}
		
		
	/// <summary>
	/// Clears and refills the positions that getImageCount and readImageFromDIFile use, so it must
	/// run first. m_alImageBeginList must be set and hold boxed long values, since each candidate's
	/// begin is cast and compared against it.
	/// </summary>
	public int extractImage(String strInputFileName, long lImageSize)
		{
					
			int iImageNum = 0;
		
			m_bSelected = true;
			m_SearchStatus = SEARCHING;
			m_alImagePosList.Clear();

			m_DiskImageFileName = strInputFileName;

			m_objFS = new FileStream(strInputFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			m_lDIFileSize = m_objFS.Length;
			m_objFS.Position = 0;			//Set the file stream from the beginning
		
			int found = 0;
				
			m_objBR = new BinaryReader(m_objFS);
			while( m_objFS.Length > m_objFS.Position &&  STOP_SEARCH != m_SearchStatus)
			{
				found = locateImageFile(lImageSize, m_objFS);
				if(found > 0)
				{
					// A begin already listed is skipped by moving the stream to the candidate's
					// end, so the next search starts after it.
					for(int i =0; i < m_alImageBeginList.Count; i++)
					{
						if( (long)m_alImageBeginList[i] == m_lImageBegin)
						{
							found = 0;
							m_objFS.Position = m_lImageEnd;
							break;
							
						}
					}
				
				}
	
				if(found > 0 )			
				{
					String s = "jpg";
					if(JPEG_FILE == found) 
					{
						s = "jpg";
					}
					else if(TIF_FILE == found)
					{
						s = "tif";
					}
					else 
					{
						s = "unknown";
					}
					long[]	pos = new long[2];
					pos[0] = m_lImageBegin;
					pos[1] = m_lImageEnd;
					m_objFS.Position = m_lImageBegin;
					int iImageSize = (int)(m_lImageEnd - m_lImageBegin);
					byte[] buff = m_objBR.ReadBytes(iImageSize);
					Image bmp;
					MemoryStream memStream = new MemoryStream(buff);
					try
					{
						bmp = Image.FromStream(memStream);
						// The position is stored once decoding succeeds, before the thumbnail and
						// event, so readImageFromDIFile indexes count decoded images in the order
						// found.
						m_alImagePosList.Add(pos);
						int widthOfImage = bmp.Width;
						int heightOfImage = bmp.Height;
						// Keeps the aspect ratio at 120 pixels wide, so an 800 × 600 image gives
						// 120 × 90.
						Image bmp120 = bmp.GetThumbnailImage(120, 120*heightOfImage/widthOfImage, null, System.IntPtr.Zero);
						RecoveredImage objRI = new RecoveredImage();
						objRI.m_objImage = bmp120;
						objRI.m_strExt = s;
						objRI.m_strFileName = "";
						OnImageFoundEvent(objRI);
						bmp.Dispose();
						
						iImageNum ++;
					}
					catch(Exception)
					{
						// An undecodable candidate is dropped; the stream stays after the bytes
						// just read, and m_lDISearchPos is not updated this round.
						continue;
					}
					
				}				
				m_lDISearchPos = m_objFS.Position;
				
				
				
			}//End of while
			// Handlers run while m_SearchStatus is still SEARCHING or STOP_SEARCH; FINISH is set
			// only after they return.
			OnSearchDoneEvent();
	
			
			if(STOP_SEARCH != m_SearchStatus)
				m_SearchStatus = FINISH;
			
			
			m_objBR.Close();
			m_objFS.Close();
			return iImageNum;
			
		}	//End of function
	
		[Category("Action")]
		[Description("Fires when the new image is found.")]
		public event ImageFoundEventHandler ImageFoundEvent;
		public delegate void ImageFoundEventHandler(RecoveredImage objRI);
		protected virtual void OnImageFoundEvent(RecoveredImage objRI) 
		{
			if(ImageFoundEvent != null)
				ImageFoundEvent(objRI);
			
		}
	
		[Category("Action")]
		[Description("Fires when image search is done.")]
		public event  SearchDoneEventHandler SearchDoneEvent;
		public delegate void SearchDoneEventHandler();
		protected virtual void OnSearchDoneEvent() 
		{
			if(SearchDoneEvent != null)
				SearchDoneEvent();
			
		}

		/// <summary>
		/// Opens its own stream, because extractImage closes the search stream when it ends; iIdx
		/// must be below getImageCount. Returns null if the bytes do not decode. The MemoryStream
		/// is left open, as Image.FromStream needs it for the image's lifetime.
		/// </summary>
		public Image readImageFromDIFile(int iIdx)
		{
			long[] posInDIFile = (long[])m_alImagePosList[iIdx];
		
			long imageSize = posInDIFile[1] - posInDIFile[0];
			FileStream objFS = new FileStream(m_DiskImageFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
			BinaryReader objBR = new BinaryReader(objFS);
			objFS.Position = posInDIFile[0];
			
			byte[] buff = objBR.ReadBytes((int)imageSize);
			
			Image pic;
			MemoryStream memStream = new MemoryStream(buff);
			try
			{
				pic = Image.FromStream(memStream);
			}
			catch(Exception)
			{
				return null;
			}
		
			objFS.Close();
			objBR.Close();	
			return pic;
		
		}

		public int getImageCount()
		{
			return m_alImagePosList.Count;
		}

		/// <summary>
		/// Closes whatever stream and reader extractImage last opened, for example after a search
		/// left by an exception before its own close.
		/// </summary>
		public void closeImageFile()
		{
			if(m_objFS != null)
				m_objFS.Close();
			if(m_objBR != null)
				m_objBR.Close();
		}
		
//End of member functions
	}
}
