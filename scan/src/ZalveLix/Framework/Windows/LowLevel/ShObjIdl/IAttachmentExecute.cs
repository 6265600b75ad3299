using System;
using System.Runtime.InteropServices;

namespace ZalveLix.Framework.Windows.LowLevel.ShObjIdl
{
    /// <summary>
    /// The Windows Attachment Manager's IAttachmentExecute (shobjidl.h), with the members this
    /// program calls.
    /// </summary>
    [ComImport, Guid("73DB1241-1E85-4581-8E4F-A81E1D0F8C57"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAttachmentExecute
    {
        void SetClientGuid(ref Guid guid);
        void SetLocalPath([MarshalAs(UnmanagedType.LPWStr)] string localPath);
        void SetSource([MarshalAs(UnmanagedType.LPWStr)] string source);
        [PreserveSig]
        int Save();
        void ClearClientState();
    }
}
