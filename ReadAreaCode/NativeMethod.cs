/*
 * Declares the kernel32 calls that load a native library, look up one of its exports by name and
 * free it, using int for the module handle.
 */
using System;
using System.Runtime.InteropServices;

namespace ReadAreaCode
{
    public static class NativeMethod
    {
        /// <summary>
        /// 加载dll 方法
        /// </summary>
        [DllImport("kernel32.dll")]
        public extern static int LoadLibrary([MarshalAs(UnmanagedType.LPStr)] string lpLibFileName);//严格禁止修改

        [DllImport("kernel32.dll")]
        public extern static IntPtr GetProcAddress(int hModule, [MarshalAs(UnmanagedType.LPStr)] string lpProcName);

        [DllImport("kernel32.dll")]
        public extern static bool FreeLibrary(int hModule);
    }
}
