using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Xunit;

namespace porecovery.Tests
{
    /// <summary>
    /// A card image file given to fendato as the drive stands for a card in a reader.
    /// </summary>
    public class DriveTests : IDisposable
    {
        private readonly TestImages images = new TestImages();

        public void Dispose()
        {
            images.Dispose();
        }

        private string Card()
        {
            images.Picture("BIG.JPG", 200, 150, 1);
            images.Picture("SMALL.JPG", 64, 48, 2);
            return images.FatCard("card.img", 12, "+BIG.JPG", "+SMALL.JPG");
        }

        [Fact]
        public void ACardIsCopiedThenSearchedAndItsTemporaryImageRemoved()
        {
            string card = Card();
            int before = TestImages.TemporaryImages();
            string folder = new fendato.po_Disk_Info().getBackupDisk() + @"\temp\po";
            if (Directory.Exists(folder))
                Directory.Delete(folder);

            SearchRun run = new SearchRun().Recover(card, null);

            Assert.True(Directory.Exists(folder), folder);
            Assert.Equal(new[] { true }, run.Created);
            Assert.Equal(100, run.ReadPercents.Last());
            Assert.Equal(2, run.Count);
            Assert.True(TestImages.SamePixels(run.Fendato.readFullImage(0), images.PathOf("BIG.JPG")));
            Assert.Equal(512, run.Fendato.CalculateReadStepSize());
            Assert.Equal(before + 1, TestImages.TemporaryImages());
            run.Fendato.cleanupImage();
            Assert.Equal(before, TestImages.TemporaryImages());
        }

        [Fact]
        public void ADriveThatIsNotThereIsNotReady()
        {
            Assert.Equal(-1, new fendato.fendato().recoverDisk(images.PathOf("no-such-card"), null));
        }

        [Fact]
        public void StoppingTheCopyReportsFailureAndLeavesNoTemporaryImage()
        {
            string card = Card();
            int before = TestImages.TemporaryImages();
            SearchRun run = new SearchRun();
            run.Fendato.FileReadEvent += percent => run.Fendato.StopCreateDiskImage();

            run.Recover(card, null);

            Assert.Equal(new[] { false }, run.Created);
            Assert.Equal(-1, run.Count);
            Assert.Equal(before, TestImages.TemporaryImages());
        }

        /// <summary>
        /// tmpfs mounts have 4096-byte clusters and as many as their size allows.
        /// </summary>
        [Theory]
        [InlineData("64k", 4096)]              // 16 clusters: one cluster a step
        [InlineData("20m", 4096 * 64)]         // 5120 clusters: doubled for each power of two past 64
        [InlineData("2g", 4096 * 1024)]        // capped at 4 MiB
        public void TheReadStepGrowsWithTheClusterCount(string size, long step)
        {
            string mount = images.PathOf("mnt");
            Directory.CreateDirectory(mount);
            TestImages.Run("mount", "-t tmpfs -o size=" + size + " tmpfs " + mount);
            try
            {
                fendato.fendato fendato = new fendato.fendato();
                typeof(fendato.fendato).GetField("m_Disk", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(fendato, mount);
                Assert.Equal(step, fendato.CalculateReadStepSize());
            }
            finally
            {
                TestImages.Run("umount", mount);
            }
        }

        private SearchRun CreateAndSave(string card, string target)
        {
            SearchRun run = new SearchRun();
            Assert.NotNull(run.Fendato.CreateDiskImage(card));
            Assert.True(run.CreateDone.WaitOne(60000), "the copy did not end");
            Assert.Equal(new[] { true }, run.Created);
            Assert.True(run.Fendato.saveDiskImage(target));
            Assert.True(run.Done.WaitOne(60000), "the disk image was not moved");
            return run;
        }

        [Fact]
        public void ADiskImageOfACardIsSavedWhereTheUserSays()
        {
            string card = Card();
            int before = TestImages.TemporaryImages();

            SearchRun run = CreateAndSave(card, images.PathOf("saved.img"));

            Assert.Equal(true, run.Copied);
            Assert.Equal(File.ReadAllBytes(card), File.ReadAllBytes(images.PathOf("saved.img")));
            Assert.Equal(before, TestImages.TemporaryImages());
        }

        [Fact]
        public void SavingReplacesAnExistingFile()
        {
            string card = Card();
            File.WriteAllText(images.PathOf("saved.img"), "an older file");

            SearchRun run = CreateAndSave(card, images.PathOf("saved.img"));

            Assert.Equal(true, run.Copied);
            Assert.Equal(File.ReadAllBytes(card), File.ReadAllBytes(images.PathOf("saved.img")));
        }
    }
}
