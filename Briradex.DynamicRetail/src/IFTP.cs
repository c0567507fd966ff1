/*
 * Defines a late-bound COM interface for remote file transfer and management. Connection settings
 * are properties that are set on the object rather than passed to each call. Every operation
 * returns a bool, and LastErrorText is the one read-only property.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [Guid("ABE236DF-2D88-4000-B0F1-E8478BCE49FF"),
    ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFTP {
        [ComVisible(true), DispId(10)]
        bool UploadFile(string localFileName, string remoteFileName);
        [ComVisible(true), DispId(11)]
        bool DownloadFile(string remoteFileName, string localFileName);
        [ComVisible(true), DispId(20)]
        bool RenameRemoteFile(string oldRemoteFileName, string newRemoteFileName);
        [ComVisible(true), DispId(21)]
        bool DeleteFile(string remoteFileName);
        [ComVisible(true), DispId(30)]
        bool MakeDirectory(string newPath);
        /// <summary>
        /// ListDirectory returns an int rather than names, and GetFilename takes an int index, so
        /// names are read one at a time after listing.
        /// </summary>
        [ComVisible(true), DispId(31)]
        int ListDirectory(string remotePath);
        [ComVisible(true), DispId(32)]
        string GetFilename(int index);
        [ComVisible(true), DispId(101)]
        string ServerName {get; set;}
        [ComVisible(true), DispId(102)]
        string UserName {get; set;}
        [ComVisible(true), DispId(103)]
        string Password {get; set;}
        [ComVisible(true), DispId(104)]
        bool EnableSSL {get; set;}
        [ComVisible(true), DispId(105)]
        string LastErrorText {get;}
    }
}
