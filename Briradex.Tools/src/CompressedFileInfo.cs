using System;

namespace Briradex.Tools
{
    /// <summary>
    /// Result of General.CompressFile and CompressStream: the archive entry's sizes and CRC, and
    /// for CompressStream the whole archive in Buffer.
    /// </summary>
    [Serializable]
    public class CompressedFileInfo
    {
        public long Checksum { get; set; }
        public int UncompressedSize { get; set; }
        public int CompressedSize { get; set; }
        public bool Compressed { get; set; }
        public byte[] Buffer { get; set; }
    }
}
