/*
 * Defines a late-bound COM interface for file and folder work: file dialogs, temp names,
 * searching, compression, hashing, folder watching and image conversion. Several calls pass values
 * back through ref or out parameters, so COM callers must pass variables for those arguments, not
 * literals.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [Guid("ABE236DF-2D88-4000-B0D1-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFileSystem {
        [ComVisible(true), DispId(1)]
        bool SplitFileName(string fullPath, out string path, out string fileName);
        [ComVisible(true), DispId(2)]
        string LookupOpenFileName(string currentFileName, string initialPath, string caption, string typeFilter);
        [ComVisible(true), DispId(3)]
        string LookupSaveFileName(string currentFileName, string initialPath, string caption, string typeFilter);
        [ComVisible(true), DispId(4)]
        string LookupFolderName(string currentFolderName, string description);
        [ComVisible(true), DispId(5)]
        string CreateTempFilename();
        /// <summary>
        /// FindFiles returns an int, and GetFilename reads results by int index, in the same
        /// list-then-index shape used by IFTP.
        /// </summary>
        [ComVisible(true), DispId(6)]
        int FindFiles(string folderName);
        [ComVisible(true), DispId(7)]
        string GetFilename(int index);
        /// <summary>
        /// fileName is passed by ref, so the call can hand a different file name back to the
        /// caller. The two sizes and the checksum return only through the out parameters.
        /// </summary>
        [ComVisible(true), DispId(8)]
        bool CompressFile(
            ref string fileName,
            string secretKey,
            out int uncompressedSize,
            out int compressedSize,
            out double checkSum);
        [ComVisible(true), DispId(9)]
        bool DecompressFile(ref string fileName, string secretKey);
        [ComVisible(true), DispId(10)]
        bool WatchFolder(string path);
        /// <summary>
        /// folderName is passed by ref, so the caller's variable can be changed by the check.
        /// </summary>
        [ComVisible(true), DispId(11)]
        bool FolderExists(ref string folderName);
        [ComVisible(true), DispId(12)]
        bool CreateFolder(string folderName);
        [ComVisible(true), DispId(13)]
        string CalculateFileHash(string fileName);
        /// <summary>
        /// AddStringPortionForHash returns nothing and CalculateHash takes no input, so both act on
        /// state kept in the object: portions are added first, then the hash is taken.
        /// </summary>
        [ComVisible(true), DispId(14)]
        void AddStringPortionForHash(string portion);
        [ComVisible(true), DispId(15)]
        string CalculateHash();
        [ComVisible(true), DispId(16)]
        bool ConvertImage(string fromFileName, string toFileName);
        /// <summary>
        /// COM has no overloading. When exported, this second ConvertImage gets a decorated name
        /// and an automatically assigned DispId, so late-bound callers who use the name
        /// ConvertImage reach the DispId 16 version.
        /// </summary>
        bool ConvertImage(string fromFileName, string toFileName, int newWidth, int newHeight);
    }
}
