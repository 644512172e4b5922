/*
 * Declares a COM interface, identified by its GUID, for getting a kernel transaction's native
 * handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Microsoft.KtmIntegration
{
    [ComImport]
    [Guid("79427A2B-F895-40e0-BE79-B57DC82ED231")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IKernelTransaction
    {
        int GetHandle(out IntPtr intPtrHandle);
    }
}
