/*
 * Defines a late-bound COM interface for uploading and downloading files over HTTP. Its members
 * use the same names, shapes and DispIds as the matching IFTP members, so late-bound code written
 * against one lines up with the other.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

#pragma warning disable 3010
    [Guid("ABE236DF-2D88-4000-B101-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IHTTP {
        [ComVisible(true), DispId(10)]
        bool UploadFile(string localFileName, string remoteFileName);
        [ComVisible(true), DispId(11)]
        bool DownloadFile(string remoteFileName, string localFileName);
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
