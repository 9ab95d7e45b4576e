/*
 * Thin P/Invoke wrappers over Windows library loading: LoadWin32Library checks that a converter
 * DLL file exists, loads it, and turns a failed load into an ApplicationException carrying the
 * Win32 error code, returning the module handle that GetProcAddress and FreeLibrary take.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;

namespace SurveyTools.JobConverter.ConverterProcess
{
    internal class Kernel32
    {
        [DllImport("kernel32.dll", EntryPoint = "LoadLibraryEx", SetLastError = true)]
        public static extern IntPtr LoadLibraryEx(string dllFilePath, IntPtr hFile, uint dwFlags);

        [DllImport("kernel32.dll", EntryPoint = "FreeLibrary")]
        public static extern bool FreeLibrary(IntPtr dllPointer);

        [DllImport("kernel32.dll", EntryPoint = "GetProcAddress", CharSet = CharSet.Ansi)]
        public static extern IntPtr GetProcAddress(IntPtr dllPointer, string functionName);

        public static IntPtr LoadWin32Library(string dllFilePath)
        {
            if (!File.Exists(dllFilePath))
                throw new ApplicationException("No such converter exists for this version.");

            // With an absolute path, this flag makes Windows resolve the DLL's own dependencies
            // from the DLL's folder rather than the executable's.
            const uint LOAD_WITH_ALTERED_SEARCH_PATH = 0x00000008;
            IntPtr intPtr = LoadLibraryEx(dllFilePath, IntPtr.Zero, LOAD_WITH_ALTERED_SEARCH_PATH);
            if (intPtr == IntPtr.Zero)
            {
                // Readable only because the import sets SetLastError, and only before another call
                // overwrites it.
                int num = Marshal.GetLastWin32Error();
                throw new ApplicationException(string.Format("There was an error during dll loading : {0}, error - {1}",
                  (object)dllFilePath,
                  (object)num));
            }

            return intPtr;
        }
    }
}
