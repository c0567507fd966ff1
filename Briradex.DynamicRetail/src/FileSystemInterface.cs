/*
 * Declares the file-system calls reachable through IDispatch, plus a separate dispatch interface
 * and a delegate for a created-file notification. GetFilename takes only an index and GetHash
 * takes no argument, so what they return depends on state held by the implementing object rather
 * than on their parameters. FindFiles returns a count that goes with GetFilename's index, and
 * AddStringPortionForHash takes pieces of text that GetHash does not receive directly.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail
{
	#region Implementation

	/// <summary>
	/// ComVisible(false) keeps this delegate out of the COM type information; its single string
	/// parameter matches FileSystemEvents.FileCreated.
	/// </summary>
	[ComVisible(false)]
	public delegate void FileCreated(String Filename);

	/// <summary>
	/// Dispatch interface for the file-created notification; its one member uses DispId 72.
	/// </summary>
	[ComVisible(true)]
	[Guid("ABE236DF-2D88-4000-B0D2-E8478BCE49FF")]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface FileSystemEvents
	{
		[ComVisible(true)]
		[DispId(72)]
		void FileCreated(string File);
	}

    [ComVisible(true)]
    [Guid("ABE236DF-2D88-4000-B0D1-E8478BCE49FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface FileSystemInterface
    {
        [ComVisible(true)]
        [DispId(1)]
        bool SplitFileName(string FullPath, ref string Path, ref string Filename);

        [ComVisible(true)]
        [DispId(2)]
        string LookupOpenFileName(string CurrentFilename, string InitialPath, string Caption, string TypeFilter);

        [ComVisible(true)]
        [DispId(3)]
        string LookupSaveFileName(string CurrentFilename, string InitialPath, string Caption, string TypeFilter);

        [ComVisible(true)]
        [DispId(4)]
        string LookupFolderName(string CurrentFoldername, string Description);

        [ComVisible(true)]
        [DispId(5)]
        string GetTempFilename();

        [ComVisible(true)]
        [DispId(6)]
        int FindFiles(string Foldername);

        [ComVisible(true)]
        [DispId(7)]
        string GetFilename(int Index);

        [ComVisible(true)]
        [DispId(8)]
        bool CompressFile(ref string Filename, string SecretKey, ref int UncompressedSize, ref int CompressedSize, ref double CRC);

        [ComVisible(true)]
        [DispId(9)]
        bool DecompressFile(ref string Filename, string SecretKey);

        [ComVisible(true)]
        [DispId(10)]
        bool WatchFolder(string Path);

        [ComVisible(true)]
        [DispId(11)]
        bool FolderExists(ref string Foldername);

        [ComVisible(true)]
        [DispId(12)]
        bool CreateFolder(string Foldername);

        [ComVisible(true)]
        [DispId(13)]
        string CalculateFileHash(string Filename);

        [ComVisible(true)]
        [DispId(14)]
        void AddStringPortionForHash(string StringPortion);

        [ComVisible(true)]
        [DispId(15)]
        string GetHash();
    }
	#endregion
}
