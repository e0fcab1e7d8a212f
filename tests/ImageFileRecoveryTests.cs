/*
 * Runs the fendato picture recovery end to end. Each test builds JPEG and TIFF pictures and a FAT
 * card image or a raw image through TestImages, then runs a SearchRun, which calls recoverDisk on
 * the file with no drive and waits for the search-done event. The test then checks the reported
 * count, the extensions and thumbnails that were found, and the pixels that readFullImage gives
 * back against the source files. The cases are whole FAT12 and FAT16 cards, a chain fragmented by
 * a deleted file, deleted pictures beyond the FAT, a missing or zeroed boot sector, zeroed FAT
 * size or count fields, the recovered percentage, and a stopped search.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Xunit;

namespace porecovery.Tests
{
    public class ImageFileRecoveryTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own temporary folder,
        /// and Dispose deletes it afterwards.
        /// </summary>
        private readonly TestImages images = new TestImages();

        public void Dispose()
        {
            images.Dispose();
        }

        [Fact]
        public void PicturesOnAFatImageAreFoundThumbnailedAndReadInFull()
        {
            images.Picture("BIG.JPG", 200, 150, 1);   // many 512-byte clusters
            images.Picture("SMALL.JPG", 64, 48, 2);
            images.Picture("PHOTO.TIF", 40, 30, 3);
            // The 12 selects a 1440 KiB FAT12 floppy, and the steps copy the three pictures in
            // that order, which is the order the assertions below expect.
            string card = images.FatCard("card.img", 12, "+BIG.JPG", "+SMALL.JPG", "+PHOTO.TIF");

            SearchRun run = new SearchRun().Recover(null, card);

            Assert.Equal(3, run.Count);
            Assert.Equal(new[] { "jpg", "jpg", "tif" }, run.Found.Select(found => found.m_strExt));
            // The sources are 200, 64 and 40 pixels wide, yet every thumbnail is expected to be
            // 120 wide.
            Assert.All(run.Found, found => Assert.Equal(120, found.m_objImage.Width));
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(0), images.PathOf("BIG.JPG")));
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(1), images.PathOf("SMALL.JPG")));
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(2), images.PathOf("PHOTO.TIF")));
            // An index past the last found picture must give null rather than throw.
            Assert.Null(run.Fendato.readFullImage(3));
        }

        /// <summary>
        /// Z fills the hole a deleted file left before L and goes on after L, behind a deleted
        /// picture A: only Z's FAT chain gives it whole.
        /// </summary>
        [Theory]
        [InlineData("", 1440)]
        [InlineData("-F 16 -a -R 1 -s 2", 8192)]
        [InlineData("-F 16 -a -R 4 -s 2", 8192)]
        public void AFragmentedPictureFollowsItsFatChain(string options, int kilobytes)
        {
            images.Picture("A.JPG", 64, 48, 4);
            File.WriteAllBytes(images.PathOf("HOLE.BIN"), new byte[3000]);
            images.Picture("L.JPG", 50, 40, 5);
            images.Picture("Z.JPG", 160, 120, 6);
            // After these steps, deleting HOLE leaves free clusters between A and L, and Z fills
            // them first and then continues after L. Reading on from Z's first cluster would
            // therefore run into L's data.
            string card = images.FatCard("card.img", options, kilobytes, "+A.JPG", "+HOLE.BIN", "+L.JPG", "-HOLE.BIN", "+Z.JPG", "-A.JPG");

            SearchRun run = new SearchRun().Recover(null, card);

            // The count takes in the deleted A as well as L and Z.
            Assert.Equal(3, run.Count);
            // The order of the results is not pinned down here, so any of the three slots may hold
            // Z.
            Assert.Contains(Enumerable.Range(0, 3), index => TestImages.SamePixels(run.Fendato.readFullImage(index), images.PathOf("Z.JPG")));
        }

        [Fact]
        public void ADeletedPictureIsFoundOnceBeyondTheFat()
        {
            images.Picture("KEPT.JPG", 200, 150, 7);
            images.Picture("GONE.JPG", 300, 200, 8);   // over 30 KB, so the raw pass sees it too
            string card = images.FatCard("card.img", 12, "+KEPT.JPG", "+GONE.JPG", "-GONE.JPG");

            SearchRun run = new SearchRun().Recover(null, card);

            // GONE lies both in the FAT's deleted entries and in the raw data, but it must be
            // counted only once.
            Assert.Equal(2, run.Count);
            Assert.Equal(2, run.Found.Count);
            // Slot 1 holds GONE, so the kept picture comes first.
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(1), images.PathOf("GONE.JPG")));
        }

        [Fact]
        public void WithoutABootSectorTheRawPassFindsJpegAndTiff()
        {
            images.Picture("one.jpg", 300, 200, 9);
            images.Picture("two.tif", 120, 90, 10);   // over 30 KB, the part the raw pass skips
            images.Picture("three.jpg", 300, 200, 11);
            string raw = images.PathOf("raw.img");
            using (FileStream stream = File.Create(raw))
            {
                foreach (string name in new[] { "one.jpg", "two.tif", "three.jpg" })
                {
                    // The image starts with 4096 zero bytes and has no boot sector, so only the
                    // raw pass can find anything, and each picture sits between zeroed gaps.
                    stream.Write(new byte[4096], 0, 4096);
                    byte[] picture = File.ReadAllBytes(images.PathOf(name));
                    stream.Write(picture, 0, picture.Length);
                }
                stream.Write(new byte[4096], 0, 4096);
            }

            SearchRun run = new SearchRun().Recover(null, raw);

            Assert.Equal(3, run.Count);
            Assert.Equal(new[] { "jpg", "tif", "jpg" }, run.Found.Select(found => found.m_strExt));
            // The TIFF is checked by its decoded format only, not by its pixels.
            Assert.Equal(ImageFormat.Tiff, run.Fendato.readFullImage(1).RawFormat);
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(2), images.PathOf("three.jpg")));
        }

        [Fact]
        public void ADamagedBootSectorFallsBackToTheRawPass()
        {
            images.Picture("PHOTO.JPG", 300, 200, 12);
            string card = images.FatCard("card.img", 12, "+PHOTO.JPG");
            // OpenWrite starts at offset 0, so this zeroes the 512-byte boot sector and leaves the
            // FATs and the data as they were.
            using (FileStream stream = File.OpenWrite(card))
                stream.Write(new byte[512], 0, 512);

            SearchRun run = new SearchRun().Recover(null, card);

            Assert.Equal(1, run.Count);
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(0), images.PathOf("PHOTO.JPG")));
        }

        /// <summary>
        /// The FATs' size or count is worked out from the FATs' F8 FF media marks; the pictures
        /// are under 30 KB, so only the FAT pass finds them.
        /// </summary>
        [Theory]
        [InlineData(22, 2)]   // sectors per FAT
        [InlineData(16, 1)]   // number of FATs
        public void AZeroFatSizeOrCountInTheBootSectorIsWorkedOut(int offset, int length)
        {
            images.Picture("A.JPG", 64, 48, 14);
            images.Picture("B.JPG", 50, 40, 15);
            images.Picture("C.TIF", 40, 30, 16);
            // Eight sectors per cluster on a 1024 KiB card.
            string card = images.FatCard("card.img", "-s 8", 1024, "+A.JPG", "+B.JPG", "+C.TIF");
            using (FileStream stream = File.OpenWrite(card))
            {
                // In the FAT boot sector, offset 22 is the 16-bit sectors-per-FAT field and offset
                // 16 is the one-byte number of FATs. The inline data zeroes one of them.
                stream.Seek(offset, SeekOrigin.Begin);
                stream.Write(new byte[length], 0, length);
            }

            SearchRun run = new SearchRun().Recover(null, card);

            Assert.Equal(3, run.Count);
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(1), images.PathOf("B.JPG")));
        }

        /// <summary>
        /// Runs only the analyzer's FAT pass, with no raw pass, and returns its recovered
        /// percentage. initiateAnalyzer has to come before searchImageByFAT.
        /// </summary>
        private static int RecoveredPercent(string card)
        {
            fendato.FileAnalyzer analyzer = new fendato.FileAnalyzer();
            analyzer.initiateAnalyzer(card);
            analyzer.searchImageByFAT();
            return analyzer.m_iRecoveredPct;
        }

        [Fact]
        public void OnlyTheClustersOfDecodedPicturesCountAsRecovered()
        {
            images.Picture("GOOD.JPG", 200, 150, 17);
            byte[] bad = new byte[30000];
            // The file starts with the JPEG start-of-image and APP0 markers, but the rest is
            // zeros, so it looks like a JPEG without decoding as one.
            bad[0] = 0xFF; bad[1] = 0xD8; bad[2] = 0xFF; bad[3] = 0xE0;
            File.WriteAllBytes(images.PathOf("BAD.JPG"), bad);

            // The card with the undecodable file has more used clusters but must report the same
            // percentage as the card with GOOD alone.
            Assert.Equal(RecoveredPercent(images.FatCard("good.img", 12, "+GOOD.JPG")),
                RecoveredPercent(images.FatCard("both.img", 12, "+BAD.JPG", "+GOOD.JPG")));
        }

        [Fact]
        public void AStoppedSearchEndsWithWhatItHasFound()
        {
            string raw = images.PathOf("raw.img");
            using (FileStream stream = File.Create(raw))
                for (int i = 0; i < 4; i++)
                {
                    // Four 300 by 200 pictures with seeds 20 to 23, each followed by a 4096-byte
                    // zero gap.
                    byte[] picture = File.ReadAllBytes(images.Picture("p" + i + ".jpg", 300, 200, 20 + i));
                    stream.Write(picture, 0, picture.Length);
                    stream.Write(new byte[4096], 0, 4096);
                }
            SearchRun run = new SearchRun();
            // This handler is added after the one SearchRun adds, so the first picture is still
            // recorded before the search is asked to stop.
            run.Fendato.NewImageEvent += image => run.Fendato.stopSearchImage();

            run.Recover(null, raw);

            // The stopped search must still raise its done event, with the count of what it found
            // so far.
            Assert.Equal(1, run.Count);
        }
    }
}
