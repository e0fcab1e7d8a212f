using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace porecovery.Tests
{
    /// <summary>
    /// Builds pictures and card images in a folder of its own, and runs fendato to the end.
    /// </summary>
    public class TestImages : IDisposable
    {
        public readonly string Dir = Path.Combine(Path.GetTempPath(), "porecovery-tests-" + Guid.NewGuid().ToString("N"));

        public TestImages()
        {
            Directory.CreateDirectory(Dir);
        }

        public void Dispose()
        {
            Directory.Delete(Dir, true);
        }

        public string PathOf(string name)
        {
            return Path.Combine(Dir, name);
        }

        /// <summary>
        /// A picture of random pixels, which JPEG cannot squeeze much.
        /// </summary>
        public string Picture(string name, int width, int height, int seed)
        {
            Random random = new Random(seed);
            using (Bitmap bitmap = new Bitmap(width, height, PixelFormat.Format24bppRgb))
            {
                for (int y = 0; y < height; y++)
                    for (int x = 0; x < width; x++)
                        bitmap.SetPixel(x, y, Color.FromArgb(random.Next(256), random.Next(256), random.Next(256)));
                bitmap.Save(PathOf(name), name.ToLower().EndsWith(".tif") ? ImageFormat.Tiff : ImageFormat.Jpeg);
            }
            return PathOf(name);
        }

        /// <summary>
        /// A FAT12 floppy or a FAT16 card with one reserved sector.
        /// </summary>
        public string FatCard(string name, int fatBits, params string[] steps)
        {
            return FatCard(name, fatBits == 12 ? "" : "-F 16 -a -R 1 -s 2", fatBits == 12 ? 1440 : 8192, steps);
        }

        /// <summary>
        /// A FAT card image of so many KiB (mkfs.fat with the options given, mtools); each step is
        /// "+NAME" to copy a picture in and "-NAME" to delete it.
        /// </summary>
        public string FatCard(string name, string options, int kilobytes, params string[] steps)
        {
            string card = PathOf(name);
            Run("mkfs.fat", options + " -C \"" + card + "\" " + kilobytes);
            foreach (string step in steps)
            {
                string file = step.Substring(1);
                if (step[0] == '+')
                    Run("mcopy", "-i \"" + card + "\" \"" + PathOf(file) + "\" ::" + file);
                else
                    Run("mdel", "-i \"" + card + "\" ::" + file);
            }
            return card;
        }

        public static void Run(string command, string arguments)
        {
            ProcessStartInfo info = new ProcessStartInfo(command, arguments);
            info.UseShellExecute = false;
            info.RedirectStandardOutput = true;
            info.RedirectStandardError = true;
            using (Process process = Process.Start(info))
            {
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, command + " " + arguments + ": " + output);
            }
        }

        /// <summary>
        /// Whether two pictures have the same size and pixels.
        /// </summary>
        public static bool SamePixels(Image image, string file)
        {
            using (Bitmap expected = new Bitmap(file))
            using (Bitmap actual = new Bitmap(image))
            {
                if (expected.Size != actual.Size)
                    return false;
                for (int y = 0; y < expected.Height; y++)
                    for (int x = 0; x < expected.Width; x++)
                        if (expected.GetPixel(x, y) != actual.GetPixel(x, y))
                            return false;
                return true;
            }
        }

        /// <summary>
        /// fendato's temporary disk images left in the current folder.
        /// </summary>
        public static int TemporaryImages()
        {
            int count = 0;
            foreach (string file in Directory.GetFiles(Environment.CurrentDirectory))
                if (Path.GetFileName(file).StartsWith(@"c:\temp\po\temp"))
                    count++;
            return count;
        }

        /// <summary>
        /// Processes window messages until the condition holds; false when a minute passes first.
        /// </summary>
        public static bool PumpUntil(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 60000)
                    return false;
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return true;
        }
    }

    /// <summary>
    /// What one fendato run reported through its events.
    /// </summary>
    public class SearchRun
    {
        public readonly fendato.fendato Fendato = new fendato.fendato();
        public readonly List<fendato.RecoveredImage> Found = new List<fendato.RecoveredImage>();
        public readonly List<int> ReadPercents = new List<int>();
        public readonly List<bool> Created = new List<bool>();
        public int Count = -1;
        public bool? Copied;
        public readonly ManualResetEvent Done = new ManualResetEvent(false);
        public readonly ManualResetEvent CreateDone = new ManualResetEvent(false);

        public SearchRun()
        {
            Fendato.NewImageEvent += image => Found.Add(image);
            Fendato.FileReadEvent += percent => ReadPercents.Add(percent);
            Fendato.CreateDoneEvent += success => { Created.Add(success); CreateDone.Set(); if (!success) Done.Set(); };
            Fendato.SearchDoneEvent += count => { Count = count; Done.Set(); };
            Fendato.CopyDoneEvent += success => { Copied = success; Done.Set(); };
        }

        /// <summary>
        /// Searches a disk image file (drive null) or copies and searches a drive, to the end.
        /// </summary>
        public SearchRun Recover(string drive, string file)
        {
            Assert.Equal(0, Fendato.recoverDisk(drive, file));
            Assert.True(Done.WaitOne(60000), "the search did not end");
            return this;
        }
    }
}
