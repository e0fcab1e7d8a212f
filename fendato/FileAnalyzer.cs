/*
 * Recovers JPEG and TIFF pictures from a FAT12 or FAT16 disk image file. initiateAnalyzer must run
 * first: it opens the image, parses and repairs the boot sector, and sizes the sector and cluster
 * maps. searchImageByFAT then picks a FAT copy and follows the cluster chain of every cluster that
 * starts with an image signature. After that, searchLeftCluster carves runs of adjacent clusters
 * not yet claimed, and each candidate is decoded with System.Drawing. Decoded pictures are
 * announced as thumbnails through ImageFoundEvent, and their cluster offsets are kept so
 * readImageFromDIFile can rebuild a full picture later. The search closes the shared stream when
 * it ends, so another search needs a new initiateAnalyzer call.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO; 
using System.Drawing;
using UserExceptions;


namespace fendato
{
	/// Keep all the details about the (FAT) image file.// 
	public class FileAnalyzer
    {
        /// <summary>
        /// Handlers receive a thumbnail and extension for each candidate whose bytes decoded as a
        /// picture.
        /// </summary>
        public delegate void ImageFoundEventHandler(RecoveredImage objRI);
        /// <summary>
        /// Raised by searchImageByFAT only on its normal path; its early returns for unusable FATs
        /// or a FAT type other than 12 or 16 skip it.
        /// </summary>
        public delegate void SearchDoneEventHandler();

		/// <summary>
		/// Must be set before readBootInfo runs, because the boot checks compare the sector size
		/// with it and estimate a missing sector count from it; getFatByteLength also caps reads
		/// with it.
		/// </summary>
		private long m_imgFileSize = 0;
        /// <summary>
        /// The shared stream for every seek-and-read helper. searchImageByFAT closes it at its end,
        /// after which only readImageFromDIFile, which opens its own stream, still reads the image.
        /// </summary>
        private FileStream m_objFS;
        private BinaryReader m_objBR;
        /// <summary>
        /// Rebuilt for each candidate picture. Element 0 is the cluster size in bytes (int), then
        /// comes one ulong offset per cluster that readCluster read, then the total byte count
        /// (long). Example: three 512-byte clusters give [512, o1, o2, o3, 1536].
        /// </summary>
        private ArrayList m_alClusterList;
        /// <summary>
        /// One cluster list per decoded picture, in the order ImageFoundEvent fired, so index n
        /// here is the n-th found picture for readImageFromDIFile.
        /// </summary>
        private ArrayList m_alImageMapList;
        /// <summary>
        /// Cluster numbers readCluster touched for the current candidate; they become 2 in
        /// m_ClusterMap only if the bytes decode, and the list is cleared either way.
        /// </summary>
        private ArrayList m_alImageFATList;
        /// <summary>
        /// Kept so readImageFromDIFile can reopen the image after the search has closed m_objFS.
        /// </summary>
        private string m_DIFileName;
        /// <summary>
        /// End-of-chain threshold, set as a side effect of getFATHeaderLen: 4088 (0xFF8) for FAT12,
        /// 0xFFF8 for FAT16, unchanged for FAT32. An entry counts as an end marker when all of the
        /// threshold's bits are set in it.
        /// </summary>
        private int m_ClusterEnd;
        /// <summary>
        /// Byte offset of every cluster whose first bytes matched a signature, added before
        /// decoding, so it also holds candidates that failed to decode.
        /// </summary>
        private ArrayList m_alImageBeginList;
        public BootInfo m_objBI;
        /// <summary>
        /// One flag per sector; readBootInfo marks the boot sector and checkFats marks the FAT
        /// sectors. readBootInfo does not allocate it when the boot info gives no sector count or
        /// cluster size, and checkFats then gives up.
        /// </summary>
        public bool[] m_SectorMap;
        /// <summary>
        /// Per-cluster state: 0 untouched, 1 read for a candidate, 2 part of a decoded picture.
        /// Only 2 keeps a cluster from being probed again, and getClusterStatistics counts the 2s.
        /// </summary>
        public byte[] m_ClusterMap;

        /// <summary>
        /// 0 after initiateAnalyzer. It is public so a caller can set -1: the FAT pass checks it
        /// before each cluster, and -1 also skips the contiguous pass and keeps the final status
        /// from becoming 2.
        /// </summary>
        public short m_SearchStatus;//-1 means stopped 1 means SearchImage is doing 2 means SearchImage is done//
        /// <summary>
        /// True after initiateAnalyzer; searchImageByFAT clears it when checkFats finds no usable
        /// FAT.
        /// </summary>
        public bool m_bSelected;
        /// <summary>
        /// Whole-percent share of clusters that ended up in decoded pictures, filled in at the end
        /// of searchImageByFAT.
        /// </summary>
        public int m_iRecoveredPct;

        [Category("Action"),
        Description("Fires when the new image is found.")]
        public event ImageFoundEventHandler ImageFoundEvent;

        protected virtual void OnImageFoundEvent(RecoveredImage objRI)
        {
            // With no subscriber the find is reflected only in the returned count and in
            // getImageCount.
            if (ImageFoundEvent != null)
            {
                ImageFoundEvent(objRI);
            }
        }

        [Category("Action"),
        Description("Fires when image search is done.")]
        public event SearchDoneEventHandler SearchDoneEvent;

        protected virtual void OnSearchDoneEvent()
        {
            if (SearchDoneEvent != null)
            {
                SearchDoneEvent();
            }
        }
		/// <summary>Constructor FileAnalyzer
		/// Create objects necessary in the class.
		/// </summary>
		public FileAnalyzer()
		{
            // The lists live as long as the analyzer; initiateAnalyzer clears them for each new
            // image.
            m_alImageMapList = new ArrayList();
            m_alImageFATList = new ArrayList();
            m_alImageBeginList = new ArrayList();

        }

        /// Open the image file and read the boot info from the boot sector.//
        /// m_DIFileName - disk image file name //
        /// m_objFS - file stream //
        /// m_objBR - binary reader stream // 
        /// m_imgFileSize	- image file size //
        /// m_objBI - boot info //
        
		public void initiateAnalyzer(string imgFileName)
		{
            m_DIFileName = imgFileName;
            // Opened read-only with read sharing, so other readers of the image file are not
            // blocked.
            m_objFS = new FileStream(imgFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            m_objBR = new BinaryReader(m_objFS);
            // The size has to be known before readBootInfo, which uses it in its damage checks.
            m_imgFileSize = m_objFS.Length;
            m_objBI = readBootInfo();
            // Clearing here makes indexes and counts start fresh for this image, matching
            // getImageCount and readImageFromDIFile.
            m_alImageMapList.Clear();
            m_alImageFATList.Clear();
            m_alImageBeginList.Clear();
            m_SearchStatus = 0;
            m_bSelected = true;

        }

        /// Read boot info from boot sector.///
        //
        //IOException//
		public BootInfo readBootInfo()
		{
            BootInfo objBI = new BootInfo();

            // Fields are read in boot sector order from offset 0, little-endian as BinaryReader
            // reads them: jump code, 8-byte name, then bytes per sector at offset 11.
            m_objFS.Seek(0, SeekOrigin.Begin);

            objBI.code = m_objBR.ReadBytes(3);

            objBI.system_id = m_objBR.ReadChars(8);
			
            objBI.bytes_per_sec = m_objBR.ReadUInt16();
            objBI.sec_per_clus = m_objBR.ReadByte();
            objBI.res_sec = m_objBR.ReadUInt16();
            objBI.fat_copies = m_objBR.ReadByte();
            objBI.root_dir_entry = m_objBR.ReadUInt16();
            objBI.no_sects = m_objBR.ReadUInt16();
            objBI.format_id = m_objBR.ReadByte();
            objBI.sec_per_fat = m_objBR.ReadUInt16();
            objBI.sec_per_trk = m_objBR.ReadUInt16();
            objBI.no_sides = m_objBR.ReadUInt16();
            
			// A zero 16-bit sector count means the real count is the 32-bit value at offset 32,
			// after a 32-bit hidden-sector count at 28; otherwise only a 16-bit hidden count is
			// read.
			if (objBI.no_sects == 0)
			{
				objBI.no_hid_sec = m_objBR.ReadUInt32();
				objBI.sec_per_part = m_objBR.ReadUInt32();
			}
			else
			{
				objBI.no_hid_sec = m_objBR.ReadUInt16();
			}
            // The 8-character type string at offset 54, such as "FAT12   " padded with spaces,
            // drives both getFATHeaderLen and checkBootInfoDamage.
            m_objFS.Seek(54, SeekOrigin.Begin);
            objBI.fat_format = m_objBR.ReadChars(8);

            // Reads the last two bytes of the first sector; the guard keeps the seek offset from
            // going negative.
            if (objBI.bytes_per_sec >= 2)
            {
                m_objFS.Seek(objBI.bytes_per_sec - 2, SeekOrigin.Begin);
                objBI.disk_signature = m_objBR.ReadBytes(2);
            }

            // Fills in or corrects missing fields of objBI before the size checks and map
            // allocation below use them.
            checkBootInfoDamage(ref objBI);

            // A sector larger than the whole file makes the boot data unusable. bytes_per_sec is
            // zeroed and no maps are built, so checkFats later returns -1.
            if (objBI.bytes_per_sec > m_imgFileSize)
            {
                objBI.bytes_per_sec = 0;
                return objBI;
            }
            // Without a sector count or cluster size, neither map can be sized, so both stay
            // unallocated.
            if ((objBI.no_sects == 0 && objBI.sec_per_part == 0) || objBI.sec_per_clus == 0)
            {
                return objBI;
            }

            uint sector_num = objBI.no_sects;
            if (objBI.no_sects == 0)
            {
                sector_num = objBI.sec_per_part;
            }
            m_SectorMap = new bool[sector_num];
            m_SectorMap[0] = true;//booting sector//
            // Counts only whole clusters from sector 0: 2880 sectors at 1 sector per cluster give
            // 2880 entries, and at 4 per cluster 720; sectors left over at the end are dropped.
            int lenClusterMapLen = (int)(sector_num / objBI.sec_per_clus);
            m_ClusterMap = new byte[lenClusterMapLen];

            for (int i = 0; i < lenClusterMapLen; i++)
            {
                m_ClusterMap[i] = 0;
            }

            return objBI;
		}
        /// 
        /// Check the two FATs' table:if no damage, return the first Table;//
        /// if the content of the two Table is different, return the other Table//
        ///	if the first header of the two table are the same and there is no content, return -2//
        ///	else return -1: all FAT are damage and can not be recovered//
        /// 
        private short checkFats()
        {
            // Without a sector map, FAT copies or sector size there is nothing to compare, so the
            // search gives up.
            if (null == m_SectorMap || 0 == m_objBI.fat_copies || 0 == m_objBI.bytes_per_sec)
            {
                return -1;
            }
            // FAT copies are read back to back from the first sector after the reserved ones, and
            // each copy's sectors are marked used in m_SectorMap.
            m_objFS.Seek((long)m_objBI.res_sec * m_objBI.bytes_per_sec , SeekOrigin.Begin);
            // The length of one copy; a copy cut off by the end of the file comes back shorter
            // from ReadBytes.
            int nLen = getFatByteLength();

            byte[][] cFatContent = new byte[m_objBI.fat_copies][];

            int i;
            for(i = 0; i < m_objBI.fat_copies; i++)
            {
                cFatContent[i] = m_objBR.ReadBytes(nLen);
                // First sector of copy i is res_sec + i × sec_per_fat; marking is bounded by the
                // map length.
                int j = m_objBI.sec_per_fat * i + m_objBI.res_sec;
                for(int k=0; k<m_objBI.sec_per_fat && j + k < m_SectorMap.Length; k++)
                {
                    m_SectorMap[j + k] = true;
                }
            }

            bool[] hasContent = new bool[m_objBI.fat_copies];
            for (ushort i2 = 0; i2 < m_objBI.fat_copies; i2++)
            {
                hasContent[i2] = false;
            }

            // Also sets m_ClusterEnd as a side effect.
            int fatHeaderLen = getFATHeaderLen();
            if (-1 == fatHeaderLen)
            {
                return -1;
            }

            // Bytes skipped before testing for content, twice the header length (6 for FAT12, 8
            // for FAT16), so the leading entries alone never count as content.
            ushort usBeginPosition = (ushort)(2 * fatHeaderLen);
            bool emptyFat = true;
            for (ushort actFATNo = 0; actFATNo < m_objBI.fat_copies; actFATNo++)
            {
                for (int iActPos = usBeginPosition; iActPos < cFatContent[actFATNo].Length; iActPos++)
                {
                    if (0 != cFatContent[actFATNo][iActPos])
                    {
                        hasContent[actFATNo] = true;
                        emptyFat = false;
                        break;
                    }
                }
            }

            // Copy 0 is the reference unless it is empty; then the last copy with content becomes
            // the reference.
            ushort goodFATNo = 0;

            if (!hasContent[0])
            {
                for (ushort i2 = 1; i2 < m_objBI.fat_copies; i2++)
                {
                    if (true == hasContent[i2])
                    {
                        goodFATNo = i2;
                    }
                }
            }

            // Each later copy with content is compared byte by byte with the reference past the
            // skipped header, and the index of the first copy that differs is returned. Example:
            // with two copies that differ at byte 20, the result is 1.
            for (ushort actFATNo = (ushort)(goodFATNo + 1); actFATNo < m_objBI.fat_copies; actFATNo++)
            {
                if (true == hasContent[actFATNo])
                {
                    for (int iActPos = usBeginPosition; iActPos < cFatContent[actFATNo].Length && iActPos < cFatContent[goodFATNo].Length; iActPos++)
                    {
                        if (cFatContent[actFATNo][iActPos] != cFatContent[goodFATNo][iActPos])
                        {
                            return (short)actFATNo;
                        }
                    }
                }
            }
            // -2 only when no copy has a nonzero byte beyond the header; otherwise, with no
            // differing copy, the result is 0.
            if (emptyFat)
                return -2;

            return 0;
        }

        /// Close any open file streams.//
        
        public void closeImageFile()
        {
			// After this every helper that uses m_objBR fails until initiateAnalyzer opens the
			// image again.
			m_objBR.Close();
			m_objFS.Close();
        }

        /// Search the FAT table in the image file to find images.//
        /// return the number of new found images.////
        
        public int searchImageByFAT()
        {
            // -1 ends the search at once: it is marked done and unselected, and no event is
            // raised.
            short iGoodFATNo = checkFats();
            if(-1 == iGoodFATNo) 
            {
                m_bSelected = false; 
                m_SearchStatus = 2;
                closeImageFile();
                return 0; 
            }
            m_SearchStatus = 1; 
            bool noValidFat = false;
            // With every copy empty, chain following is skipped and only the contiguous pass below
            // runs.
            if (-2 == iGoodFATNo)
            {
                iGoodFATNo = 0;
                noValidFat = true;
            }
            // The copy index from checkFats picks the table whose entries are followed.
            byte[] cGoodFat = getFat((ushort)iGoodFATNo);

            int fatHeaderLen = getFATHeaderLen();
            // getFATValue can decode only FAT12 and FAT16 entries; any other type ends the search
            // with 0 found and no SearchDoneEvent.
            if (3 != fatHeaderLen && 4 != fatHeaderLen)
            {
                closeImageFile();
                return 0;
            }

            int imgCount = 0;

            // Numbering starts at 2, the first data cluster, and the stop flag is checked before
            // every cluster.
            if (!noValidFat)
                for (int i = 2; i < m_ClusterMap.Length && -1 != m_SearchStatus; i++)
                {
                    // Clusters inside an already decoded picture are skipped; clusters left at 1
                    // by a failed candidate are probed again.
                    if (2 != m_ClusterMap[i] && -1 != m_SearchStatus)
                    {
                        int iTemp;
                        // Only positive results are candidates; 0 and the -1 returned near the end
                        // of the file are passed over.
                        iTemp = probCluster(i);
                        string ext = "jpg";
                        if ((iTemp > 0))
                        {
                            long begin = (long)getDataCluster(i);
                            m_alImageBeginList.Add(begin);
                            if (1 == iTemp)
                            {
                                ext = "jpg";
                            }
                            else if (2 == iTemp)
                            {
                                ext = "tif";
                            }
                            else
                            {
                                ext = "unknown";
                            }

                            m_ClusterMap[i] = 1;

                            // A fresh list must exist before readCluster runs, because readCluster
                            // appends offsets to whatever list is current.
                            m_alClusterList = new ArrayList();

                            int length = m_objBI.bytes_per_sec * m_objBI.sec_per_clus;
                            m_alClusterList.Add(length);


                            try
                            {
                                // Gets the start cluster's own FAT entry. A value of 0 marks the
                                // cluster free, so the candidate is dropped with only its begin
                                // offset recorded. An unknown FAT type throws here and ends the
                                // search with 0.
                                iTemp = getFATValue(i, cGoodFat);
                                if (0 == iTemp)
                                {
                                    continue;
                                }
                            }
                            catch
                            {
                                closeImageFile();
                                return 0;
                            }


                            ArrayList allBytesList = new ArrayList();
                            int idx = 0;
                            long temLength = 0;
                            // Reading the start cluster records it in both m_alImageFATList and
                            // m_alClusterList.
                            byte[] cCluster = readCluster(i);
                            // If the start cluster's entry is already an end marker, the picture
                            // is that single cluster.
                            if ((iTemp & m_ClusterEnd) == m_ClusterEnd)
                            {
                                allBytesList.Add(cCluster);
                                temLength += cCluster.Length;
                            }
                            // A 40 MiB cap on bytes gathered for one candidate, which also ends
                            // looping chains.
                            long maximgsize = (40 * 1024 * 1024);

                            // Follows the chain while the entry is a cluster number from 2 up to
                            // the map length and not an end marker. Each turn appends the cluster
                            // read last, reads the cluster the entry points to and fetches that
                            // cluster's entry. Example chain 5→6→7(end): turn one appends 5 and
                            // reads 6; turn two appends 6, reads 7, sees its end marker and
                            // appends 7.
                            while (((iTemp & m_ClusterEnd) != m_ClusterEnd) && temLength < maximgsize && iTemp >= 2 && iTemp < m_ClusterMap.Length) 
                            {
                                m_ClusterMap[iTemp] = 1;
                                idx++;
                                int nLength = cCluster.Length;
                                allBytesList.Add(cCluster);
                                temLength += nLength;

                                cCluster = readCluster(iTemp);
                                // readCluster returns null for an offset past the end of the file.
                                if (null == cCluster)
                                {
                                    break;
                                }
                                iTemp = getFATValue(iTemp, cGoodFat);
                                // A free entry inside a chain stops the gathering.
                                if (0 == iTemp)
                                {
                                    break;
                                }
                                if ((iTemp & m_ClusterEnd) == m_ClusterEnd)
                                {
                                    nLength = cCluster.Length;
                                    allBytesList.Add(cCluster);
                                    temLength += nLength;
                                }
                            }
                            // Copies the gathered clusters into one buffer. bias ends as the
                            // total, which becomes the last element of the cluster list: clusters
                            // of 512, 512 and 200 bytes give 1224.
                            byte[] allBytes = new byte[temLength];
                            long bias = 0;
                            for (int i2 = 0; i2 < allBytesList.Count; i2++)
                            {
                                byte[] cTemp = (byte[])allBytesList[i2];
                                for (int j = 0; j < cTemp.Length; j++)
                                {
                                    allBytes[bias + j] = cTemp[j];
                                }
                                bias += cTemp.Length;
                            }
                            m_alClusterList.Add(bias);

                            allBytesList.Clear();

                            MemoryStream objMS = new MemoryStream(allBytes);
                            try
                            {

                                // Decoding is the real test; any exception means the bytes are not
                                // a readable picture.
                                Image objTemp = Image.FromStream(objMS);
                                m_alImageMapList.Add(m_alClusterList);

                                int iWidth = objTemp.Width;
                                int iHeight = objTemp.Height;

                                // The thumbnail is 120 pixels wide with its height scaled to
                                // match: 640×480 gives 120×90.
                                Image newImg = objTemp.GetThumbnailImage(120, 120 * iHeight / iWidth, null, IntPtr.Zero);

                                RecoveredImage objRI = new RecoveredImage();
                                objRI.m_objImage = newImg;
                                objRI.m_strExt = ext;
                                objRI.m_strFileName = "";
                                OnImageFoundEvent(objRI);

                                objTemp.Dispose();

                                // Clusters are claimed as 2 only after a successful decode.
                                for (int iFatIdx = 0; iFatIdx < m_alImageFATList.Count; iFatIdx++)
                                {
                                    m_ClusterMap[(int)m_alImageFATList[iFatIdx]] = 2;
                                }
                                m_alImageFATList.Clear();
                                imgCount++;
                            }
                            catch(Exception) 
                            {
                                // the bytes are not a readable image; go on with the next cluster
                                m_alImageFATList.Clear();
                            }
                        }
                    }
                }
            // The contiguous pass runs unless the search was stopped, including after the -2 case.
            int iLeftImgCount = 0;
            if (-1 != m_SearchStatus) 
            { 
                iLeftImgCount = searchLeftCluster(cGoodFat); 
            }
            // The percentage is computed after both passes so it covers pictures from each.
            m_iRecoveredPct = getClusterStatistics();
            imgCount += iLeftImgCount;
            // Fires while m_SearchStatus is still 1 (or -1), so handlers never see 2 yet.
            OnSearchDoneEvent();
            if (-1 != m_SearchStatus)
            {
                m_SearchStatus = 2;
            }
            // The shared stream is closed here; readImageFromDIFile reopens the file by name.
            closeImageFile();

            return imgCount;
        }

        /// Length in bytes of one FAT, limited to what the image file can hold.//
        private int getFatByteLength()
        {
            // bytes_per_sec × sec_per_fat, capped by the file size and int.MaxValue: 512 × 9 =
            // 4608 on a 1,474,560-byte image gives 4608.
            long fatBytes = (long)m_objBI.bytes_per_sec * m_objBI.sec_per_fat;
            return (int)Math.Min(fatBytes, Math.Min(m_imgFileSize, (long)int.MaxValue));
        }

        /// Get the table content of the usFatNum table in the whole fat table.//
		private byte[] getFat(ushort usFatNum)
		{
			// Copy n starts after the reserved sectors and n earlier copies: with res_sec 1,
			// sec_per_fat 9 and 512-byte sectors, copy 1 starts at (9 + 1) × 512 = 5120.
			long posOffset = ((long)usFatNum * m_objBI.sec_per_fat + m_objBI.res_sec) * m_objBI.bytes_per_sec;
			int dataLength = getFatByteLength();
			m_objFS.Seek(posOffset, SeekOrigin.Begin);
			return m_objBR.ReadBytes(dataLength);
		}

        /// Get Data Cluster from the icluster number and return the position of the cluster.//
        private ulong getDataCluster(int iCluster)
        {
            // Root directory sectors, rounded up at 32 bytes per entry: 224 entries are 7168
            // bytes, 14 sectors of 512.
            int iNumRootSecs = (m_objBI.root_dir_entry * 32 + m_objBI.bytes_per_sec - 1) / m_objBI.bytes_per_sec;
            // Data starts after the reserved sectors, all FAT copies and the root directory, e.g.
            // 1 + 9 × 2 + 14 = 33.
            int iFirstDataSec = m_objBI.res_sec + m_objBI.sec_per_fat * m_objBI.fat_copies + iNumRootSecs;
            // Cluster 2 is the first data cluster, at 33 × 512 = 16896 in that example; cluster 5
            // at one sector per cluster lies at (3 + 33) × 512 = 18432.
            if (2 == iCluster)
            {
                return (ulong)(iFirstDataSec  * m_objBI.bytes_per_sec);
            }
            else
            {
                ulong pos = (ulong)(( (iCluster - 2) * m_objBI.sec_per_clus + iFirstDataSec ) * m_objBI.bytes_per_sec );
                return pos;
            }
        }

        /// The header length of the FAT table for the FAT format//
        /// 3 FAT12//
        /// 4 FAT16//
        /// 5 FAT32//
        /// -1 unknown format//
        private int getFATHeaderLen()
        {
            // A type string shorter than 8 characters cannot be one of the known types.
            string strFatFormat = new string(m_objBI.fat_format);
            if (strFatFormat.Length < 8)
            {
                return -1;
            }
            // "FAT12   " minus its last three characters gives "FAT12"; the comparisons below are
            // exact.
            strFatFormat = strFatFormat.Remove(5, 3);

            // Each call also resets m_ClusterEnd, so any caller of getFATValue sees the threshold
            // that matches the type.
            if (strFatFormat.CompareTo("FAT12") == 0)
            {
                m_ClusterEnd = 4088;
                return 3;
            }
            else if (strFatFormat.CompareTo("FAT16") == 0)
            {
                m_ClusterEnd = 65528;//0xFFF8//
                return 4;
            }
            else if (strFatFormat.CompareTo("FAT32") == 0)
            {
                return 5;
            }
            else
            {
                return -1;
            }

        }

        /// Get a cell value in the FAT table (FAT12 or FAT16), otherwise -1//
        private int getFATValue(int iClusterNum, byte[] cFatContent)
        {
            int iLen = getFATHeaderLen();
            if (-1 == iLen)
            {
                throw new UserExceptions.UserExceptions("FileAnalyzer:getFATValue", "Invalid FAT format", 9);
            }

            int pos;
            // FAT12 entries are 12 bits, two per three bytes. For even n the entry starts at byte
            // (n − 2) × 3 / 2 + 3 = 3n/2: n = 4 reads byte 6 and the low nibble of byte 7.
            if (3 == iLen)
            {
                if (0 == iClusterNum % 2)
                {
                    pos = (iClusterNum - 2) * 3 / 2 + iLen;
                    // An entry past the end of the table reads as an end marker, so a chain stops
                    // there instead of failing.
                    if (pos < 0 || pos + 1 >= cFatContent.Length)
                    {
                        return m_ClusterEnd;
                    }
                    int iRet = cFatContent[pos] | ((cFatContent[pos + 1] & 0x0F) << 8);
                    return iRet;
                }
                else
                {
                    // Odd n takes the high nibble of byte ⌊3n/2⌋ and all of the next byte: n = 5
                    // gives pos 7 and the value byte8 << 4 | byte7 >> 4.
                    pos = ((iClusterNum - 2) * 3 - 1) / 2 + iLen;
                    if (pos < 0 || pos + 1 >= cFatContent.Length)
                    {
                        return m_ClusterEnd;
                    }
                    int iRet = (cFatContent[pos + 1] << 4) | ((cFatContent[pos] & 0xF0) >> 4);
                    return iRet;
                }
            }
            else if (4 == iLen)
            {
                // FAT16 entries are two bytes at offset 2n, low byte first: n = 5 reads bytes 10
                // and 11.
                pos = (iClusterNum - 2) * 2 + iLen;
                if (pos < 0 || pos + 1 >= cFatContent.Length)
                {
                    return m_ClusterEnd;
                }
                int iRet = cFatContent[pos] | (cFatContent[pos + 1] << 8);
                return iRet;
            }

            // Reached for FAT32, whose header length is 5.
            return -1;
        }

        /// Check the first bytes of a cluster for an image signature.//
        /// 1 jpg, 2 tif, 0 no image, -1 cluster too short//
		
        private int probCluster(int iClusterNum)
        {
            ulong iPos = getDataCluster(iClusterNum);
            m_objFS.Seek((long)iPos, SeekOrigin.Begin);
            // Ten bytes are required, but only the first four are examined.
            byte[] bBuff = m_objBR.ReadBytes(10);
            if (10 > bBuff.Length)
            {
                return -1;
            }
            // JPEG: FF D8 FF followed by an APPn marker byte from E0 to EF.
            if ((0xff == bBuff[0] && 0xd8 == bBuff[1] && 0xff == bBuff[2] && (0xe0 == (bBuff[3] & 0xf0)))) //jpg
            {
                return 1;
            }
            else if ((0x49 == bBuff[0] && 0x49 == bBuff[1] && 0x2a == bBuff[2] && 0 == bBuff[3])
                || (0x4d == bBuff[0] && 0x4d == bBuff[1] && 0 == bBuff[2] && 0x2a == bBuff[3]))//tif//
            {
                return 2;
            }
                
            return 0;
        }
        
        /// Read a cluster of data, and return a value byte [] //

        private byte[] readCluster(int iFatValue)
        {
            ulong iPos = getDataCluster(iFatValue);
            // Recorded before the bounds check, so even a cluster whose offset lies past the file
            // end is listed for the current candidate.
            m_alImageFATList.Add(iFatValue);

			// An offset equal to the length passes this check, and ReadBytes then returns an empty
			// array.
			if (iPos > (ulong)m_objFS.Length)
			{
				return null;
			}

            m_alClusterList.Add(iPos);

            m_objFS.Seek((long)iPos, SeekOrigin.Begin);
            int iSize = m_objBI.bytes_per_sec * m_objBI.sec_per_clus;
            // Near the end of the file ReadBytes may return fewer than a full cluster.
            return m_objBR.ReadBytes(iSize);
        }

        /// <summary>
        /// Does the same read as readCluster but leaves m_alImageFATList and m_alClusterList alone,
        /// so checkImageEnd can inspect a cluster without adding it to the current candidate.
        /// </summary>
        private byte[] readClusterOnly(int iFatValue)
        {
            ulong iPos = getDataCluster(iFatValue);

            if (iPos > (ulong)m_objFS.Length)
            {
                return null;
            }

            m_objFS.Seek((long)iPos, SeekOrigin.Begin);
            int iSize = m_objBI.bytes_per_sec * m_objBI.sec_per_clus;
            return m_objBR.ReadBytes(iSize);
        }

        /// <summary>
        /// Rebuilds the full picture for index iIdx (0 to getImageCount() − 1) from its stored
        /// cluster list. It uses a stream of its own because the search closed the shared one, and
        /// it returns null if a read or the decoding fails.
        /// </summary>
        public Image readImageFromDIFile(int iIdx)
        {
            ArrayList alTemp = (ArrayList)m_alImageMapList[iIdx];

            // Element 0 is the cluster size and the last element the total length; the offsets lie
            // in between.
            int iSize = (int)alTemp[0];

            long length = (long)alTemp[alTemp.Count - 1];
            byte[] buffer = new byte[length];
            int iOffset = 0;

            FileStream objFS = new FileStream(m_DIFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader objBR = new BinaryReader(objFS);

            // Every offset but the last is read as a whole cluster, and the last supplies the
            // remainder. Example [512, o1, o2, o3, 1224]: o1 and o2 give 1024 bytes and o3 the
            // last 200.
            for (int i = 1; i < alTemp.Count - 2; i++)
            {
                try
                {
                    ulong pos = (ulong)alTemp[i];

                    objFS.Seek((long)pos, SeekOrigin.Begin);
                    byte[] rByte = objBR.ReadBytes(iSize);

                    for (int j = 0; j < iSize; j++)
                    {
                        buffer[iOffset + j] = rByte[j];
                    }
                    iOffset = iOffset + iSize;
                }
                catch(Exception) 
                {
					objFS.Close();
					return null;
                }
            }
            int iRemain = (int)length - iOffset;
            byte[] remainByte;
            try
            {
                ulong pos = (ulong)alTemp[alTemp.Count - 2];

                objFS.Seek((long)pos, SeekOrigin.Begin);
                remainByte = objBR.ReadBytes(iRemain);

            }
            catch(Exception)
            {
				objFS.Close();
				return null;
            }

            for (int i = 0; i < iRemain; i++)
            {
                buffer[iOffset + i] = remainByte[i];
            }



            Image objImg;
            MemoryStream objMS = new MemoryStream(buffer);
            try
            {
                objImg = Image.FromStream(objMS);

            }
            catch (Exception)
            {
				objFS.Close();
				return null;
            }

            objFS.Close();
            objBR.Close();

            return objImg;
        }

        /// Make sure the boot info sector is correct and without damage causing later images to search for a failure//
        /// if bytes_per_sector == 0, it will search later part the bootInfo sector and modify bytes_per_sec as it should.// 
        /// return values://
        /// 1	information error: sec_per_clus is zero or bytes_per_sector can not be found//
        /// 2	the boot sector is damage//
        /// 9	the image file is too small to hold a sector//
        /// 0	the boot sector is fine.//
        protected ushort checkBootInfoDamage(ref BootInfo objBI)
        {
            ushort usDamage = 0;

            // A zero cluster size cannot be repaired, so code 1 is returned right away.
            if (0 == objBI.sec_per_clus)
            {
                usDamage = 1;
                return usDamage;
            }

            // For a missing sector size, scans from offset 46 for the 55 AA boot-sector marker
            // with 128 probes, each moving 18 bytes (2 read, 16 skipped). On a match the sector
            // size becomes the stream position just after the marker.
            if (0 == objBI.bytes_per_sec)
            {
                usDamage = 1;
                m_objFS.Seek(46, SeekOrigin.Begin);
                for (int i = 0; i < 2048; i += 16)
                {
                    byte[] cTemp = m_objBR.ReadBytes(2);
                    if (2 == cTemp.Length && 0x55 == cTemp[0] && 0xAA == cTemp[1])
                    {
                        usDamage = 0;
                        objBI.bytes_per_sec = (ushort)m_objFS.Position;
                        break;
                    }
                    try
                    {
                        m_objFS.Seek(16, SeekOrigin.Current);
                    }
                    catch
                    {
                        break;
                    }
                }
                if (1 == usDamage)
                {
                    return usDamage;
                }
            }

            if (0 == usDamage)
            {
                // The type must match exactly, trailing spaces included, e.g. "FAT16   "; anything
                // else is damage 2.
                string fatFormat = new string(objBI.fat_format);
                if (fatFormat.CompareTo("FAT12   ") != 0 && fatFormat.CompareTo("FAT16   ") != 0 && fatFormat.CompareTo("FAT32   ") != 0)
                {
                    usDamage = 2;
                    return usDamage;
                }
                // Zero root directory entries also count as a damaged boot sector.
                if (0 == objBI.root_dir_entry)
                {
                    usDamage = 2;
                    return usDamage;
                }

                byte fatCopys = 0;

                // For a missing FAT size, the sector right after the boot sector must start with
                // F8 FF. The starts of the next sectors, up to sec_per_clus − 1 of them, are then
                // tested for the same bytes; each hit counts as another copy, and sec_per_fat
                // becomes that sector's distance from the first copy.
                if (0 == objBI.sec_per_fat)
                {
                    usDamage = 2;
                    m_objFS.Seek(objBI.bytes_per_sec, SeekOrigin.Begin);
                    byte[] cTemp = m_objBR.ReadBytes(2);
                    if (2 == cTemp.Length && 0xf8 == cTemp[0] && 0xff == cTemp[1]) // 4bits//
                    {
                        usDamage = 0;
                        fatCopys = 1;
                        objBI.sec_per_fat = 1;
                        for (ushort i = 1; i < objBI.sec_per_clus; i++)
                        {
                            m_objFS.Seek(objBI.bytes_per_sec - 2, SeekOrigin.Current);
                            cTemp = m_objBR.ReadBytes(2);
                            if (0xf8 == cTemp[0] && 0xff == cTemp[1])
                            {
                                objBI.sec_per_fat = i;
                                fatCopys++;
                            }
                        }
                    }
                    if (2 == usDamage)
                    {
                        return usDamage;
                    }
                }

                // For a missing FAT count, the count from the step above is reused; otherwise the
                // code probes again, stepping sec_per_fat sectors from the first copy and counting
                // starts of F8 FF.
                if (0 == objBI.fat_copies)
                {
                    if (0 == fatCopys)
                    {
                        usDamage = 2;
                        m_objFS.Seek(objBI.bytes_per_sec, SeekOrigin.Begin);
                        byte[] cTemp = m_objBR.ReadBytes(2);
                        if (2 == cTemp.Length && 0xf8 == cTemp[0] && 0xff == cTemp[1]) // 4bits//
                        {
                            usDamage = 0;
                            fatCopys = 1;
                            for (ushort i = 1; i < objBI.sec_per_clus; i += objBI.sec_per_fat)
                            {
                                m_objFS.Seek(objBI.bytes_per_sec * objBI.sec_per_fat - 2, SeekOrigin.Current);
                                cTemp = m_objBR.ReadBytes(2);
                                if (0xf8 == cTemp[0] && 0xff == cTemp[1])
                                {
                                    fatCopys++;
                                }
                            }
                            objBI.fat_copies = fatCopys;
                        }
                        else
                        {
                            usDamage = 2;
                            return usDamage;
                        }
                    }
                    else
                    {
                        objBI.fat_copies = fatCopys;
                    }
                }

                // Zero reserved sectors are taken as 1, the boot sector itself.
                if (0 == objBI.res_sec)
                {
                    objBI.res_sec = 1;
                }

                // A missing sector count is estimated from the file size: the largest power of two
                // not above it, divided by the sector size, minus 1. Example: 1,474,560 bytes
                // gives 2^20 = 1,048,576, then 2048 − 1 = 2047 sectors.
                if (0 == objBI.no_sects && 0 == objBI.sec_per_part)
                {
                    int iBit = (int)Math.Log(m_imgFileSize, 2);
                    int iLen = (int)Math.Pow(2, iBit);
                    int iIndex = iLen / objBI.bytes_per_sec - 1;
                    objBI.no_sects = (ushort)iIndex;
                    // An image under two sectors long yields fewer than one sector, reported as
                    // code 9.
                    if (objBI.no_sects < 1)
                    {
                        usDamage = 9;
                        return usDamage;
                    }
                }
            }
            return usDamage;
        }

        /// <summary>
        ///search for the rest clusters for those images not fitting in FAT table's cluster.//
        ///it must end with ff d9 xx xx//
        /// </summary>
        private int searchLeftCluster(byte[] cFatContent)
        {
            int imgCount = 0;
            long maximgsize = (40 * 1024 * 1024);
            // Every start signature outside a decoded picture is followed through physically
            // adjacent clusters rather than through FAT entries.
            for (int i = 2; i < m_ClusterMap.Length; i++)
            {
                if (2 != m_ClusterMap[i])
                {
                    string ext = "jpg";
                    int iTemp;
                    iTemp = probCluster(i);

                    if ((iTemp > 0))
                    {
                        long begin = (long)getDataCluster(i);
                        m_alImageBeginList.Add(begin);
                        if (1 == iTemp)
                        {
                            ext = "jpg";
                        }
                        else if (2 == iTemp)
                        {
                            ext = "tif";
                        }
                        else
                        {
                            ext = "unknow";
                        }

                        m_ClusterMap[i] = 1;

                        m_alClusterList = new ArrayList();

                        int length = m_objBI.bytes_per_sec * m_objBI.sec_per_clus;
                        m_alClusterList.Add(length);

                        ArrayList allBytesList = new ArrayList();
                        // idx counts the clusters gathered after the start cluster.
                        int idx = 1;
                        byte[] cCluster = readCluster(i);
                        allBytesList.Add(cCluster);
                        long temLength = cCluster.Length;

                        // Gathering stops at 40 MiB, at the map end, when a cluster cannot be
                        // read, or when the next cluster itself starts with a signature and is
                        // left for a new picture. At the map's last cluster, checkImageEnd decides
                        // instead.
                        while ((temLength < maximgsize) && (i + idx < m_ClusterMap.Length))
                        {
                            cCluster = readCluster(i + idx);
                            if (null == cCluster)
                            {
                                break;
                            }
                            m_ClusterMap[i + idx] = 1;

                            int nLength = cCluster.Length;
                            allBytesList.Add(cCluster);
                            temLength += nLength;

                            // If it is a joint cluster, it remains the same // 
                            // Like cases of the discontinuous.For example, the cluster 
                            // has two portion errors, then the input set is the beginning and 
                            // end of clusterss//
                            if (i + idx < m_ClusterMap.Length - 1)
                            {
                                if (probCluster(i + idx + 1) > 0)
                                {
                                    break;//change next cluster as a new image//
                                }
                            }
                            else
                            {
                                if (checkImageEnd(i + idx))
                                    break;
                            }
                            idx++;
                        }


                        byte[] allBytes = new byte[temLength];
                        long bias = 0;
                        for (int i2 = 0; i2 < allBytesList.Count; i2++)
                        {
                            byte[] cTemp = (byte[])allBytesList[i2];
                            for (int j = 0; j < cTemp.Length; j++)
                            {
                                allBytes[bias + j] = cTemp[j];
                            }
                            bias += cTemp.Length;
                        }
                        m_alClusterList.Add(bias);

                        allBytesList.Clear();

                        MemoryStream objMS = new MemoryStream(allBytes);
                        try
                        {

                            Image objTemp = Image.FromStream(objMS);
                            m_alImageMapList.Add(m_alClusterList);

                            int iWidth = objTemp.Width;
                            int iHeight = objTemp.Height;

                            RecoveredImage objRI = new RecoveredImage();
                            objRI.m_objImage = objTemp.GetThumbnailImage(120, 120 * iHeight / iWidth, null, IntPtr.Zero);
                            objRI.m_strExt = ext;
                            objRI.m_strFileName = "";
                            OnImageFoundEvent(objRI);

                            objTemp.Dispose();

                            for (int iFatIdx = 0; iFatIdx < m_alImageFATList.Count; iFatIdx++)
                            {
                                m_ClusterMap[(int)m_alImageFATList[iFatIdx]] = 2;
                            }
                            m_alImageFATList.Clear();
                            // Skips the clusters just consumed; with the loop's i++ the next probe
                            // follows them. Example: a start at 10 stopped by a signature at 14
                            // has idx 3, so probing resumes at 14.
                            i = i + idx;
                            imgCount++;
                        }
                        catch (Exception)
                        {
                            // the bytes are not a readable image; go on with the next cluster
                            m_alImageFATList.Clear();
                        }
                    }
                }
            }
            return imgCount;
        }

        /// <summary>
        ///       Check if the end of images is complete by check the last few byte//
        ///       @param iClusterNum: The last cluster'num of the images//
        ///       @return bool: If the end of images is true return true; otherwise return false//
        /// </summary>
        private bool checkImageEnd(int iClusterNum)
        {
            // Uses readClusterOnly so the check does not add this cluster to the current
            // candidate's lists.
            byte[] cCluster = readClusterOnly(iClusterNum);
            // An unreadable or very short cluster is taken as a complete end.
            if (null == cCluster || cCluster.Length < 10)
            {
                return true;
            }

            int nTailLength = cCluster.Length;

            bool bEndStatus = true;

            // The last byte is taken as padding. Walking back over the 7 bytes before it, a
            // differing byte counts as an end only as the D9 of an FF D9 pair, and a uniform tail
            // also counts. Example: … FF D9 00 00 00 returns true at the D9.
            byte cEndInfo = cCluster[nTailLength - 1];

            for (int i = 2; i < 9; i++)
            {
                if (cCluster[nTailLength - i] != cEndInfo)
                {
                    if ((0xD9 == cCluster[nTailLength - i]) && (0xFF == cCluster[nTailLength - i - 1]))
                    {
                        bEndStatus = true;
                        break;
                    }
                    else
                    {
                        bEndStatus = false;
                    }
                }
            }
            return bEndStatus;
        }

        public int getClusterStatistics()
        {
            int totalClusters = 0;
            int iTotalClusterNum = m_ClusterMap.Length;
            for (int i = 0; i < iTotalClusterNum; i++)
            {
                if (m_ClusterMap[i] == 2)
                {
                    totalClusters++;
                }
            }
            // Integer percentage over all map entries, including the first two: 300 of 2880
            // clusters gives 10.
            int percentage = (totalClusters * 100 / iTotalClusterNum);

            return percentage;
        }

        public ArrayList getImageBeginList()
        {
            // Returns the analyzer's own list, not a copy. A start cluster that failed in the FAT
            // pass and is probed again in the contiguous pass appears twice.
            return m_alImageBeginList;
        }

        /// <summary>
        ///       Get the number of recovered images//
        /// </summary>
        public int getImageCount()
        {
            // Equals the number of ImageFoundEvent raises since initiateAnalyzer, and is the valid
            // index range for readImageFromDIFile.
            return m_alImageMapList.Count;
        }
    }
}
