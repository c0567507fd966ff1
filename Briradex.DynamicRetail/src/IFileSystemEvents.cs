/*
 * Defines the late-bound COM event interface that carries one notification, with the file name of
 * a created file.
 */
using System;
using System.Runtime.InteropServices;

namespace Briradex.DynamicRetail {

    [Guid("ABE236DF-2D88-4000-B0D2-E8478BCE49FF"),
     ComVisible(true),
     InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IFileSystemEvents {
        [ComVisible(true), DispId(72)]
        void FileCreatedEventHandler(string fileName);
    }
}
