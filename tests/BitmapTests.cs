/*
 * Checks CadHelper.GetBitmap against drawing files built byte by byte. Preview writes a preview
 * table and Dib24 a tiny bottom-up 24-bit DIB. The tests read back a BMP entry and a PNG entry,
 * and cover the inputs that give null.
 */
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using Xunit;

namespace CdTurnout.Tests
{
    public class BitmapTests
    {
        /// <summary>A drawing file whose preview table (pointer at byte 13) holds a header entry, then the image entry.</summary>
        static string Preview(byte type, byte[] image, bool withHeaderEntry = true)
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            const int pointer = 32;
            // With two entries the count byte sits at pointer + 20 = 52, and each entry takes 9
            // bytes (type, offset, length), so the image starts at 32 + 21 + 18 = 71, just after
            // the table.
            int entries = withHeaderEntry ? 2 : 1, data = pointer + 21 + 9 * entries;
            w.Write(new byte[13]);
            w.Write(pointer);
            // Pads from byte 17, just after the pointer, up to pointer + 20, where the entry count
            // goes.
            w.Write(new byte[pointer + 20 - 17]);
            w.Write((byte)entries);
            if (withHeaderEntry)
            {
                w.Write((byte)1);
                w.Write(0);
                w.Write(0);
            }
            w.Write(type);
            w.Write(data);
            w.Write(image.Length);
            w.Write(image);
            string file = Path.GetTempFileName();
            File.WriteAllBytes(file, ms.ToArray());
            return file;
        }

        static byte[] Dib24()
        {
            MemoryStream ms = new MemoryStream();
            BinaryWriter w = new BinaryWriter(ms);
            foreach (int v in new[] { 40, 2, 2 }) w.Write(v);
            w.Write((short)1);
            w.Write((short)24);
            // The header holds no compression and 16 bytes of pixels; no file header comes before
            // it.
            foreach (int v in new[] { 0, 16, 0, 0, 0, 0 }) w.Write(v);
            // two rows of two blue-green-red pixels, each row padded to 8 bytes
            w.Write(new byte[] { 0, 0, 255, 0, 0, 255, 0, 0, 0, 0, 255, 0, 0, 255, 0, 0 });
            return ms.ToArray();
        }

        [Fact]
        public void BmpEntryBecomesABitmap()
        {
            string file = Preview(2, Dib24());
            Bitmap b = CadHelper.GetBitmap(file);
            Assert.Equal(new Size(2, 2), b.Size);
            // DIB rows are stored bottom-up, so the first row written, the red one, is y = 1.
            Assert.Equal(Color.Red.ToArgb(), b.GetPixel(0, 1).ToArgb());
            // Opening with FileShare.None succeeds only if GetBitmap has let go of the file.
            File.Open(file, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
        }

        [Fact]
        public void PngEntryBecomesABitmap()
        {
            Bitmap source = new Bitmap(3, 1);
            source.SetPixel(2, 0, Color.Blue);
            MemoryStream png = new MemoryStream();
            source.Save(png, ImageFormat.Png);

            Bitmap b = CadHelper.GetBitmap(Preview(6, png.ToArray()));
            Assert.Equal(3, b.Width);
            Assert.Equal(Color.Blue.ToArgb(), b.GetPixel(2, 0).ToArgb());
        }

        [Fact]
        public void NoImageFromOneEntryOrAMissingFile()
        {
            // A table holding only the image entry, and a path whose folder does not exist, both
            // give null rather than an exception.
            Assert.Null(CadHelper.GetBitmap(Preview(2, Dib24(), false)));
            Assert.Null(CadHelper.GetBitmap(Path.Combine(Path.GetTempPath(), "none", "missing.dwg")));
        }
    }
}
