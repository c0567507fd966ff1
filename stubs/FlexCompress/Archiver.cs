// Stand-in for the archive types of ComponentAce FlexCompress (namespace ComponentAce.Compression.Archiver):
// only the members that Briradex.Tools.General and Briradex.DynamicRetail.FileSystem call.
using System;
using System.Runtime.Serialization;

namespace ComponentAce.Compression.Archiver
{
    /// <summary>How an added file's folder is kept in the entry name.</summary>
    public enum StorePathMode
    {
        NoPath
    }

    /// <summary>What extraction does with a file that already exists (both names overwrite).</summary>
    public enum OverwriteMode
    {
        Always,
        Unconditional
    }

    /// <summary>Deflate level of added entries (both names are the highest level).</summary>
    public enum CompressionLevel
    {
        Max = 9,
        Maximal = 9
    }

    public class ArchiverOptions
    {
        public StorePathMode StorePath { get; set; }
        public OverwriteMode Overwrite { get; set; }
    }

    /// <summary>One entry of the archive, as FindFirst fills it in.</summary>
    public class ArchiveItem
    {
        public string FileName { get; set; }
        public long UncompressedSize { get; set; }
        public long CompressedSize { get; set; }
        public long CRC { get; set; }
    }

    [Serializable]
    public class ArchiverException : Exception
    {
        public ArchiverException(string message) : base(message) { }
        public ArchiverException(string message, Exception innerException) : base(message, innerException) { }
        protected ArchiverException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}
