/*
 * Generates QR codes with QRCodeWrapper and reads them back with ZXing, checking both the text and
 * the error-correction level read from the image. One form returns BMP bytes, and the other writes
 * them to a file and returns the path. Bad arguments must throw ArgumentException from both forms,
 * and the file form must then leave no file.
 */
using System;
using System.Drawing;
using System.IO;
using Xunit;
using ZXing;

namespace Tests.QRCode
{
    public class QRCodeWrapperTests
    {
        /// <summary>
        /// One text per encode mode, by index: capitals, digits and spaces; digits only; text that
        /// needs bytes.
        /// </summary>
        static readonly string[] Texts = { "HELLO 2026", "4711", "Grüße, Kasse 1!" };
        /// <summary>
        /// The level names ZXing reports, indexed by the wrapper's level number.
        /// </summary>
        static readonly string[] Levels = { "L", "M", "Q", "H" };

        static Result Read(Bitmap bmp)
        {
            var reader = new BarcodeReader();
            reader.Options.PossibleFormats = new[] { BarcodeFormat.QR_CODE };
            // Only QR codes are searched for, and a failed decode throws instead of returning
            // null.
            return reader.Decode(bmp) ?? throw new Exception("no QR code found");
        }

        // Every encode mode (0 ALPHA_NUMERIC, 1 NUMERIC, 2 BYTE) and error-correction code
        // (0..3 = L, M, Q, H) gives a BMP that reads back as the text at that level.
        [Fact]
        public void BytesFormMakesBmpThatReadsBack()
        {
            var wrapper = new QRCodeWrapper.QRCodeWrapper();
            for (int mode = 0; mode < 3; mode++)
                for (int level = 0; level < 4; level++)
                {
                    // Scale 3 and version 0; version 0 is accepted here, while 41 is refused
                    // below.
                    var bytes = wrapper.GetQRCodeImage(Texts[mode], mode, 3, 0, level);
                    // BMP files begin with the two bytes "BM".
                    Assert.Equal("BM", System.Text.Encoding.ASCII.GetString(bytes, 0, 2));
                    using (var bmp = new Bitmap(new MemoryStream(bytes)))
                    {
                        var result = Read(bmp);
                        Assert.Equal(Texts[mode], result.Text);
                        Assert.Equal(Levels[level], result.ResultMetadata[ResultMetadataType.ERROR_CORRECTION_LEVEL].ToString());
                    }
                }
        }

        // File form: the BMP is written under the given name, whatever its extension.
        [Fact]
        public void FileFormWritesBmpThatReadsBack()
        {
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".png");
            try
            {
                // The .png name does not change the format: the file is still a BMP.
                Assert.Equal(file, new QRCodeWrapper.QRCodeWrapper().GetQRCodeImage(Texts[2], 2, 4, 5, 3, file));
                using (var bmp = new Bitmap(file))
                {
                    Assert.Equal(System.Drawing.Imaging.ImageFormat.Bmp, bmp.RawFormat);
                    Assert.Equal(Texts[2], Read(bmp).Text);
                }
            }
            finally { File.Delete(file); }
        }

        [Theory]
        [InlineData("", 0, 4, 0, 1, null)]
        [InlineData("ABC", 3, 4, 0, 1, null)]
        [InlineData("ABC", 0, 4, 0, 4, null)]
        [InlineData("ABC", 0, 0, 0, 1, "Invalid size!")]
        [InlineData("ABC", 0, 4, 41, 1, "Invalid version!")]
        public void BadArgumentsThrowArgumentExceptionAndWriteNoFile(string text, int mode, int scale, int version, int level, string message)
        {
            var wrapper = new QRCodeWrapper.QRCodeWrapper();
            // Empty text, mode 3 and level 4 throw ArgumentException with no message checked.
            // Scale 0 and version 41 carry their own message and an inner
            // ArgumentOutOfRangeException.
            var ex = Assert.Throws<ArgumentException>(() => wrapper.GetQRCodeImage(text, mode, scale, version, level));
            if (message != null)
            {
                Assert.Equal(message, ex.Message);
                Assert.IsType<ArgumentOutOfRangeException>(ex.InnerException);
            }
            var file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bmp");
            Assert.Throws<ArgumentException>(() => wrapper.GetQRCodeImage(text, mode, scale, version, level, file));
            // The file form rejects the arguments before writing anything.
            Assert.False(File.Exists(file));
        }
    }
}
