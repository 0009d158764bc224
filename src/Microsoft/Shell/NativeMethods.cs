using System;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Security;

namespace Microsoft.Shell
{
    /// <summary>
    /// Native methods for interacting with Windows.
    /// </summary>
    [SuppressUnmanagedCodeSecurityAttribute]
    static class NativeMethods
    {
        /// <summary>
        /// CommandLineToArgvW IntPtr Interop
        /// </summary>
        [DllImport("shell32.dll", CharSet = CharSet.Unicode, EntryPoint = "CommandLineToArgvW")]
        private static extern IntPtr _CommandLineToArgvW(
            [MarshalAs(UnmanagedType.LPWStr)] string cmdLine,
            out int numArgs);


        /// <summary>
        /// LocalFree IntPtr Interop
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, EntryPoint = "LocalFree")]
        private static extern IntPtr _LocalFree(IntPtr hMem);


        /// <summary>
        /// CommandLineToArgvW wrapper.
        /// </summary>
        /// <param name="cmdLine">Command line to convert.</param>
        /// <returns>Array of command line parameters.</returns>
        public static string[] CommandLineToArgvW(string cmdLine)
        {
            // If the native call fails, argv stays Zero. Otherwise the finally frees the block
            // whether the copy loop finishes or throws.
            IntPtr argv = IntPtr.Zero;
            try
            {
                int numArgs = 0;

                argv = _CommandLineToArgvW(cmdLine, out numArgs);
                // A zero pointer means the command line could not be parsed, and it is raised as
                // Win32Exception.
                if (argv == IntPtr.Zero)
                {
                    throw new Win32Exception();
                }

                var result = new string[numArgs];
                // The block is an array of string pointers, each 4 or 8 bytes depending on process
                // bitness. In a 64-bit process the third pointer is at offset 2 * 8 = 16.
                int IntPtrSize = Marshal.SizeOf(typeof(IntPtr));
                for (int i = 0; i < numArgs; i++)
                {
                    IntPtr str = Marshal.ReadIntPtr(argv, i * IntPtrSize);
                    // Each string is copied into managed memory before the native block is freed.
                    result[i] = Marshal.PtrToStringUni(str);
                }

                return result;
            }
            finally
            {
                _LocalFree(argv);
            }
        }


        /// <summary>
        /// Delegate for handling window messages.
        /// </summary>
        /// <param name="uMsg">Windows message.</param>
        /// <param name="wParam">WParam.</param>
        /// <param name="lParam">LParam.</param>
        /// <param name="handled">Handled.</param>
        /// <returns>Message outcome.</returns>
        public delegate IntPtr MessageHandler(WM uMsg, IntPtr wParam, IntPtr lParam, out bool handled);
    }
}
