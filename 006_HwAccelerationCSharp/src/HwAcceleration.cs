/*
 * Reports whether hardware acceleration is enabled by reading the current user's
 * DisableHWAcceleration registry value, treating a missing key or value as enabled.
 */
using System;
using Microsoft.Win32;

namespace HwAccelerationCSharp
{
    public class HwAcceleration
    {
        public string DoWork()
        {
            return "Hardware acceleration: " + IsHwAccelerationEnabled;
        }

        private bool IsHwAccelerationEnabled
        {
            get
            {
                using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Avalon.Graphics"))
                {
                    if (key == null) return true;

                    object value = key.GetValue("DisableHWAcceleration");
                    if (value == null) return true;

                    // Only an int 0 counts as enabled; a DWORD 1 or a string "0" returns false.
                    return value.Equals(0);
                }
            }
        }
    }
}
