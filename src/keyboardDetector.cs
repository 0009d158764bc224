/*
 * Asks Windows for the raw input device list and reports whether any entry is a keyboard. A first
 * call only counts the devices, a second call fills an array of that size, and the first keyboard
 * entry found decides.
 */
using System;
using System.Runtime.InteropServices;

namespace Gesture2Launch
{
    /// <summary>
    /// Asks Windows, through the raw input device list, whether a keyboard is attached.
    /// </summary>
    static class keyboardDetector
    {
        const uint RIM_TYPEKEYBOARD = 1;

        [StructLayout(LayoutKind.Sequential)]
        struct RAWINPUTDEVICELIST
        {
            public IntPtr hDevice;
            public uint dwType;
        }

        [DllImport("user32.dll", SetLastError = true)]
        static extern uint GetRawInputDeviceList([Out] RAWINPUTDEVICELIST[] pRawInputDeviceList, ref uint puiNumDevices, uint cbSize);

        public static bool hasKeyboard()
        {
            uint count = 0;
            uint size = (uint)Marshal.SizeOf(typeof(RAWINPUTDEVICELIST));
            // A null array makes this call write the device count into count, so the array below
            // gets the right length.
            GetRawInputDeviceList(null, ref count, size);
            RAWINPUTDEVICELIST[] devices = new RAWINPUTDEVICELIST[count];
            // (uint)-1 is the error return.
            if (GetRawInputDeviceList(devices, ref count, size) == uint.MaxValue)
            {
                // A failed second call, for example when a device appeared between the two calls
                // and the array is too short, counts as no keyboard.
                return false;
            }
            foreach (RAWINPUTDEVICELIST device in devices)
            {
                // Mice and other HID devices carry other type values, so only a keyboard entry
                // returns true.
                if (device.dwType == RIM_TYPEKEYBOARD)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
