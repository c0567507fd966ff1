// Stand-in for ThoughtWorks.QRCode.Codec.QRCodeEncoder (ThoughtWorks QR code library): holds the
// encode mode, module scale, version and error-correction level and hands the encoding on to the
// QRCoder package.
using System;
using System.Drawing;
using System.Linq;
using QRCoder;

namespace ThoughtWorks.QRCode.Codec
{
    public class QRCodeEncoder
    {
        public enum ENCODE_MODE
        {
            ALPHA_NUMERIC,
            NUMERIC,
            BYTE
        }

        public enum ERROR_CORRECTION
        {
            L,
            M,
            Q,
            H
        }

        private const string AlphaNumericChars = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZ $%*+-./:";

        private int _scale = 4;
        private int _version = 7;

        public ENCODE_MODE QRCodeEncodeMode { get; set; } = ENCODE_MODE.BYTE;

        public ERROR_CORRECTION QRCodeErrorCorrect { get; set; } = ERROR_CORRECTION.M;

        /// <summary>Size of one module in pixels.</summary>
        public int QRCodeScale
        {
            get { return _scale; }
            set
            {
                if (value < 1)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The scale must be at least 1.");
                _scale = value;
            }
        }

        /// <summary>Symbol version 1..40; 0 takes the smallest version that holds the text.</summary>
        public int QRCodeVersion
        {
            get { return _version; }
            set
            {
                if (value < 0 || value > 40)
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The version must be 0 (automatic) or 1 to 40.");
                _version = value;
            }
        }

        public Bitmap Encode(string content)
        {
            if (QRCodeEncodeMode == ENCODE_MODE.NUMERIC && !content.All(c => c >= '0' && c <= '9'))
                throw new ArgumentException("NUMERIC mode encodes only the digits 0-9.", nameof(content));
            if (QRCodeEncodeMode == ENCODE_MODE.ALPHA_NUMERIC && !content.All(c => AlphaNumericChars.IndexOf(c) >= 0))
                throw new ArgumentException("ALPHA_NUMERIC mode encodes only 0-9, A-Z, space and $%*+-./:", nameof(content));
            var level = (QRCodeGenerator.ECCLevel)Enum.Parse(typeof(QRCodeGenerator.ECCLevel), QRCodeErrorCorrect.ToString());
            using (var generator = new QRCodeGenerator())
            using (var data = generator.CreateQrCode(content, level, QRCodeEncodeMode == ENCODE_MODE.BYTE, false,
                QRCodeGenerator.EciMode.Default, _version == 0 ? -1 : _version))
            using (var code = new QRCoder.QRCode(data))
            {
                return code.GetGraphic(_scale);
            }
        }
    }
}
