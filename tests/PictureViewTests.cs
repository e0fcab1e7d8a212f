/*
 * Checks the parts that show pictures. PropertyItemFormat turns EXIF property values into text and
 * looks up tag names and coded values by id. The torveren tile lays out its caption and draws its
 * border, Fraction and UFraction print themselves, ImageEnlarge stamps a notice into the picture
 * it loads, and RecoveryResult saves the ticked pictures found on a FAT card. The window tests
 * show real forms and process messages through TestImages.PumpUntil until the state they wait for
 * appears.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.Serialization;
using System.Windows.Forms;
using torveren;
using Xunit;

namespace porecovery.Tests
{
    public class PictureViewTests : IDisposable
    {
        private readonly TestImages images = new TestImages();

        public void Dispose()
        {
            images.Dispose();
        }

        /// <summary>
        /// Builds a property item of the given EXIF type whose value is the given bytes; its Id is
        /// left at zero.
        /// </summary>
        private static PropertyItem Item(short type, params byte[] value)
        {
            // PropertyItem has no public constructor, so an uninitialized instance is made and
            // then filled in field by field.
            PropertyItem item = (PropertyItem)FormatterServices.GetUninitializedObject(typeof(PropertyItem));
            item.Type = type;
            item.Len = value.Length;
            item.Value = value;
            return item;
        }

        [Fact]
        public void PropertyValuesAreFormattedByTheirTagType()
        {
            PropertyItemFormat format = new PropertyItemFormat();

            Assert.Equal("0A-FF", format.FormatValue(Item(1, 0x0A, 0xFF)));
            // For an ASCII item, the trailing zero byte is dropped.
            Assert.Equal("Canon", format.FormatValue(Item(2, (byte)'C', (byte)'a', (byte)'n', (byte)'o', (byte)'n', 0)));
            // Type 3 reads little-endian unsigned 16-bit values, so 01 00, 02 00, 03 00 gives 1, 2
            // and 3, separated by spaces.
            Assert.Equal("1 2 3", format.FormatValue(Item(3, 1, 0, 2, 0, 3, 0)));
            // Type 4 is unsigned 32-bit, so FF FF FF FF gives 4294967295, not -1.
            Assert.Equal("1 4294967295", format.FormatValue(Item(4, 1, 0, 0, 0, 0xFF, 0xFF, 0xFF, 0xFF)));
            // Type 5 is unsigned rational pairs: 1/3 gives 0.33333 and 5/1 gives 5.0, while 7/0
            // gives 0.0 instead of failing.
            Assert.Equal("0.33333 5.0 0.0", format.FormatValue(Item(5, 1, 0, 0, 0, 3, 0, 0, 0, 5, 0, 0, 0, 1, 0, 0, 0, 7, 0, 0, 0, 0, 0, 0, 0)));
            Assert.Equal("30-32", format.FormatValue(Item(7, 0x30, 0x32)));
            // Type 9 is signed 32-bit, so the same four FF bytes give -1.
            Assert.Equal("-1", format.FormatValue(Item(9, 0xFF, 0xFF, 0xFF, 0xFF)));
            // Type 10 is a signed rational: -1/2 gives -0.5.
            Assert.Equal("-0.5", format.FormatValue(Item(10, 0xFF, 0xFF, 0xFF, 0xFF, 2, 0, 0, 0)));
            // An unhandled type and a null item both give an empty string.
            Assert.Equal("", format.FormatValue(Item(6, 1)));
            Assert.Equal("", format.FormatValue(null));
        }

        [Fact]
        public void PropertyNamesAndCodedValuesAreLookedUpById()
        {
            PropertyItemFormat format = new PropertyItemFormat();
            string name = "", value = "6";
            // The value goes in as the formatted text, and on success the tag's name and the
            // decoded meaning of a coded value come back through the same ref parameters.
            Assert.True(format.getPropertyNameByID(0x0112, ref name, ref value));
            Assert.Equal("Orientation", name);
            Assert.Equal("right top", value);

            value = "n";
            // A value outside the tag's known codes decodes as "reserved".
            Assert.True(format.getPropertyNameByID(0x0001, ref name, ref value));
            Assert.Equal("GPSLatitudeRef", name);
            Assert.Equal("reserved", value);

            value = "1/250";
            // A tag with no coded values passes its text through unchanged.
            Assert.True(format.getPropertyNameByID(0x829A, ref name, ref value));
            Assert.Equal("FNumber", name);
            Assert.Equal("1/250", value);

            name = "kept";
            // An unknown id returns false and leaves the name as it was.
            Assert.False(format.getPropertyNameByID(0x7777, ref name, ref value));
            Assert.Equal("kept", name);

            // Coded values as FormatValue gives them: bytes as hex pairs, shorts unsigned.
            Assert.Equal("Version 2.0.0.0", Named(0x0000, 1, 2, 0, 0, 0));
            // Byte 0 formats as "00", and that is the text the lookup maps to "Sea level".
            Assert.Equal("Sea level", Named(0x0005, 1, 0));
            // The short FF FF formats as 65535, which maps to "Uncalibrated".
            Assert.Equal("Uncalibrated", Named(0xA001, 3, 0xFF, 0xFF));
            Assert.Equal("inches", Named(0x0128, 3, 2, 0));
            Assert.Equal("centimeters", Named(0x0128, 3, 3, 0));
        }

        /// <summary>
        /// Formats a value and then decodes it, returning the decoded text; the lookup's result is
        /// ignored.
        /// </summary>
        private static string Named(int id, short type, params byte[] value)
        {
            PropertyItemFormat format = new PropertyItemFormat();
            string name = "", text = format.FormatValue(Item(type, value));
            format.getPropertyNameByID(id, ref name, ref text);
            return text;
        }

        [Fact]
        public void ATileShowsItsCaptionAgainAfterHidingIt()
        {
            using (torveren.torveren tile = new torveren.torveren())
            using (Bitmap picture = new Bitmap(400, 100))
            {
                // Hides the caption and then shows it again before the picture loads. The caption
                // must come back with some height, and the thumbnail must end above it.
                tile.showImagename(false, "");
                tile.showImagename(true, "Image 1.jpg");
                tile.loadImage(picture);

                Control caption = tile.Controls["lblImageName"];
                Assert.True(caption.Height > 0);
                Assert.True(tile.Controls["pbxThumbnail"].Bottom <= caption.Top);
            }
        }

        [Fact]
        public void ATileAtItsOwnSizeDrawsItsBorder()
        {
            using (Form form = new Form())
            using (torveren.torveren tile = new torveren.torveren())
            {
                // The form is put at the screen origin and shown, because the check reads real
                // screen pixels.
                form.ClientSize = new Size(300, 300);
                form.StartPosition = FormStartPosition.Manual;
                form.Location = new Point(0, 0);
                form.Controls.Add(tile);
                form.Show();
                System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
                // The condition becomes true after half a second, so the tile is meant to be
                // painted by then.
                TestImages.PumpUntil(() => watch.ElapsedMilliseconds > 500);
                Rectangle bounds = tile.RectangleToScreen(tile.ClientRectangle);
                using (Bitmap shot = new Bitmap(bounds.Width, bounds.Height))
                {
                    using (Graphics graphics = Graphics.FromImage(shot))
                        graphics.CopyFromScreen(bounds.Location, Point.Empty, bounds.Size);
                    // The leftmost pixel halfway down is expected to be the gray border (124, 124,
                    // 124).
                    Assert.Equal(Color.FromArgb(124, 124, 124).ToArgb(), shot.GetPixel(0, bounds.Height / 2).ToArgb());
                }
            }
        }

        [Fact]
        public void FractionsPrintInLowestTermsWithTheSignOnTheNumerator()
        {
            // The fraction is reduced by the greatest common divisor and the sign is moved to the
            // numerator. 6/-4 and -6/4 both print -3/2, while -6/-4 prints 3/2.
            Assert.Equal("-3/2", new Fraction(6, -4).ToString());
            Assert.Equal("-3/2", new Fraction(-6, 4).ToString());
            Assert.Equal("3/2", new Fraction(-6, -4).ToString());
            // A denominator that reduces to 1, or a zero denominator, prints the numerator alone.
            Assert.Equal("2", new Fraction(4, 2).ToString());
            Assert.Equal("0", new Fraction(0, 5).ToString());
            Assert.Equal("5", new Fraction(5, 0).ToString());
            Assert.Equal("1/3", new UFraction(5, 15).ToString());
            Assert.Equal("7", new UFraction(7, 0).ToString());
            Assert.Equal("0", new UFraction(0, 9).ToString());
        }

        /// <summary>
        /// Counts pixels brighter than 0.9. The copy into a new Bitmap lets GetPixel read any pixel
        /// format.
        /// </summary>
        private static int WhitePixels(Image image)
        {
            int count = 0;
            using (Bitmap bitmap = new Bitmap(image))
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                        if (bitmap.GetPixel(x, y).GetBrightness() > 0.9f)
                            count++;
            return count;
        }

        /// <summary>
        /// Loads a dark blue picture and then counts the white pixels in that same Bitmap after the
        /// view is disposed, so any stamp lands in the caller's picture itself.
        /// </summary>
        private static int WhitePixelsAfterEnlarging(bool licensed, object tag)
        {
            Bitmap picture = new Bitmap(400, 300, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(picture))
                graphics.Clear(Color.DarkBlue);
            using (ImageEnlarge enlarge = new ImageEnlarge())
            {
                enlarge.m_bLicensedKey = licensed;
                enlarge.Tag = tag;
                enlarge.loadImage(picture);
            }
            return WhitePixels(picture);
        }

        [Fact]
        public void TheEnlargedViewStampsTheDemoNoticeOnlyWhileUnlicensed()
        {
            // With Tag 1 and no license, more than 500 white pixels are expected. A license or a
            // Tag of the string "0" must leave the picture untouched.
            Assert.True(WhitePixelsAfterEnlarging(false, 1) > 500);
            Assert.Equal(0, WhitePixelsAfterEnlarging(true, 1));
            Assert.Equal(0, WhitePixelsAfterEnlarging(false, "0"));
        }

        [Fact]
        public void SaveWritesTheTickedPicturesStampedWhileUnlicensed()
        {
            foreach (string name in new[] { "DARK.JPG", "PHOTO.TIF" })
                using (Bitmap picture = new Bitmap(400, 300, PixelFormat.Format24bppRgb))
                {
                    using (Graphics graphics = Graphics.FromImage(picture))
                        graphics.Clear(Color.DarkBlue);
                    picture.Save(images.PathOf(name), name.EndsWith(".TIF") ? ImageFormat.Tiff : ImageFormat.Jpeg);
                }
            // Made by ImageMagick: a grayscale JPEG, which decodes as an indexed picture, and a
            // TIFF with ImageMagick's tags.
            foreach (string name in new[] { "GRAY.JPG", "MAGICK.TIF" })
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", name), images.PathOf(name));
            // The pictures go onto the card in this order, and the saved names "Image N" follow
            // that order.
            string[] sources = { "DARK.JPG", "PHOTO.TIF", "GRAY.JPG", "MAGICK.TIF" };
            string card = images.FatCard("card.img", 12, Array.ConvertAll(sources, name => "+" + name));
            string folder = images.PathOf("saved");
            Directory.CreateDirectory(folder);

            // RecoveryResult is given the Startup form and the card file with no drive, and it
            // starts the search when it is created or shown.
            using (Startup startup = new Startup())
            using (RecoveryResult result = new RecoveryResult(startup, null, card))
            {
                result.Show();
                Control tiles = result.Controls["pnlImages"];
                // PumpUntil gives up after a minute, and the assertion then fails.
                Assert.True(TestImages.PumpUntil(() => result.Controls["lblStatus"].Text == "4 pictures found."));
                // Every tile is ticked, so all four pictures should be saved.
                foreach (torveren.torveren tile in tiles.Controls)
                    tile.m_bSelected = true;

                Assert.Equal(4, result.saveSelectedImages(folder));
                result.Close();
            }

            string[] files = Array.ConvertAll(Directory.GetFiles(folder), Path.GetFileName);
            Array.Sort(files);
            // The names are numbered from 1, and each extension follows the picture's format.
            Assert.Equal(new[] { "Image 1.jpg", "Image 2.tif", "Image 3.jpg", "Image 4.tif" }, files);
            // After sorting, the saved names line up with the sources because their numbers follow
            // the card order.
            for (int i = 0; i < sources.Length; i++)
                using (Image source = Image.FromFile(images.PathOf(sources[i])))
                using (Image saved = Image.FromFile(Path.Combine(folder, files[i])))
                {
                    Assert.Equal(source.Size, saved.Size);
                    Assert.Equal(files[i].EndsWith(".tif") ? ImageFormat.Tiff : ImageFormat.Jpeg, saved.RawFormat);
                    // Only the JPEGs must come back stamped, with more than 500 extra white
                    // pixels; the TIFFs are checked for size and format only.
                    if (files[i].EndsWith(".jpg"))
                        Assert.True(WhitePixels(saved) > WhitePixels(source) + 500);
                }
        }
    }
}
