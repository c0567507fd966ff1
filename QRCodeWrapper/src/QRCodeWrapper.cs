/*
 * Exposes QR code generation to COM clients through a dispatch interface: callers pass the text
 * plus integer codes for mode, scale, version and error correction, and get back a bitmap. Both
 * methods check their arguments in the same order: text, mode, scale, version, then error
 * correction. They configure a fresh QRCodeEncoder for each call and encode the text to an image.
 * The first method returns the image as BMP bytes; the second writes it as BMP to a path and
 * returns that path.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using System.IO;
using ThoughtWorks.QRCode.Codec;

namespace QRCodeWrapper
{
    /// <summary>
    /// Dispatch-only interface: late-bound COM callers reach each method by its DispId, so the ids
    /// must stay stable.
    /// </summary>
    [ComVisible(true)]
    [Guid("ABE236DF-4D88-6000-B097-E8478BCE49FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IQRCodeWrapper
    {
        [ComVisible(true)]
        [DispId(1)]
        byte [] GetQRCodeImage(string textToEncode, int qrEncodeMode, int scale, int version, int errorCorrection);

        /// <summary>
        /// Same encoding as DispId 1, but the image goes to a file instead of back to the caller.
        /// </summary>
        [ComVisible(true)]
        [DispId(2)]
        string GetQRCodeImage(string textToEncode, int qrEncodeMode, int scale, int version, int errorCorrection, string filename);
    }

    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so COM clients can call these
    /// methods only through IQRCodeWrapper.
    /// </summary>
    [Guid("ABE236DF-4D88-6000-B099-E8478BCE49FF")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    public class QRCodeWrapper: IQRCodeWrapper
    {
        /// <summary>
        /// Returns the encoded image as the full bytes of a BMP file; any invalid argument throws
        /// before encoding starts.
        /// </summary>
        public byte[] GetQRCodeImage(string textToEncode, int qrEncodeMode, int scale, int version, int errorCorrection)
        {
            // Null and "" are both rejected here, before any encoder is created.
            if (string.IsNullOrEmpty(textToEncode))
                throw new ArgumentException("textToEncode must not be empty.");

            var qrCodeEncoder = new QRCodeEncoder();
            
            // Maps the integer code to the library's enum, e.g. 1 selects NUMERIC; any value
            // outside 0 to 2, such as 3, throws.
            switch (qrEncodeMode)
            {
                case 0:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.ALPHA_NUMERIC;
                    break;
                case 1:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.NUMERIC;
                    break;
                case 2:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    break;
                default:
                    throw new ArgumentException("qrEncode must be 0 (ALPHA_NUMERIC), 1 (NUMERIC) or 2 (BYTE).");
            }

            // Whatever the setter throws is rethrown as ArgumentException, keeping the original as
            // the inner exception, so callers see one exception type.
            try
            {
                qrCodeEncoder.QRCodeScale = scale;
            }
            catch (Exception eScale)
            {
                throw new ArgumentException("Invalid size!", eScale);
            }
            try
            {
                qrCodeEncoder.QRCodeVersion = version;
            }
            catch (Exception eVersion)
            {
                throw new ArgumentException("Invalid version!", eVersion);
            }

            // Codes 0 to 3 map in order to levels L, M, Q and H; any other value throws.
            switch (errorCorrection)
            {
                case 0:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
                    break;
                case 1:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    break;
                case 2:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.Q;
                    break;
                case 3:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.H;
                    break;
                default:
                    throw new ArgumentException("errorCorrection must be 0 (Low), 1 (Medium), 2 (Qualified) or 3 (High).");
            }

            // The encoder has been fully configured by this point, so the settings above take
            // effect here.
            var encodedImage = qrCodeEncoder.Encode(textToEncode);

            byte[] imageBytes;
            // The image is saved into memory as BMP, and ToArray copies the stream's contents out
            // before the using block disposes the stream.
            using (var ms = new MemoryStream())
            {
                encodedImage.Save(ms, ImageFormat.Bmp);
                imageBytes = ms.ToArray();
            }
            // Disposed here because the returned bytes no longer depend on the image.
            encodedImage.Dispose();

            return imageBytes;
        }

        /// <summary>
        /// Builds the encoder exactly as the byte-array overload does; only the output step
        /// differs.
        /// </summary>
        public string GetQRCodeImage(string textToEncode, int qrEncodeMode, int scale, int version, int errorCorrection, string filename)
        {
            if (string.IsNullOrEmpty(textToEncode))
                throw new ArgumentException("textToEncode must not be empty.");

            var qrCodeEncoder = new QRCodeEncoder();
            
            switch (qrEncodeMode)
            {
                case 0:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.ALPHA_NUMERIC;
                    break;
                case 1:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.NUMERIC;
                    break;
                case 2:
                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                    break;
                default:
                    throw new ArgumentException("qrEncode must be 0 (ALPHA_NUMERIC), 1 (NUMERIC) or 2 (BYTE).");
            }

            try
            {
                qrCodeEncoder.QRCodeScale = scale;
            }
            catch (Exception eScale)
            {
                throw new ArgumentException("Invalid size!", eScale);
            }
            try
            {
                qrCodeEncoder.QRCodeVersion = version;
            }
            catch (Exception eVersion)
            {
                throw new ArgumentException("Invalid version!", eVersion);
            }

            switch (errorCorrection)
            {
                case 0:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
                    break;
                case 1:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                    break;
                case 2:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.Q;
                    break;
                case 3:
                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.H;
                    break;
                default:
                    throw new ArgumentException("errorCorrection must be 0 (Low), 1 (Medium), 2 (Qualified) or 3 (High).");
            }

            var encodedImage = qrCodeEncoder.Encode(textToEncode);
            // ImageFormat.Bmp fixes the file's content as BMP, whatever extension filename
            // carries.
            encodedImage.Save(filename, ImageFormat.Bmp);
            encodedImage.Dispose();
            // Returns the caller's own path unchanged, not a resolved or generated one.
            return filename;
        }
    }
}
